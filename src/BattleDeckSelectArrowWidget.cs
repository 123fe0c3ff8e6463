/*
 * Holds the back and next buttons for stepping between decks, with no logic of its own.
 */
namespace Jalsato.Service.Noraneco
{
    public class BattleDeckSelectArrowWidget : Common.Widget
    {
        public Common.UIButton backDeck;
        public Common.UIButton nextDeck;
    }
}
