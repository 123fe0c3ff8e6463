/*
 * Holds the background image, text and icon of a deck-list title; it has no behaviour.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
				public class ExpeditionDeckListTitleWidget: Widget
				{
								public UIImage titleBg;
								public UIText titleVaule;
								public UIImage titleIcon;
				}
}
