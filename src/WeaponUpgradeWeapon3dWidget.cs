/*
 * Holds the single image reference weapon3dImage and adds no behaviour to Widget.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{	
	public class WeaponUpgradeWeapon3dWidget : Widget
	{
		public UIImage weapon3dImage;
	}
}
