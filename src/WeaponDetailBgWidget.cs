/*
 * Holds one background image reference and has no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class WeaponDetailBgWidget : Widget {
	public UIImage bgImage;
}
}
