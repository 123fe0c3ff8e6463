/*
 * Drives the weapon picker list on the upgrade screen. It restores a saved type/element filter and
 * an all-versus-deck list mode from UIPlayerPrefs, wires the refinement widget's buttons to toggle
 * them, and passes the result to the list widget. Each toggle repaints the buttons, updates the
 * list and writes the new value back to prefs, so the next Init restores it. A tapped weapon is
 * recorded in selectedWeapon, and the caller's callback runs, only when that weapon can be
 * composed. Init must run before any button press or Sort call, because it builds the button map
 * and installs every handler.
 */
namespace Jalsato.Service.Noraneco
{
    using Master;
    using GameData;
    using Jalsato.Service.Common;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class WeaponUpgradeListController : NoranecoViewController
    {
        public WeaponUpgradeNaviCharaWidget naviCharaWidget;
        public WeaponUpgradeListWidget listWidget;
        public WeaponUpgradeRefinementWidget refinementWidget;
        public WeaponUpgradeTitleWidget titleWidget;

        /// <summary>
        /// Bit flags combined with | and &amp;; a set bit means weapons of that kind are shown.
        /// InitializeFilter overwrites this default with the saved value.
        /// </summary>
        private WeaponFilter filter = WeaponFilter.All;
        /// <summary>
        /// Last sort requested through Init or Sort; the show-all handler re-sorts with it, while
        /// the deck-mode handler always sorts by WeaponSortType.Deck.
        /// </summary>
        private WeaponSortType sortType;
        private SortOrder sortOrder;
		/// <summary>
		/// True when the list shows only deck weapons; stored in prefs as 1, otherwise as 0.
		/// </summary>
		private bool isDeckList = false;
		private Action onTapAction;

        // フィルターボタンとアイコン
        private Dictionary<WeaponFilter, FilterButton> filterButtons;

        /// <summary>
        /// Pairs a filter button with its icon so UpdateFilter can tint both together.
        /// </summary>
        private class FilterButton
        {
            public UIButton button;
            public UIImage icon;

            public FilterButton(UIImage icon, UIButton button)
            {
                this.button = button;
                this.icon = icon;
            }
        }

        /// <summary>
        /// Set only by OnSelectWeapon after CanCompose returns Ok; a rejected tap leaves the
        /// previous choice in place.
        /// </summary>
        public IWeapon selectedWeapon { get; private set; }

        public void Init(WeaponSortType sortType, SortOrder sortOrder, Action onSelectIcon, Action onSortButtonUp, Action<IWeapon> onWeaponDetail)
        {
            this.sortType = sortType;
            this.sortOrder = sortOrder;
			onTapAction = onSelectIcon;

            // The map is built once, so repeated Init calls reuse the same button entries;
            // refinementWidget must be assigned before the first call.
            if (filterButtons == null)
            {
                filterButtons = new Dictionary<WeaponFilter, FilterButton>
                {
                    { WeaponFilter.LargeSword, new FilterButton(refinementWidget.largeSwordIcon, refinementWidget.largeSword) },
                    { WeaponFilter.DoubleSword, new FilterButton(refinementWidget.doubleSwordIcon, refinementWidget.doubleSword) },
                    { WeaponFilter.Hummer, new FilterButton(refinementWidget.hummerIcon, refinementWidget.hummer) },
                    { WeaponFilter.Knuckle, new FilterButton(refinementWidget.knuckleIcon, refinementWidget.knuckle) },
                    { WeaponFilter.Fire, new FilterButton(refinementWidget.fireIcon, refinementWidget.fire) },
                    { WeaponFilter.Water, new FilterButton(refinementWidget.waterIcon, refinementWidget.water) },
                    { WeaponFilter.Thunder, new FilterButton(refinementWidget.thunderIcon, refinementWidget.thunder) },
                    { WeaponFilter.Plant, new FilterButton(refinementWidget.treeIcon, refinementWidget.tree) },
                };
            }

            // Must come before listWidget.Init so the list is created with the restored filter and
            // list mode rather than the field defaults.
            InitializeFilter();
			listWidget.Init(sortType, sortOrder, filter, isDeckList, OnSelectWeapon, onWeaponDetail);
			listWidget.sort.button.onUpAction = onSortButtonUp;

			naviCharaWidget.naviCharaNameValue.text = MasterText.Localize("ui_navi_chara_name_weapon_upgarade");
            naviCharaWidget.naviText.text = MasterText.Localize("ui_navi_chara_text_weapon_upgarade");
        }

        private void InitializeFilter()
        {
			// When nothing has been saved yet, the fixed default passed here becomes the filter.
			filter = (WeaponFilter)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_UPGRADE_LIST, 16777215);
			isDeckList = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_LIST_TYPE_WEAPON_UPGRADE_LIST, 0) == 0 ? false : true;

