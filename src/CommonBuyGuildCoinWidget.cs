/*
 * Holds the background, number text and icon of a guild-coin price.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonBuyGuildCoinWidget : Widget
	{
		public UIImage priceGuildICoinBg;

		public UIText priceGuildICoinNum;

		public UIImage priceGuildICoinIcon;
	}
}
