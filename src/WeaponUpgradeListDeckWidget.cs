/*
 * Holds references for the upgrade deck list: three deck slots, each with a container, a team name
 * text and a unit button, plus the scroll view, the total count texts and the scrollbar.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class WeaponUpgradeListDeckWidget:Widget
    {
        public UIImage listBg;
        public RectTransform deck1;
        public UIText teamNameDeck1;
        public UIButton deck1Unit;
        public RectTransform deck2;
        public UIText teamNameDeck2;
        public UIButton deck2Unit;
        public RectTransform deck3;
        public UIText teamNameDeck3;
        public UIButton deck3Unit;
        public RectTransform listContainerDeck;
        public UIScrollView weaponListDeck;
        public UIText totalChataNumValue;
        public UIText totalChataNumTitle;
        public RectTransform totalCharaNum;
        public GameObject scrollbar;
    }
}
