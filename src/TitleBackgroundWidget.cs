/*
 * Holds one background image reference and has no logic of its own.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class TitleBackgroundWidget : Widget {
	public UIImage background;
}
}
