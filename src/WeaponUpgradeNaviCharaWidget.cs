/*
 * Holds inspector-set references to the navi text, chara name value and balloon image, with no
 * behaviour of its own.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class WeaponUpgradeNaviCharaWidget : Widget	
	{
		public UIText naviText;
		public UIText naviCharaNameValue;
		public UIImage balloon;
	}
}
