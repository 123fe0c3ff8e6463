/*
 * Holds the shop title's background, text and icon references, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class ShopTitleWidget : Jalsato.Service.Common.Widget
    {
        public UIImage titleBg;
        public UIText titleVaule;
        public UIImage titleIcon;
    }
}
