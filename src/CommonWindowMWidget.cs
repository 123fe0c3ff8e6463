/*
 * Holds references for a window: its background, two line images, a title image and text, and a
 * close button.
 */
using UnityEngine;
using GameData = Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine.UI;
namespace Jalsato.Service.Noraneco
{
	public class CommonWindowMWidget : Widget
	{
		public UIImage					windowMBg;
		public UIImage 					line2;
		public UIImage 					line1;
		public UIText					titleText;
		public UIButton					close;
		public UIImage					title;
	}
}
