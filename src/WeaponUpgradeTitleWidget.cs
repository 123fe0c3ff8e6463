/*
 * Holds references to the title background, the title text and the title icon, with no behaviour
 * of its own.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{	
	public class WeaponUpgradeTitleWidget : Widget
	{
		public UIImage titleBg;
		public UIText titleVaule;
		public UIImage titleIcon;
	}
}
