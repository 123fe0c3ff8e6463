/*
 * Holds the background, value text and icon of a character-upgrade title.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaUpgradeTitleWidget : Widget
	{
		public UIImage titleBg;

		public UIText titleVaule;

		public UIImage titleIcon;
	}
}
