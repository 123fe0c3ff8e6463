/*
 * Holds a large window's background, two line images, title image and text, and close button.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonWindowLWidget : Widget
	{
		public UIImage windowLBg;

		public UIImage line2;

		public UIImage line1;

		public UIText titleText;

		public UIImage title;

		public UIButton close;
	}
}
