/*
 * Holds the time text and its container for the battle counter, with no logic of its own.
 */
using UnityEngine;
namespace Jalsato.Service.Noraneco
{
    public class BattleCounterWidget : Common.Widget
    {
        public Common.UIText timeValue;
        public RectTransform time;
    }
}
