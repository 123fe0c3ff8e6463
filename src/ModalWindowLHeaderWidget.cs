/*
 * Holds the header background, close button and title of the large modal, and plays its show and
 * hide animations.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowLHeaderWidget : Widget
	{
		public UIImage headerBg;
		public CommonButtonWidget close;
		public UIText title;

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
