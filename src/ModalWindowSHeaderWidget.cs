/*
 * Holds a small modal's header background, close button and title, and plays its Animator show and
 * hide states on request.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSHeaderWidget : Widget
	{
		public UIImage				headerBg;
		public CommonButtonWidget	close;
		public UIText				title;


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
