/*
 * Runs a character upgrade list screen whose list can be narrowed by toggleable filter buttons and
 * switched between a full list and a deck list. Init stores the sort settings and callbacks,
 * builds the map from filter flags to their buttons once, sets the localized navigator text,
 * restores the saved filter and list mode, and then passes them to the list widget. Each button
 * handler changes the filter bits or the list mode, saves the choice through UIPlayerPrefs,
 * updates the widget and repaints the buttons through UpdateFilter. The list widget's selection
 * callback sets selectedCharacter before onSelect runs.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class CharaUpgradeListController : NoranecoViewController
	{
		public CharaUpgradeListWidget listWidget;
		public CharaUpgradeNaviCharaWidget charaUpgradeNaviChara;
		public CharaUpgradeRefinementWidget refinementWidget;
		public CharaUpgradeTitleWidget titleWidget;

		/// <summary>
		/// CharaFilter is used as bit flags; InitializeFilter replaces this starting value with the
		/// saved one.
		/// </summary>
		private CharaFilter filter = CharaFilter.All;
		private CharaSortType sortType;
		private SortOrder sortOrder;
		/// <summary>
		/// True shows the deck list; it is saved as 1 and false as 0.
		/// </summary>
		private bool isDeckList = false;

		private System.Action onSelect;
		private Dictionary<CharaFilter, FilterButton> filterButtons;

		public ICharacter selectedCharacter { get; private set; }

		public void Init(CharaSortType sortType, SortOrder sortOrder, System.Action onSelect, System.Action onSort, Action<ICharacter> onCharaDetail)
		{
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			this.onSelect = onSelect;

			// The map is built only on the first Init, so later calls reuse it; UpdateFilter loops
			// over it and needs it before InitializeFilter runs.
			if (filterButtons == null)
			{
				filterButtons = new Dictionary<CharaFilter, FilterButton>()
				{
					{ CharaFilter.LargeSword, new FilterButton(refinementWidget.largeSwordIcon, refinementWidget.largeSword) },
					{ CharaFilter.DoubleSword, new FilterButton(refinementWidget.doubleSwordIcon, refinementWidget.doubleSword) },
					{ CharaFilter.Hummer, new FilterButton(refinementWidget.hummerIcon, refinementWidget.hummer) },
					{ CharaFilter.Knuckle, new FilterButton(refinementWidget.knuckleIcon, refinementWidget.knuckle) },
					{ CharaFilter.Fire, new FilterButton(refinementWidget.fireIcon, refinementWidget.fire) },
					{ CharaFilter.Water, new FilterButton(refinementWidget.waterIcon, refinementWidget.water) },
					{ CharaFilter.Thunder, new FilterButton(refinementWidget.thunderIcon, refinementWidget.thunder) },
					{ CharaFilter.Plant, new FilterButton(refinementWidget.treeIcon, refinementWidget.tree) },
				};
			}

			charaUpgradeNaviChara.naviCharaNameValue.text = MasterText.Localize("ui_navi_chara_name_chara_upgarade");
			charaUpgradeNaviChara.naviText.text = MasterText.Localize("ui_navi_chara_text_chara_upgarade");

			// This has to run before listWidget.Init so the widget gets the saved filter and list
			// mode rather than the field defaults.
			InitializeFilter();

			listWidget.Init(
				sortType,
				sortOrder,
				filter,
				isDeckList,
				(chara) =>
				{
					// The selection is recorded even when no onSelect callback was given.
					selectedCharacter = chara;
					if (onSelect != null)
					{
						this.onSelect();
					}
				},
				(chara) =>
				{
					onCharaDetail(chara);
				});

			listWidget.sort.button.onUpAction = onSort;
		}

		/// <summary>
		/// The stored values are reused when the show-all button re-sorts the list.
		/// </summary>
		public void Sort(CharaSortType sortType, SortOrder sortOrder)
		{
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			listWidget.Sort(sortType, sortOrder, isDeckList);
		}

		private void InitializeFilter()
		{
			// If nothing has been saved, 0xFFFFFF is used as the filter bits.
			this.filter = (CharaFilter)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_FILTER_CHARA_UPGRADE_LIST, 0xFFFFFF);
			this.isDeckList = (UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_LIST_TYPE_CHARA_UPGRADE_LIST, 0) != 0);

			refinementWidget.showAll.button.onUpAction = () =>
			{
				this.isDeckList = false;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_LIST_TYPE_CHARA_UPGRADE_LIST, this.isDeckList ? 1 : 0);
				listWidget.Sort(this.sortType, this.sortOrder, this.isDeckList);
				this.UpdateFilter();
			};
			refinementWidget.showOrganized.button.onUpAction = () =>
			{
				this.isDeckList = true;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_LIST_TYPE_CHARA_UPGRADE_LIST, this.isDeckList ? 1 : 0);
				// Deck mode always sorts by CharaSortType.Deck but keeps the stored sortType, so
				// pressing show-all brings back the caller's sort.
				listWidget.Sort(CharaSortType.Deck, this.sortOrder, this.isDeckList);
				this.UpdateFilter();
			};
			
			refinementWidget.largeSword.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.LargeSword);
			};
			refinementWidget.doubleSword.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.DoubleSword);
			};
			refinementWidget.hummer.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.Hummer);
			};
			refinementWidget.knuckle.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.Knuckle);
			};

			refinementWidget.fire.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.Fire);
			};
			refinementWidget.water.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.Water);
			};
			refinementWidget.thunder.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.Thunder);
			};
			refinementWidget.tree.onUpAction = () =>
			{
				SwitchFilter(CharaFilter.Plant);
			};

			UpdateFilter();
		}

		private void SwitchFilter(CharaFilter switchFilter)
		{
			// This toggles one bit; for example, with Fire|Water set, pressing Water leaves only
			// Fire, and pressing it again sets Water back.
			if ((filter & switchFilter) != 0)
			{
				// ON -> OFF
				filter &= ~switchFilter;
			}
			else
			{
				// OFF -> ON
				filter |= switchFilter;
			}

			UpdateFilter();
			listWidget.SetFileter(filter);
			// The value is saved as an int so that InitializeFilter restores it on the next Init.
			UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_CHARA_UPGRADE_LIST, (int)filter);
		}

		private void UpdateFilter()
		{
			if (this.isDeckList)
			{
				refinementWidget.showAll.buttonBackground.color = UIUtility.DisabledButtonColor;
				refinementWidget.showOrganized.buttonBackground.color = UIUtility.NormalButtonColor;
			}
			else
			{
				refinementWidget.showAll.buttonBackground.color = UIUtility.NormalButtonColor;
				refinementWidget.showOrganized.buttonBackground.color = UIUtility.DisabledButtonColor;
			}

			// A set bit gives a white icon and the on image, and a clear bit gives grayed colors
			// and the off image; Initialize(null) runs after each imageName change.
			foreach (var kv in filterButtons)
			{
				var button = kv.Value.button.GetComponent<UIImage>();
				if ((filter & kv.Key) != 0)
				{
					kv.Value.icon.color = Color.white;
					button.imageName = "refinementButtonOn";
					button.Initialize(null);
					button.color = Color.white;
				}
				else
				{
					kv.Value.icon.color = UIUtility.GrayoutColor;
					button.color = UIUtility.GrayoutColor;
					button.imageName = "refinementButtonOff";
					button.Initialize(null);
				}
			}
		}

		/// <summary>
		/// Pairs a filter's icon with its toggle button; note that the constructor takes the icon
		/// first.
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
	}
}
