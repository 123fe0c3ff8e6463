/*
 * Controls the shop's item and HC tabs. Init gives each tab its callback, enables double clicks
 * and then selects one tab. Switch takes 0 for the item tab and 1 for the HC tab, turning the
 * other off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class ShopTabWidget : Jalsato.Service.Common.Widget
    {
        public RectTransform frame;

        public UIText onItemLabel;
        public UIImage onItem;
        public UIText switchItemLabel;
        public UIButton switchItem;

        public UIText onHcLabel;
        public UIImage onHc;
        public UIText switchHcLabel;
        public UIButton switchHc;
        public RectTransform switchButton;
        public UIFriendTab itemTab;
        public UIFriendTab hcTab;

        public UIImage lineLeft;

        public void Init(int tab, Action onItemTab, Action onHcTab)
        {
            // Both tabs receive 0 as their first argument whichever tab is chosen; the selection
            // itself is applied by Switch afterwards.
            itemTab.Init(0, onItemTab);
            hcTab.Init(0, onHcTab);

            itemTab.button.EnableDoubleClicks();
            hcTab.button.EnableDoubleClicks();

            Switch(tab);
        }

        /// <summary>
        /// Any value other than 0 or 1 leaves both tabs as they were.
        /// </summary>
        public void Switch(int tab)
        {
            //0=itemTab, 1=hcTab
            switch (tab)
            {
                case 0:
                    itemTab.Switch(true);
                    hcTab.Switch(false);

                    break;
                case 1:
                    itemTab.Switch(false);
                    hcTab.Switch(true);

                    break;
            }
        }
    }
}
