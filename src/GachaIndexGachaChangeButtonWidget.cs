/*
 * Exposes the gacha change button of the gacha index for other code to wire; it holds no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GachaIndexGachaChangeButtonWidget : Widget
    {
        public CommonButtonWidget gachaChange;
    }
}
