/*
 * Plays skit 19 over a home screen hidden by zero alpha, with the common frame deactivated and the
 * tutorial frame present but hidden. On finish it turns the common frame back on and removes the
 * tutorial frame. It then advances progress, starts the next step, makes the home screen visible
 * again, refreshes its button locks and marks the event finished. OnFinish uses the views that
 * Preload stored.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	// デッキの使い方終了
	public class Tutorial1504Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base skit event as its first constructor argument.
		/// </summary>
		private static int GENERIC_SKIT_ID = 19;

		private TutorialFrameController tutorialFrame;

		/// <summary>
		/// ホーム
		/// </summary>
		private HomeController homeController;

		/// <summary>
		/// 共通フレーム
		/// </summary>
		private CommonFrameController commonFrame;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sceneBitFlag">シーン識別用フラグ</param>
		public Tutorial1504Event(int sceneBitFlag) : 
				base(GENERIC_SKIT_ID, sceneBitFlag)
		{
		}

		/// <summary>
		/// Preload実行
		/// </summary>
		/// <returns>イベント</returns>
		public override IEnumerator Preload()
		{
			this.tutorialFrame = Common.UIManager.instance.
				AddView("tutorialFrame", null) as TutorialFrameController;
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			// Active but hidden, so it is in place without showing during the skit.
			tutorialFrame.Hide();

			this.homeController = Common.UIManager.instance.
				AddView("home", null) as HomeController;
			if (this.homeController != null) {
				// Zero alpha keeps the home view loaded but invisible until OnFinish restores it
				// to 1.
				this.homeController.canvas.GetComponent<CanvasGroup>().alpha = 0.0f;
			}

			this.commonFrame = Common.UIManager.instance.
				GetView("commonFrame", null) as CommonFrameController;
			if (this.commonFrame != null) {
				this.commonFrame.gameObject.SetActive(false);
			}

			yield return base.Preload();
		}

		/// <summary>
		/// On finish
		/// </summary>
		protected override void OnFinish()
		{
			this.commonFrame.gameObject.SetActive(true);

			// チュートリアルフレームを削除する
			Common.UIManager.instance.RemoveView(this.tutorialFrame);

			// 次へ
			Singleton<TutorialManager>.Instance.SetNextProgress();
			Singleton<TutorialManager>.Instance.GoTutorial();

			this.homeController.canvas.GetComponent<CanvasGroup>().alpha = 1.0f;
			// Runs after SetNextProgress, so the lock refresh happens with progress already
			// advanced.
			this.homeController.UpdateButtonLock();

			this.SetFinish();
		}
	}
}
