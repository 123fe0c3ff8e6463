/*
 * Holds references for the weapon evolve list: the scroll view and its container, a template item
 * with a weapon icon, total count texts, the sort label and the sort button.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class WeaponUpgradeEvolveListWidget:Widget
    {
        public UIImage listBg;
        public UIImage listLine;
        public UIText listDescription;
        public UIButton charaListDeckScrollViewItem;
        public RectTransform listContainerDeck;
        public UIScrollView evolveListDeck;
        /// <summary>
        /// Three fixed material slots. Each slot has a count text, an icon and a container
        /// transform.
        /// </summary>
        public UIText materialNum3;
        public CommonIconWidget materialIcon3;
        public RectTransform material3;
        public UIText materialNum2;
        public CommonIconWidget materialIcon2;
        public RectTransform material2;
        public UIText materialNum1;
        public CommonIconWidget materialIcon1;
        public RectTransform material1;
        public CommonIconWidget weaponIcon;
        public RectTransform evolveListDeckItem;
        public UIText totalCharaNumTitle;
        public UIText totalCharaNumValue;
        public RectTransform totalCharaNum;
        public UIText sortLabelText;
        public RectTransform sortLabel;
        public CommonButtonWidget sort;
    }
}
