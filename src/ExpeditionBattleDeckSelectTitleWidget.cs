/*
 * Holds the background image, text and icon of a deck-selection title; it has no behaviour.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionBattleDeckSelectTitleWidget: Widget
	{
		public UIImage titleBg;
		public UIText titleVaule;
		public UIImage titleIcon;
	}
}
