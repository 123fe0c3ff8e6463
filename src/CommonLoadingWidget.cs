/*
 * Holds the bar image, gauge, percent text and title of a loading display.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonLoadingWidget : Widget
	{
		public UIImage gaugeBar;

		public UIGauge gauge;

		public UIText percent;

		public UIText title;
	}
}
