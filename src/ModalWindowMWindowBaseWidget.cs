/*
 * Base layer for modal windows that plays show and hide animations and records whether one is
 * running.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMWindowBaseWidget : Widget
	{
		public UIImage baseBg;
		public UIImage black;
		public bool isDurationTraisition = false;

		/// <summary>
		/// isDurationTraisition stays true from either animation's start until OnFinishAnimation
		/// clears it.
		/// </summary>
		public void OnEntryAnimation()
		{
			isDurationTraisition = true;
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			isDurationTraisition = true;
			GetComponent<Animator>().Play("HideStart");
		}

		public void OnFinishAnimation()
		{
			isDurationTraisition = false;
		}
	}
}
