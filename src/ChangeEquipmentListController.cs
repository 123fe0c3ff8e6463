/*
 * Drives a weapon-change screen for one character. Init wires a status widget showing the
 * character and current weapon, plus a sortable weapon list. Picking a weapon opens a confirmation
 * modal, and onDicide runs only when that modal confirms. Sort rebuilds the list only when the
 * sort criteria change.
 */
using System;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class ChangeEquipmentListController : NoranecoViewController
    {
        public ChangeEquipmentStatusWidget statusWidget;
        public ChangeEquipmentListWidget listWidget;

        /// <summary>
        /// Set as soon as a weapon is picked, before the modal answers, so it keeps the pick even
        /// if the change is not confirmed.
        /// </summary>
        public IWeapon selectedWeapon
        {
            get;
            private set;
        }
        private ICharacter character;
        private System.Action onDicide;
        private WeaponSortType sortType;
        private SortOrder sortOrder;
        // 武器の詳細表示
        private Action<IWeapon> onWeaponDetail;

        public void Init(WeaponSortType sortType, SortOrder sortOrder, ICharacter chara, System.Action onDicide, System.Action onSort, Action<ICharacter> onCharaDetail, Action<IWeapon> onWeaponDetail)
        {
            this.character = chara;
            this.onDicide = onDicide;
            this.onWeaponDetail = onWeaponDetail;
            this.sortType = sortType;
            this.sortOrder = sortOrder;

            this.statusWidget.Init(chara, chara.weapon);
            // These handlers read the character field when tapped, not when they are wired.
            this.statusWidget.charaIcon.button.onUpAction = () => { onCharaDetail(character); };
            this.statusWidget.weaponIconL.button.onUpAction = () => { onWeaponDetail(character.weapon); };

            // The list reports picks to OnSelectWeapon, which opens the confirmation.
            this.listWidget.Init(sortType, sortOrder, chara, OnSelectWeapon, onWeaponDetail);
            this.listWidget.sort.button.onUpAction = onSort;
        }

        /// <summary>
        /// The list is rebuilt only when the sort type or order has changed. The first call
        /// compares against the sort given to Init.
        /// </summary>
        public void Sort(WeaponSortType sortType, SortOrder sortOrder)
        {
            if (this.sortType != sortType || this.sortOrder != sortOrder)
            {
                this.listWidget.Init(sortType, sortOrder, this.character, OnSelectWeapon, onWeaponDetail);
            }
            // The stored criteria are updated on every call, so the next call compares against
            // this one.
            this.sortType = sortType;
            this.sortOrder = sortOrder;
        }

        public void OnSelectWeapon(IWeapon weapon)
        {
            selectedWeapon = weapon;
            // A weapon already owned by someone gets the conflict modal, which shows that owner;
            // an unowned weapon gets the plain confirmation.
            if (weapon.my.GetOwner() != null)
            {
                var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;                        
                modal.SetWeaponChangeConflictConfirmMode(character, weapon.my.GetOwner(), weapon,
                () =>
                {
                    this.onDicide();
                });
            }
            else
            {
                var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;                        
                modal.SetWeaponChangeConfirmMode(character, weapon, ()=>
                {
                    this.onDicide();
                });
            }
        }
    }
}