			// Each mode button saves the new mode, re-sorts the list and repaints; UpdateFilter
			// then makes the button of the mode just chosen untappable.
			refinementWidget.showAll.button.onUpAction = delegate()
			{
                this.isDeckList = false;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_LIST_TYPE_WEAPON_UPGRADE_LIST, this.isDeckList ? 1 : 0);
                listWidget.Sort(sortType, sortOrder, this.isDeckList);
                UpdateFilter();
			};
            refinementWidget.showOrganized.button.onUpAction = delegate()
            {
                this.isDeckList = true;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_LIST_TYPE_WEAPON_UPGRADE_LIST, this.isDeckList ? 1 : 0);
                listWidget.Sort(WeaponSortType.Deck, sortOrder, this.isDeckList);
                UpdateFilter();
            };
            refinementWidget.largeSword.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.LargeSword);
            };
            refinementWidget.doubleSword.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.DoubleSword);
            };
            refinementWidget.hummer.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.Hummer);
            };
            refinementWidget.knuckle.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.Knuckle);
            };
            refinementWidget.fire.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.Fire);
            };
            refinementWidget.water.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.Water);
            };
            refinementWidget.thunder.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.Thunder);
            };
            refinementWidget.tree.onUpAction = delegate()
            {
                SwitchFilter(WeaponFilter.Plant);
            };
            UpdateFilter();
        }

        /// <summary>
        /// Flips one flag and leaves the others alone. For example, while LargeSword is shown,
        /// (filter &amp; LargeSword) is nonzero, so the bit is cleared; a second tap sets it again.
        /// </summary>
        private void SwitchFilter(WeaponFilter switchFilter)
        {
            if ((filter & switchFilter) != 0)
            {
                filter &= ~switchFilter;
            }
            else
            {
                filter |= switchFilter;
            }

            // Repaint, refilter the list, then store the value as an int so InitializeFilter
            // restores it next time.
            UpdateFilter();
            listWidget.SetFileter(filter);

			UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_UPGRADE_LIST, (int)filter);
        }

        private void UpdateFilter()
        {
            // The active mode's button keeps the normal colour but is disabled; the other mode
            // gets the disabled colour yet stays tappable, so only a real change of mode fires a
            // handler.
            if (isDeckList)
            {
                refinementWidget.showAll.buttonBackground.color = UIUtility.DisabledButtonColor;
                refinementWidget.showAll.button.enabled = true;
                refinementWidget.showOrganized.buttonBackground.color = UIUtility.NormalButtonColor;
                refinementWidget.showOrganized.button.enabled = false;
            }
            else
            {
                refinementWidget.showAll.buttonBackground.color = UIUtility.NormalButtonColor;
                refinementWidget.showAll.button.enabled = false;
                refinementWidget.showOrganized.buttonBackground.color = UIUtility.DisabledButtonColor;
                refinementWidget.showOrganized.button.enabled = true;
            }

            // Only the eight flags in filterButtons are drawn. A set flag gets the on sprite and a
            // white tint, and a cleared flag gets the off sprite and the grey tint.
            foreach (var pair in filterButtons)
            {
                var background = pair.Value.button.GetComponent<UIImage>();
                if ((filter & pair.Key) != 0)
                {
                    pair.Value.icon.color = Color.white;
                    background.imageName = "refinementButtonOn";
                    background.Initialize();
                    background.color = Color.white;
                }
                else
                {
                    pair.Value.icon.color = UIUtility.GrayoutColor;
                    background.color = UIUtility.GrayoutColor;
                    background.imageName = "refinementButtonOff";
                    background.Initialize();
                }
            }
        }

        private void OnSelectWeapon(IWeapon weapon)
        {
            // Weapons that cannot be composed are ignored silently, with no selection change and
            // no callback.
            ErrorCode result = weapon.my.CanCompose();
            if (result == ErrorCode.Ok)
            {
                selectedWeapon = weapon;
                onTapAction();
            }
        }

        /// <summary>
        /// Stores the choice so a later switch back to show-all reuses it; the current list mode is
        /// kept.
        /// </summary>
        public void Sort(WeaponSortType sortType, SortOrder sortOrder)
        {
            this.sortType = sortType;
            this.sortOrder = sortOrder;
            listWidget.Sort(sortType, sortOrder, isDeckList);
        }
    }
}
