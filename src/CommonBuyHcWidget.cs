/*
 * Holds the background, number text and icon of an HC price.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonBuyHcWidget : Widget
	{
		public UIImage priceHcBg;

		public UIText priceHcNum;

		public UIImage priceHcIcon;
	}
}
