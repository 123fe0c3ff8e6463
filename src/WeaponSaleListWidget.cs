/*
 * Lists the player's unowned weapons that pass a category, element and part filter, and lets the
 * user pick up to 20 of them for sale. Init, Sort and SetFileter store their settings and call
 * Refresh. Refresh rebuilds the icon list through UIWeaponMultiSelectList, then updates the decide
 * button and the total price. Each icon tap toggles the weapon in the sellWeapons dictionary,
 * which also holds the weapon's pick number. The price total, the button state and every icon's
 * look are all recomputed from that dictionary. Rebuilding the list always empties the selection
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class WeaponSaleListWidget : CommonListBaseWidget
    {
        /// <summary>
        /// Template row. Init hides it, and CreateIconList hands its UIWeaponMultiSelectListNode to
        /// the list as the prototype to instantiate.
        /// </summary>
        public GameObject listItem;
        public UIWeaponMultiSelectList weaponIconList;
        public UIWeaponMultiSelectListNode[] listNodeArray;
        public GridLayoutGroup gridLayoutGroup;
        public CommonButtonWidget clear;
        public CommonButtonWidget decide;
        public UIText totalScNumValue;

        /// <summary>
        /// The cap on picked weapons. AddSellWeapon enforces it, and OnUpdateIcon uses it to lock
        /// the remaining icons once 20 are chosen.
        /// </summary>
        private const int MAX_WEAPOM_SELL_NUM = 20;

        /// <summary>
        /// The current sale selection, keyed by weapon. The value holds the 1-based pick number
        /// shown on the icon. Numbers stay contiguous from 1 to Count because RemoveSellWeapon
        /// renumbers the later picks.
        /// </summary>
        private Dictionary<IWeapon, SellWeapon> sellWeapons = new Dictionary<IWeapon, SellWeapon>();
        private WeaponSortType sortType;
        private SortOrder sortOrder;
        private WeaponFilter filter;
        private Action<IWeapon> onPressing;

        /// <summary>
        /// Mutable holder, so that RemoveSellWeapon can lower numbers in place while iterating the
        /// dictionary's values without replacing entries.
        /// </summary>
        private class SellWeapon
        {
            public int number;
            public SellWeapon(int number)
            {
                this.number = number;
            }
        }

        /// <summary>
        /// Stores the sort, filter and long-press callback used by every later rebuild, hides the
        /// template, clears any earlier selection, then builds the list through Refresh.
        /// </summary>
        public void Init(WeaponSortType sortType, SortOrder sortOrder, WeaponFilter filter, Action<IWeapon> onPressing)
        {
            this.sortType = sortType;
            this.sortOrder = sortOrder;
            this.filter = filter;
            this.onPressing = onPressing;

            listItem.gameObject.SetActive(false);
            gridLayoutGroup.enabled = false;

            sellWeapons.Clear();
            listDescription.text = MasterText.Localize("ui_list_description_weapon_upgrade");

            Refresh();
        }

        /// <summary>
        /// Builds the list first, so the button and price are computed from the selection that
        /// CreateIconList has just emptied.
        /// </summary>
        public void Refresh()
        {
            CreateIconList();
            UpdateSellButton();
            UpdateTotalSellPrice();
        }


        /// <summary>
        /// Rebuilds the icon list from the player's whole weapon collection using the stored sort
        /// type, sort order and filter.
        /// </summary>
        public void CreateIconList()
        {
            sortLabelText.text = UISortMenuUtility.GetWeaponSortTypeName(sortType);

            // The selection is dropped on every rebuild, so changing the sort or the filter
            // deselects everything.
            sellWeapons.Clear();
            UpdateTotalSellPrice();

            var weaponCollection = GameDataManager.Instance.player.weaponCollection;

            List<IWeapon> list = new List<IWeapon>();
            foreach (var weapon in weaponCollection)
            {
                // A weapon is skipped when the filter bit for its category or for its element is
                // cleared. Both bits must therefore be set for it to pass. Example: with only
                // LargeSword and Fire set, a fire large sword is listed but a water large sword is
                // not.
                if ((filter & WeaponFilter.LargeSword) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.LargeSword)
                {
                    continue;
                }
                if ((filter & WeaponFilter.DoubleSword) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.DoubleSword)
                {
                    continue ;
                }
                if ((filter & WeaponFilter.Hummer) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.Hammer)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Knuckle) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.Knuckle)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Fire) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Fire)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Water) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Water)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Thunder) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Thunder)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Plant) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Plant)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Part) == 0 && weapon.masterWeapon.part == Master.Weapon.Part.Part)
                {
                    continue;
                }
                // Only weapons with no owner can be listed for sale.
                if (weapon.my.GetOwner() == null) {
                    list.Add(weapon);
                }
            }

            // The node passes taps to OnSelectWeaponIcon and asks OnUpdateIcon for its look. The
            // caller's onPressing callback is forwarded unchanged for long presses.
            weaponIconList.InitializeWithInstantiate(
                list.ToArray(), 
                listItem.GetComponent<UIWeaponMultiSelectListNode>(),
                sortType, 
                sortOrder,
                OnSelectWeaponIcon,
                OnUpdateIcon,
                onPressing);

            // The left number counts only the weapons that passed the filter; the right number is
            // the collection's capacity.
            SetTotalWeaponNum(list.Count, weaponCollection.capacity);
        }

        /// <summary>
        /// Because Refresh rebuilds the list, re-sorting clears the current sale selection.
        /// </summary>
        public void Sort(WeaponSortType sortType, SortOrder sortOrder)
        {
            this.sortType = sortType;
            this.sortOrder = sortOrder;
            Refresh();
        }

        /// <summary>
        /// As with Sort, the rebuild clears the sale selection.
        /// </summary>
        public void SetFileter(WeaponFilter filter) {
            this.filter = filter;
            Refresh();
        }

        public void SetTotalWeaponNum(int current, int max)
        {
            listItemNumValue.text = string.Format("{0}/{1}", current.ToString(), max.ToString());
        }

        /// <summary>
        /// Toggles the tapped weapon. When 20 weapons are already picked, adding does nothing, but
        /// the redraw below still runs.
        /// </summary>
        public void OnSelectWeaponIcon(IWeapon weapon)
        {
            if(!sellWeapons.ContainsKey(weapon))
            {
                AddSellWeapon(weapon);
            }
            else
            {
                RemoveSellWeapon(weapon);
            }

            UpdateTotalSellPrice();
            UpdateSellButton();
            weaponIconList.Refresh();
        }

        /// <summary>
        /// The decide button is enabled only when at least one weapon is picked and the
        /// collection's CanSell returns 0 for the whole set.
        /// </summary>
        private void UpdateSellButton()
        {
            IWeapon[] weaponsForSell = GetSellWeapons();
            int weaponSellcount = weaponsForSell.Length;

            bool buttonEnable = false;
            
            // 売却武器選択されているとき
            if (weaponSellcount > 0 && GameDataManager.Instance.player.weaponCollection.CanSell(weaponsForSell) == 0)
            {
                buttonEnable = true;
            }

            // The widget's Enable/Disable and the button's interactable flag are set together, so
            // the look and the input always match.
            if (buttonEnable) {
                decide.Enable(false);
                decide.button.interactable = true;
            } else {
                decide.Disable(false);
                decide.button.interactable = false;
            }
        }

        /// <summary>
        /// Sums the selling price of every picked weapon; with no selection the total is 0.
        /// </summary>
        private void UpdateTotalSellPrice()
        {
            var totalSellPrice = 0;

            foreach (var sellWeapon in sellWeapons.Keys)
            {
                totalSellPrice += sellWeapon.my.GetSellingPrice();
            }

            // "N0" gives no decimals and culture group separators, e.g. 12500 becomes "12,500"
            // under an en-US culture.
            totalScNumValue.text = totalSellPrice.ToString("N0");
        }

        /// <summary>
        /// New picks are numbered Count + 1 before insertion: the third weapon picked gets 3.
        /// </summary>
        private void AddSellWeapon(IWeapon weapon) 
        {
            if(sellWeapons.Count >= MAX_WEAPOM_SELL_NUM)
            {
                return;
            }
            sellWeapons.Add(weapon, new SellWeapon(sellWeapons.Count + 1));
        }

        /// <summary>
        /// Closes the gap left by the removed pick. Example: with A=1, B=2 and C=3 selected,
        /// removing B makes C=2, so the numbers stay 1..Count.
        /// </summary>
        private void RemoveSellWeapon(IWeapon weapon)
        {
            if (!sellWeapons.ContainsKey(weapon))
            {
                return;
            }
            var number = sellWeapons[weapon].number;
            foreach (SellWeapon sellWeapon in sellWeapons.Values)
            {
                if (sellWeapon.number > number)
                {
                    sellWeapon.number --;
                }
            }
            sellWeapons.Remove(weapon);
        }

        /// <summary>
        /// Redraw hook the list calls per node. Picked icons are dimmed and show their number, but
        /// stay tappable so they can be deselected.
        /// </summary>
        private void OnUpdateIcon(IWeapon weapon, UIWeaponMultiSelectListNode node)
        {
            if (sellWeapons.ContainsKey(weapon))
            {
                node.selected.enabled = true;
                node.number.enabled = true;
                node.number.text = sellWeapons[weapon].number.ToString();
                node.icon.Disable();
                node.icon.EnableTap();
            }
            else
            {
                node.selected.enabled = false;
                node.number.enabled = false;
                // Once the cap is reached, every unpicked icon is dimmed and made untappable;
                // icons of owned weapons are locked the same way.
                if (sellWeapons.Count >= MAX_WEAPOM_SELL_NUM || weapon.my.GetOwner() != null)
                {
                    node.icon.Disable();
                    node.icon.DisableTap();
                }
                else
                {
                    node.icon.Enable();
                    node.icon.EnableTap();
                }
            }
        }

        /// <summary>
        /// Copies the dictionary keys into a new array. The pick numbers are not carried in it.
        /// </summary>
        public IWeapon[] GetSellWeapons()
        {
            return new List<IWeapon>(sellWeapons.Keys).ToArray();
        }

        /// <summary>
        /// Empties the selection and redraws the existing nodes without rebuilding the list, so the
        /// sort, the filter and the scroll state are kept.
        /// </summary>
        public void Clear()
        {
            sellWeapons.Clear();
            weaponIconList.Refresh();
            UpdateTotalSellPrice();
            UpdateSellButton();
        }
    }
}
