/*
 * Holds the image used as the common frame's shadow.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonFrameWidget : Widget
	{
		public UIImage frameShadow;
	}
}
