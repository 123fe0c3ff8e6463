/*
 * Marks the current deck page by moving the single "on" image to the anchored position of one
 * indicator slot. Init just applies the starting position.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	//----------------------------------------------------------------------
	public class CharaDeckIndicatorWidget : Widget
    {
	    public UIImage indicatorOff;
	    public UIImage indicatorOn;
	    public UIImage[]    indicators;

	    //----------------------------------------------------------------------
	    public void Init(int pos)
	    {
            SetIndicatorPosition(pos);
	    }

	    //----------------------------------------------------------------------
	    public void SetIndicatorPosition(int pos)
	    {
            // An index below zero or past the last slot returns early, so the marker stays where
            // it was.
            if(pos < 0 || indicators.Length <= pos)
            {
                return;
            }

            this.indicatorOn.rectTransform.anchoredPosition = indicators[pos].rectTransform.anchoredPosition;
        }
	}

} // namespace Jalsato.Service.Noraneco
