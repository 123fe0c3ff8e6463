/*
 * Holds references to the five images of the battle frame's corners and bottom.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class BattleFrameWidget : Widget
	{
		public UIImage frameCenterBottom;
		public UIImage frameRightBottom;
		public UIImage frameLeftBottom;
		public UIImage frameRightTop;
		public UIImage frameLeftTop;
	}
}
