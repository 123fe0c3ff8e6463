/*
 * Holds one completion animation image reference, with no logic.
 */
using Jalsato.Service.Common;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {
public class UpgradeWeaponCompleteWidget : Widget {
	public UIImage completeAnimation;
}
}
