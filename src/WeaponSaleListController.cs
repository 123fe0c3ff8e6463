/*
 * Drives the weapon sale list: the player filters and selects weapons, then confirms to sell them.
 * Filtering works like the evolve list, as a persisted bit set toggled by refinement buttons, but
 * it uses its own prefs key and the Part bit for show-all. The decide button opens a confirm
 * dialog, with a rarity warning when a selected weapon reaches the configured threshold. On
 * confirm, the selected weapons are sold, the total price is shown, and only then is the selection
 * cleared and the list refreshed.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class WeaponSaleListController : NoranecoViewController
	{
		/// <summary>
		/// Pairs a refinement button with its icon, so UpdateFilter can tint both from one filter
		/// bit.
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

		public WeaponSaleRefinementWidget refinementWidget;

		public WeaponSaleNaviCharaWidget naviCharaWidget;

		public WeaponSaleListWidget listWidget;

		private Action onDecide;

		private WeaponFilter filter = WeaponFilter.All;

		/// <summary>
		/// Built on the first Init call and reused afterwards.
		/// </summary>
		private Dictionary<WeaponFilter, FilterButton> filterButtons;

		public void Init(WeaponSortType sortType, SortOrder sortOrder, Action onSortButtonUp, Action<IWeapon> onPressing)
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
			this.naviCharaWidget.naviCharaNameValue.text = MasterText.Localize("ui_navi_chara_name_weapon_sale");
			this.naviCharaWidget.naviText.text = MasterText.Localize("ui_navi_chara_text_weapon_sale");
			// The filter must be loaded before listWidget.Init, because the list is created with
			// it.
			this.InitializeFilter();
			this.listWidget.Init(sortType, sortOrder, this.filter, onPressing);
			this.listWidget.listDescription.text = MasterText.Localize("ui_list_description_weapon_sale");
			this.listWidget.sort.button.onUpAction = onSortButtonUp;
			// The rarity check runs when decide is pressed, before the dialog opens, using the
			// selection at that moment.
			this.listWidget.decide.button.onUpAction = delegate
			{
				this.ShowWeaponSaleConfirm(delegate
				{
					// The order matters: the result dialog reads GetSellWeapons to total the
					// price, so the selection must still be present; Clear only runs afterwards.
					this.SellWeapon();
					this.ShowWeaponSaleResult();
					this.listWidget.Clear();
					this.listWidget.Refresh();
				}, this.IsSelectedHighRarityWeapon());
			};
			this.listWidget.clear.button.onUpAction = delegate
			{
				this.listWidget.Clear();
			};
		}

		private void InitializeFilter()
		{
			// Restores the saved sale filter, falling back to 16777215 when no value is stored.
			this.filter = (WeaponFilter)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_SALE_LIST, 16777215);
			this.refinementWidget.showAll.button.onUpAction = delegate
			{
				this.filter |= WeaponFilter.Part;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_SALE_LIST, (int)this.filter);
				this.UpdateFilter();
				this.listWidget.SetFileter(this.filter);
			};
			this.refinementWidget.showOrganized.button.onUpAction = delegate
			{
				// The mask -513 is ~512, so this clears bit 512 only and keeps every other bit.
				this.filter &= (WeaponFilter)(-513);
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_SALE_LIST, (int)this.filter);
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
		/// Flips one bit and then persists it. For example, with Fire set, pressing the fire button
		/// clears it; pressing it again sets it.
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
			UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FILTER_WEAPON_SALE_LIST, (int)this.filter);
		}

		private void UpdateFilter()
		{
			// The two show buttons get opposite colors depending on the Part bit, and each mapped
			// button is then drawn On or Off from its own bit.
			if ((this.filter & WeaponFilter.Part) != WeaponFilter.None)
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
		/// Returns true as soon as any selected weapon's rarity is at or above the
		/// "weapon_compose_warning_rarity" parameter, which falls back to 0. For example, with a
		/// threshold of 5 and rarities 3 and 5, it returns true on the second weapon; an empty
		/// selection returns false.
		/// </summary>
		public bool IsSelectedHighRarityWeapon()
		{
			IWeapon[] sellWeapons = this.listWidget.GetSellWeapons();
			int value = MasterParameter.GetValue<int>("weapon_compose_warning_rarity", 0);
			IWeapon[] array = sellWeapons;
			for (int i = 0; i < array.Length; i++)
			{
				IWeapon weapon = array[i];
				if (weapon.masterWeapon.rarity >= value)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The modal receives the current selection together with the decide action, and shows the
		/// extra rare confirmation only when the flag is true.
		/// </summary>
		private void ShowWeaponSaleConfirm(Action onDecide, bool showRareConfirm)
		{
			ModalWindowLController modalWindowLController = UIManager.instance.AddView("modalWindowL", null) as ModalWindowLController;
			modalWindowLController.SetWeaponSaleConfirmMode(this.listWidget.GetSellWeapons(), onDecide, showRareConfirm);
		}

		/// <summary>
		/// Sums GetSellingPrice over the selection. For example, weapons priced 100 and 250 give
		/// 350, and that total is passed to the small result modal along with an empty close
		/// action.
		/// </summary>
		private void ShowWeaponSaleResult()
		{
			IWeapon[] sellWeapons = this.listWidget.GetSellWeapons();
			int num = 0;
			for (int i = 0; i < sellWeapons.Length; i++)
			{
				IWeapon weapon = sellWeapons[i];
				num += weapon.my.GetSellingPrice();
			}
			NoranecoSoundEngine.GetInstance().Play("se_home_weapon_sale", false, 0.5f);
			ModalWindowSController modalWindowSController = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
			modalWindowSController.SetWeaponSaleResultMode(num, delegate
			{
			});
		}

		/// <summary>
		/// Selling only happens when CanSell returns Ok for the whole selection; any other code is
		/// logged and nothing is sold.
		/// </summary>
		private void SellWeapon()
		{
			IWeapon[] sellWeapons = this.listWidget.GetSellWeapons();
			IWeaponCollection weaponCollection = GameDataManager.Instance.player.weaponCollection;
			ErrorCode errorCode = weaponCollection.CanSell(sellWeapons);
			if (errorCode == ErrorCode.Ok)
			{
				weaponCollection.Sell(sellWeapons);
			}
			else
			{
				Debug.LogError("can not sell weapon:" + errorCode);
			}
		}

		public void Sort(WeaponSortType sortType, SortOrder sortOrder)
		{
			this.listWidget.Sort(sortType, sortOrder);
		}
	}
}
