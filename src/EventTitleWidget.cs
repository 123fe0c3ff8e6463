/*
 * Holds references to a title background image, a title text and a title icon.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class EventTitleWidget : Jalsato.Service.Common.Widget
	{
		public UIImage titleBg;
		public UIText titleVaule;
		public UIImage titleIcon;

		public EventTitleWidget()
			: base()
		{
		}
	}
}
