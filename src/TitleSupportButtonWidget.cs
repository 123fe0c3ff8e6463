/*
 * Holds a support button and its label text, with no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class TitleSupportButtonWidget : Widget {
	public UIText supportLabel;

	public UIButton support;
}
}
