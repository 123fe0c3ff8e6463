/*
 * Moves the highlighted indicator onto the dot for a given deck position.
 */
namespace Jalsato.Service.Noraneco
{
    public class BattleDeckSelectIndicatorWidget : Common.Widget
    {
        public Common.UIImage indicatorOff;
        public Common.UIImage indicatorOn;
        public Common.UIImage[] indicators;

        public void Init(int deckIndex)
        {
            this.SetIndicatorPosition(deckIndex);
        }

        public void SetIndicatorPosition(int pos)
        {
            // A position outside the dot array leaves the highlight where it was; with 3 dots,
            // only 0, 1 and 2 move it.
            if (pos < 0 || indicators.Length <= pos)
            {
                return;
            }

            indicatorOn.rectTransform.anchoredPosition = indicators[pos].rectTransform.anchoredPosition;
        }
    }
}
