/*
 * Connects the material list widget to a status widget owned by another controller. Whenever the
 * list's selection changes, or its clear button empties it, the status widget is refreshed from
 * the list's current materials. The sort and decide buttons are forwarded to the caller's
 * callbacks.
 */
namespace Jalsato.Service.Noraneco
{
    using Master;
    using GameData;
    using Jalsato.Service.Common;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class WeaponUpgradeMaterialListController : NoranecoViewController
    {
        public WeaponUpgradeMaterialListWidget listWidget;

        private WeaponUpgradeStatusWidget statusWidget;
        private WeaponSortType sortType;
        private SortOrder sortOrder;

        public void Init(List<IWeapon> composeMaterials, WeaponSortType sortType, SortOrder sortOrder, IWeapon upgradeWeapon, WeaponUpgradeStatusWidget statusWidget, Action onDecide, Action onSort, Action<IWeapon> onPressing)
        {
            this.statusWidget = statusWidget;
            // The selection callback reads the materials from the widget when it runs, so the
            // status reflects the latest picks.
            listWidget.Init(sortType, sortOrder, upgradeWeapon, delegate()
            {
                this.statusWidget.Refresh(listWidget.GetComposeMaterials());
            }, onPressing);
            listWidget.sort.button.onUpAction = onSort;
            listWidget.decide.button.onUpAction = onDecide;
            listWidget.clear.button.onUpAction = delegate()
            {
                listWidget.Clear();
                this.statusWidget.Refresh(listWidget.GetComposeMaterials().ToArray());
            };
        }

        public void Sort(WeaponSortType sortType, SortOrder sortOrder)
        {
            listWidget.Sort(sortType, sortOrder);
        }
    }
}
