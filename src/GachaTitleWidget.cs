/*
 * Holds references to the gacha title background, text and icon images, with no logic of its own.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GachaTitleWidget : Widget
    {
        public UIImage titleBg;
        public UIText titleVaule;
        public UIImage titleIcon;
    }
}
