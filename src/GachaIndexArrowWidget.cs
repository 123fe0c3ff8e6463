/*
 * Holds the back and next buttons of the gacha index deck arrows for other code to wire, with no
 * behaviour of its own.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GachaIndexArrowWidget : Widget
    {
        public UIButton backDeck;
        public UIButton nextDeck;
    }
}
