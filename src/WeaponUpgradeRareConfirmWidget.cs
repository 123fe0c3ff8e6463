/*
 * Holds references for a yes/no confirm panel: a description text, nine material frames, nine
 * weapon icons and their container, with no logic here.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class WeaponUpgradeRareConfirmWidget : Widget
	{		
		public CommonButtonWidget yes;
		public CommonButtonWidget no;
		public UIText description;
		/// <summary>
		/// Frames and icons are separate numbered fields from 9 down to 1 rather than arrays, so
		/// code that fills them must address each one by name.
		/// </summary>
		public UIImage materialFrame9;
		public UIImage materialFrame8;
		public UIImage materialFrame7;
		public UIImage materialFrame6;
		public UIImage materialFrame5;
		public UIImage materialFrame4;
		public UIImage materialFrame3;
		public UIImage materialFrame2;
		public UIImage materialFrame1;
		public CommonIconWidget weaponIcon9;
		public CommonIconWidget weaponIcon8;
		public CommonIconWidget weaponIcon7;
		public CommonIconWidget weaponIcon6;
		public CommonIconWidget weaponIcon5;
		public CommonIconWidget weaponIcon4;
		public CommonIconWidget weaponIcon3;
		public CommonIconWidget weaponIcon2;
		public CommonIconWidget weaponIcon1;
		public RectTransform materialFrame;
	}
}
