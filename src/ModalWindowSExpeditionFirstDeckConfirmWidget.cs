/*
 * Holds the parts of an expedition first-deck confirmation with three attention lines and plays
 * its show and hide animations. No text or button setup happens here.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSExpeditionFirstDeckConfirmWidget : Widget
	{
		public CommonButtonWidget ok;
		public CommonButtonWidget cancel;
		public UIImage footerLine;
		public UIText attention3;
		public UIText attention2;
		public UIText attention1;
		public RectTransform attention;
		public UIText description;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

	}
}
