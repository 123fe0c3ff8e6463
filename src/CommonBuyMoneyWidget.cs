/*
 * Holds the background image and number text of a money price.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonBuyMoneyWidget : Widget
	{
		public UIImage priceBg;

		public UIText priceNum;
	}
}
