/*
 * Plays the rank-up banner through this object's Animator. Initialize stores an end callback and
 * starts the rank-up sound. When OnShowIdleEnd is called, the callback runs first and then the
 * hide state starts, so Initialize should come before it.
 */
using System;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultRankUpWidget : Widget
	{
		public UIImage title;

		public CanvasGroup background;

		public UIImage black;

		private Animator animator;

		/// <summary>
		/// May be null; OnShowIdleEnd checks it before invoking.
		/// </summary>
		private Action onEnd;

		private void Awake()
		{
			animator = base.GetComponent<Animator>();
		}

		public void OnEntryAnimation()
		{
			animator.Play("ShowStart", 0, 0f);
		}

		public void OnExitAnimation()
		{
			animator.Play("HideStart", 0, 0f);
		}

		public void OnShowIdleEnd()
		{
			if (this.onEnd != null)
			{
				this.onEnd();
			}
			this.OnExitAnimation();
		}

		public void OnHideStartEnd()
		{
		}

		public void Initialize(Action onEnd)
		{
			this.onEnd = onEnd;
			NoranecoSoundEngine.GetInstance().Play("se_common_result_battle_rankup", true, 0.5f);
		}
	}
}
