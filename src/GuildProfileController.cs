/*
 * Shows a guild's profile as an overlay over the screen it was opened from, and cross-fades
 * between the two. Show must run before FadeIn or FadeOut, because it stores the caller's
 * CanvasGroup that Swap fades against. Hide parks this screen at sorting order 200, fully
 * transparent and ignoring input.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using System.Collections;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドのプロフィールの画面.
	/// </summary>
	public class GuildProfileController : NoranecoViewController
	{
		/// <summary>
		/// ギルド状態画面に参加している時のウィジット.
		/// </summary>
		public GuildHomeJoinWidget guildJoin;

		/// <summary>
		/// ギルドタイトル部分.
		/// </summary>
		public GuildTitleWidget guildTitle;

		public UnityEngine.Canvas canvas;

		/// <summary>
		/// 自信
		/// </summary>
		public UnityEngine.CanvasGroup canvasGroup;

		/// <summary>
		/// どこから遷移してきたか
		/// </summary>
		private CanvasGroup fromCanvasGroup = null;

		private TemporaryBackgroundController temporaryBg = null;

		/// <summary>
		/// 準備完了かどうか
		/// </summary>
		public bool ready { get; private set; }

		/// <summary>
		/// Hide this instance.
		/// </summary>
		public override void Hide()
		{
			// Components are looked up lazily, so Hide also works when the inspector fields are
			// empty.
			if (this.canvas == null) {
				this.canvas = this.GetComponent<Canvas>();
			}
			if (this.canvasGroup == null) {
				this.canvasGroup = this.GetComponent<CanvasGroup>();
			}
			this.canvas.sortingOrder = 200; // クエッショボタン未満
			this.canvasGroup.alpha = 0;
			this.canvasGroup.interactable = false;
			this.canvasGroup.blocksRaycasts = false;
		}

		/// <summary>
		/// ギルド状態画面にギルドメンバー収集画面で知ったデータを渡す.
		/// </summary>
		public void Show(CanvasGroup fromCanvasGroup, Guild guild, Action<string/*name*/, Guild.Member, Action> onShowDetail)
		{
			this.fromCanvasGroup = fromCanvasGroup;
			this.guildJoin.Init(guild, null, onShowDetail);
		}

		/// <summary>
		/// フェードインフェードアウトのアニメーション.
		/// </summary>
		public void FadeIn(Action onFinish = null)
		{
			StartCoroutine(this.Swap(fromCanvasGroup, this.canvasGroup, onFinish));
		}

		public void FadeOut(Action onFinish = null)
		{
			StartCoroutine(this.Swap(this.canvasGroup, this.fromCanvasGroup, onFinish));
		}

		/// <summary>
		/// 画面を切り替える.
		/// </summary>
		private IEnumerator Swap(UnityEngine.CanvasGroup fromCG, UnityEngine.CanvasGroup toCG, Action onFinish)
		{
			fromCG.interactable = true;
			fromCG.blocksRaycasts = false;
			toCG.interactable = true;
			// Neither group blocks raycasts during the fade, so neither catches taps while they
			// blend.
			toCG.blocksRaycasts = false;
			float time = 0;
			float interval = UIConstants.GUILD_HOME_FADE;
			while (time < interval) {
				yield return null;
				// t is taken from time before this frame's delta is added: with an interval of 0.3
				// and time 0.15, both groups sit at alpha 0.5.
				float t = time / interval;
				fromCG.alpha = 1 - t;
				toCG.alpha = t;
				time += UnityEngine.Time.deltaTime;
			}
			// The loop exits before t reaches 1, so the final alphas are set here; an interval of
			// zero or less skips the loop and makes the swap instant.
			fromCG.alpha = 0;
			toCG.alpha = 1;
			fromCG.interactable = true;
			fromCG.blocksRaycasts = false;
			toCG.interactable = true;
			// After the fade only the target group catches input.
			toCG.blocksRaycasts = true;
			if (onFinish != null) {
				onFinish();
			}
		}
	}
}
