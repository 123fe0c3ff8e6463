/*
 * Holds references to an icon and two text fields for one soldier list entry, with no logic.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class SoldierListItemWidget : Widget
    {
        public CommonIconWidget iconSoldier;
        public UIText soldierName;
        public UIText soldierTribeElement;
    }
}
