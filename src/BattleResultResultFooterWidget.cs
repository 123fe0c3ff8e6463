/*
 * Holds references to the result footer's next button and its two decorations; it has no behavior.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultResultFooterWidget : Widget
	{
		public CommonButtonWidget toNext;

		public UIImage footerDecoRight;

		public UIImage footerDecoLeft;
	}
}
