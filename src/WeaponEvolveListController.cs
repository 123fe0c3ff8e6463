/*
 * Drives the weapon list used to pick a weapon for evolution, with filtering by weapon type and
 * element. The active filter is a bit set that is read from player prefs when the mode starts and
 * written back after every change. Each refinement button either toggles one bit through
 * SwitchFilter or sets or clears the show-all bit. After each change, UpdateFilter recolors all
 * buttons and the list widget receives the new filter. Selecting a list icon records the weapon in
 * selectedWeapon before the caller's callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class WeaponEvolveListController : NoranecoViewController
	{
		/// <summary>
		/// Pairs a refinement button with the icon drawn on it, so UpdateFilter can tint both from
		/// one filter bit.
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

		public WeaponEvolveNaviCharaWidget naviCharaWidget;

		public WeaponEvolveListWidget listWidget;

		public WeaponEvolveRefinementWidget refinementWidget;

		private WeaponFilter filter = WeaponFilter.All;

		/// <summary>
		/// Maps each single-bit filter to its button; it is built on the first InitEvolveMode call
		/// and then reused.
		/// </summary>
		private Dictionary<WeaponFilter, FilterButton> filterButtons;

		/// <summary>
		/// Weapon from the most recent icon selection; it is set just before onSelectIcon runs, so
		/// that callback can read it.
		/// </summary>
		public IWeapon selectedWeapon
		{
			get;
			private set;
		}

		/// <summary>
		/// The filter must be loaded before listWidget.Init, because the list is created with the
		/// current filter value.
		/// </summary>
		public void InitEvolveMode(WeaponSortType sortType, SortOrder sortOrder, Action onSelectIcon, Action onSortButtonUp, Action<IWeapon> onPressing)
		{
			if (this.filterButtons == null)
			{
				this.filterButtons = new Dictionary<WeaponFilter, FilterButton>
				{
					{
						WeaponFilter.LargeSword,
						new FilterButton(this.refinementWidget.largeSwordIcon, this.refinementWidget.largeSword)
					},
					{
						WeaponFilter.DoubleSword,
						new FilterButton(this.refinementWidget.doubleSwordIcon, this.refinementWidget.doubleSword)
					},
					{
						WeaponFilter.Hummer,
						new FilterButton(this.refinementWidget.hummerIcon, this.refinementWidget.hummer)
					},
					{
						WeaponFilter.Knuckle,
						new FilterButton(this.refinementWidget.knuckleIcon, this.refinementWidget.knuckle)
					},
					{
						WeaponFilter.Fire,
						new FilterButton(this.refinementWidget.fireIcon, this.refinementWidget.fire)
					},
					{
						WeaponFilter.Water,
						new FilterButton(this.refinementWidget.waterIcon, this.refinementWidget.water)
					},
					{
						WeaponFilter.Thunder,
						new FilterButton(this.refinementWidget.thunderIcon, this.refinementWidget.thunder)
					},
					{
						WeaponFilter.Plant,
						new FilterButton(this.refinementWidget.treeIcon, this.refinementWidget.tree)
					}
				};
			}
			// Button handlers are assigned again on every call, replacing earlier ones rather than
			// adding to them.
			this.InitializeFilter();
			this.listWidget.Init(sortType, sortOrder, this.filter, delegate(IWeapon weapon)
			{
				this.selectedWeapon = weapon;
				onSelectIcon();
			}, onPressing);
			this.listWidget.sort.button.onUpAction = onSortButtonUp;
			this.naviCharaWidget.naviCharaNameValue.text = MasterText.Localize("ui_navi_chara_name_weapon_evolve");
			this.naviCharaWidget.naviText.text = MasterText.Localize("ui_navi_chara_text_weapon_evolve");
		}

		private void InitializeFilter()
		{
			// Restores the saved filter, falling back to 16777215 when nothing has been stored
			// under this key.
			this.filter = (WeaponFilter)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_EVOLVE_LIST, 16777215);
			this.refinementWidget.showAll.button.onUpAction = delegate
			{
				this.filter |= WeaponFilter.Evolvable;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_EVOLVE_LIST, (int)this.filter);
				this.UpdateFilter();
				this.listWidget.SetFileter(this.filter);
			};
			this.refinementWidget.showOrganized.button.onUpAction = delegate
			{
				// The mask -257 is ~256, so this clears bit 256 only and leaves every other filter
				// bit as it was.
				this.filter &= (WeaponFilter)(-257);
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_EVOLVE_LIST, (int)this.filter);
				this.UpdateFilter();
				this.listWidget.SetFileter(this.filter);
			};
			this.refinementWidget.largeSword.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.LargeSword);
			};
			this.refinementWidget.doubleSword.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.DoubleSword);
			};
			this.refinementWidget.hummer.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.Hummer);
			};
			this.refinementWidget.knuckle.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.Knuckle);
			};
			this.refinementWidget.fire.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.Fire);
			};
			this.refinementWidget.water.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.Water);
			};
			this.refinementWidget.thunder.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.Thunder);
			};
			this.refinementWidget.tree.onUpAction = delegate
			{
				this.SwitchFilter(WeaponFilter.Plant);
			};
			this.UpdateFilter();
		}

		/// <summary>
		/// Flips one bit. For example, if LargeSword is set, pressing it clears that bit and keeps
		/// the others; pressing it again sets it back.
		/// </summary>
		private void SwitchFilter(WeaponFilter switchFilter)
		{
			if ((this.filter & switchFilter) != WeaponFilter.None)
			{
				this.filter = (this.filter & ~switchFilter);
			}
			else
			{
				this.filter |= switchFilter;
			}
			this.UpdateFilter();
			this.listWidget.SetFileter(this.filter);
			// The change is persisted right away, so the next InitEvolveMode restores the same
			// selection.
			UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_EVOLVE_LIST, (int)this.filter);
		}

		/// <summary>
		/// The show-all and show-organized backgrounds are always given opposite colors, depending
		/// on the Evolvable bit. Each mapped button shows the On image at full color when its bit
		/// is set, and the Off image grayed out when it is not.
		/// </summary>
		private void UpdateFilter()
		{
			if ((this.filter & WeaponFilter.Evolvable) != WeaponFilter.None)
			{
				this.refinementWidget.showAll.buttonBackground.color = UIUtility.NormalButtonColor;
				this.refinementWidget.showOrganized.buttonBackground.color = UIUtility.DisabledButtonColor;
			}
			else
			{
				this.refinementWidget.showAll.buttonBackground.color = UIUtility.DisabledButtonColor;
				this.refinementWidget.showOrganized.buttonBackground.color = UIUtility.NormalButtonColor;
			}
			foreach (KeyValuePair<WeaponFilter, FilterButton> next in this.filterButtons)
			{
				UIImage component = next.Value.button.GetComponent<UIImage>();
				if ((this.filter & next.Key) != WeaponFilter.None)
				{
					next.Value.icon.color = Color.white;
					component.imageName = "refinementButtonOn";
					// Initialize is called after imageName changes so the new sprite is applied.
					component.Initialize(null);
					component.color = Color.white;
				}
				else
				{
					next.Value.icon.color = UIUtility.GrayoutColor;
					component.color = UIUtility.GrayoutColor;
					component.imageName = "refinementButtonOff";
					component.Initialize(null);
				}
			}
		}

		/// <summary>
		/// Sorting is handed to the list widget; the filter is not affected.
		/// </summary>
		public void Sort(WeaponSortType sortType, SortOrder sortOrder)
		{
			this.listWidget.Sort(sortType, sortOrder);
		}
	}
}
