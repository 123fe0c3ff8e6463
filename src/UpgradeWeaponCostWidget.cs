/*
 * Holds time and money cost references: value and title texts plus icons for each.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class UpgradeWeaponCostWidget : Widget {
	public UIText timeValue;

	public UIText timeTitle;

	public UIImage time;

	public UIImage scIcon;

	public UIText moneyValue;

	public UIText moneyTitle;

	public UIImage money;
}
}
