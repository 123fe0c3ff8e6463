/*
 * Holds the tap-to-start image and button references, with no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class TitleTapToStartWidget : Widget {
	public UIImage tapToStartImage;

	public UIButton titleTapToStartButton;
}
}
