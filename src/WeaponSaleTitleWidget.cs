/*
 * Holds the background, text and icon of the sale screen's title bar.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class WeaponSaleTitleWidget:Widget
    {
        public UIImage titleBg;
        public UIText titleVaule;
        public UIImage titleIcon;
    }
}
