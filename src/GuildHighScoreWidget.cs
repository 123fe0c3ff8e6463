/*
 * Caches the Animator on the same GameObject and, on entry or exit, plays the "ShowStart" or
 * "HideStart" state from its start on layer 0.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class GuildHighScoreWidget : Widget
	{
		public UIImage black;
		public UIImage bg;

		public UIImage highScoretext;

		private Animator animator;

		void Awake() {
			animator = GetComponent<Animator>();
		}
	
		/// <summary>
		/// アニメーションタグ ShowStart
		/// </summary>
		public void OnEntryAnimation() {
			animator.Play("ShowStart",0,0);
		}

		public void OnExitAnimation() {
			animator.Play("HideStart",0,0);
		}

	}
}
