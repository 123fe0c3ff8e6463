/*
 * Holds references for a debug menu: a tappable backdrop button, a list background, a scrollable
 * list body and a title.
 */
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;
namespace Jalsato.Service.Noraneco
{
	public class DebugMenuListWidget : Widget
	{
		public UIButton					debugOutBg;
		public UIImage 					debugMenuListBg;
		public UIScrollView				debugMenuListBody;
		public UIText					debugTitle;
	}
}
