/*
 * Builds the weapon evolution list from the player's weapon collection. Init, Sort and SetFileter
 * store the filter, sort type and order, and each then calls Refresh. Refresh rebuilds every row
 * through CreateEvolveList and updates the count and the sort label. CreateEvolveList drops parts,
 * weapons with no evolution target and weapons excluded by the filter. It fills each row with up
 * to three required materials and the amount the player holds of each, then hands the rows to the
 * list control with callbacks that pass the chosen weapon to onSelect or onPressing.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class WeaponEvolveListWidget : CommonListBaseWidget
	{
		/// <summary>
		/// Template row: Init hides it, and its UIWeaponEvolveListNode is passed to the list as the
		/// prototype for instantiated rows.
		/// </summary>
		public GameObject evolveListItem;

		public UIWeaponEvolveList weaponEvolveList;

		public UIWeaponEvolveListNode[] evolveListNodes;

		private WeaponFilter filter;

		private WeaponSortType sortType;

		private SortOrder sortOrder;

		/// <summary>
		/// Set by Init and invoked by the row callbacks, so Init must run before any row is
		/// selected or pressed.
		/// </summary>
		private Action<IWeapon> onSelect;

		private Action<IWeapon> onPressing;

		public void Init(WeaponSortType sortType, SortOrder sortOrder, WeaponFilter filter, Action<IWeapon> onSelect, Action<IWeapon> onPressing)
		{
			this.filter = filter;
			this.onSelect = onSelect;
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			this.onPressing = onPressing;
			this.evolveListItem.gameObject.SetActive(false);
			this.listDescription.text = MasterText.Localize("ui_list_description_weapon_evolve");
			this.Refresh();
		}

		public void Sort(WeaponSortType sortType, SortOrder sortOrder)
		{
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			this.Refresh();
		}

		public void SetFileter(WeaponFilter filter)
		{
			this.filter = filter;
			this.Refresh();
		}

		public void Refresh()
		{
			this.CreateEvolveList();
			IWeaponCollection weaponCollection = GameDataManager.Instance.player.weaponCollection;
			this.SetTotalWeaponNum(weaponCollection.Count(), weaponCollection.capacity);
			this.sortLabelText.text = UISortMenuUtility.GetWeaponSortTypeName(this.sortType);
		}

		private void CreateEvolveList()
		{
			IWeaponCollection weaponCollection = GameDataManager.Instance.player.weaponCollection;
			List<UIWeaponEvolveListData> list = new List<UIWeaponEvolveListData>();
			foreach (IWeapon current in weaponCollection)
			{
				if (current.masterWeapon.part == Master.Weapon.Part.Part)
				{
					continue;
				}
				if (current.masterWeapon.evolveToMasterWeaponId == 0)
				{
					continue;
				}
				// A cleared filter bit acts on the matching weapons. With the Evolvable bit clear,
				// only weapons whose CanEvolve returns ErrorCode.Ok remain; with the LargeSword
				// bit clear, category 1 is hidden. A weapon whose category or element is not 1 to
				// 4 is never removed by these checks.
				if ((this.filter & WeaponFilter.Evolvable) == 0 && current.my.CanEvolve() != ErrorCode.Ok)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.LargeSword) == 0 && current.masterWeapon.category == 1)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.DoubleSword) == 0 && current.masterWeapon.category == 2)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.Hummer) == 0 && current.masterWeapon.category == 3)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.Knuckle) == 0 && current.masterWeapon.category == 4)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.Fire) == 0 && current.masterWeapon.element == 1)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.Water) == 0 && current.masterWeapon.element == 2)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.Thunder) == 0 && current.masterWeapon.element == 3)
				{
					continue;
				}
				if ((this.filter & WeaponFilter.Plant) == 0 && current.masterWeapon.element == 4)
				{
					continue;
				}
				UIWeaponEvolveListData uIWeaponEvolveListData = new UIWeaponEvolveListData();
				uIWeaponEvolveListData.weapon = current;
				Dictionary<int, int> materialsToEvolve = current.my.GetMaterialsToEvolve();
				int num = 0;
				// Only the first three materials fill the row's slots; the counter still advances
				// past them, but later entries are not shown. Dictionary enumeration order decides
				// which material lands in which slot.
				foreach (KeyValuePair<int, int> current2 in materialsToEvolve)
				{
					if (num == 0)
					{
						uIWeaponEvolveListData.masterItemId1 = current2.Key;
						uIWeaponEvolveListData.quantity1 = current2.Value;
						IMaterial material1 = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(current2.Key);
						uIWeaponEvolveListData.possession1 = material1.quantity;
					}
					else if (num == 1)
					{
						uIWeaponEvolveListData.masterItemId2 = current2.Key;
						uIWeaponEvolveListData.quantity2 = current2.Value;
						IMaterial material2 = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(current2.Key);
						uIWeaponEvolveListData.possession2 = material2.quantity;
					}
					else if (num == 2)
					{
						uIWeaponEvolveListData.masterItemId3 = current2.Key;
						uIWeaponEvolveListData.quantity3 = current2.Value;
						IMaterial material3 = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(current2.Key);
						uIWeaponEvolveListData.possession3 = material3.quantity;
					}
					num++;
				}
				uIWeaponEvolveListData.canEvolve = (uIWeaponEvolveListData.weapon.my.CanEvolve() == ErrorCode.Ok);
				// True while the weapon is below its master max level; for example, level 40 of 50
				// gives true.
				uIWeaponEvolveListData.levelShortage = (uIWeaponEvolveListData.weapon.level < uIWeaponEvolveListData.weapon.masterWeapon.maxLevel);
				list.Add(uIWeaponEvolveListData);
			}
			// Rows are rebuilt by instantiation on every Refresh, and the delegates unwrap each
			// row's weapon so that callers receive only the IWeapon.
			this.weaponEvolveList.InitializeWithInstantiate(list.ToArray(), this.evolveListItem.GetComponent<UIWeaponEvolveListNode>(), this.sortType, this.sortOrder, delegate(UIWeaponEvolveListData data)
			{
				this.onSelect(data.weapon);
			}, null, delegate(UIWeaponEvolveListData data)
			{
				this.onPressing(data.weapon);
			}, true);
		}

		/// <summary>
		/// Shows "current/max"; for example, 57 weapons with a capacity of 100 gives "57/100".
		/// </summary>
		public void SetTotalWeaponNum(int current, int max)
		{
			this.listItemNumValue.text = string.Format("{0}/{1}", current.ToString(), max.ToString());
		}
	}
}
