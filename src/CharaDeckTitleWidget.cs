/*
 * Holds references to a deck title's background, text and icon.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaDeckTitleWidget : Widget
	{
		public UIImage titleBg;
		public UIText titleVaule;
		public UIImage titleIcon;
	}
}
