/*
 * Holds time-left references: a gauge with its background and bar, plus percent, value and title
 * texts.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class UpgradeWeaponTimeLeftWidget : Widget {
	public UIImage gaugeBg;

	public UIImage gaugeBar;

	public UIGauge timeLeftgauge;

	public UIText timeLeftPercent;

	public UIText timeLeftValue;

	public UIText timeLeftTitle;
}
}
