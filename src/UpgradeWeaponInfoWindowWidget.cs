/*
 * Holds window background, message and title references, with no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class UpgradeWeaponInfoWindowWidget : Widget {
	public UIImage windowBg;

	public UIText message;

	public UIText windowTitle;
}
}
