/*
 * Holds the footer's buttons and indicator images, and restarts its Animator's show or hide state
 * from the beginning on request.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonFrameFooterWidget : Widget
	{
		public UIImage footerBase;

		public UIButton goBattle;

		public UIImage indicatorLight;

		public UIImage indicator;

		public UIButton menuOpen;

		public UIButton evolve;

		public UIButton synthesize;

		public UIButton ok;

		/// <summary>
		/// The Animator is fetched on every call, so one must sit on the same object.
		/// </summary>
		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart", 0, 0f);
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart", 0, 0f);
		}
	}
}
