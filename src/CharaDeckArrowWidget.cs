/*
 * Only holds the back and next deck buttons, with no logic here.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	//----------------------------------------------------------------------
	public class CharaDeckArrowWidget : Widget
    {
	    public UIButton backDeck;
	    public UIButton nextDeck;
	}
}
