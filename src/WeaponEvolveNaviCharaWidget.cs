/*
 * Inspector references for a guide character's speech text, name label and balloon image; the
 * class has no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class WeaponEvolveNaviCharaWidget : Widget
	{
		public UIText naviText;

		public UIText naviCharaNameValue;

		public UIImage balloon;
	}
}
