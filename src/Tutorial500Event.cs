/*
 * Plays skit 8 over a home screen hidden by zero alpha and a deactivated common frame, then guides
 * the player to the character deck. On finish it disables escape and restores the home screen and
 * the common frame. It then points the guide button at the footer deck button. The tap opens the
 * deck submenu. Once its show animation completes, the guide moves to the character deck entry;
 * that tap advances progress, re-enables escape and finishes the event.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	// デッキwithキャラクター開始
	public class Tutorial500Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base skit event as its first constructor argument.
		/// </summary>
		private static int GENERIC_SKIT_ID = 8;

		private TutorialFrameController tutorialFrame;

		/// <summary>
		/// ホーム
		/// </summary>
		private HomeController homeController;

		/// <summary>
		/// 共通コントローラー
		/// </summary>
		private CommonFrameController commonFrameController;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sceneBitFlag">シーン識別用フラグ</param>
		public Tutorial500Event(int sceneBitFlag) : 
				base(GENERIC_SKIT_ID, sceneBitFlag)
		{
		}

		/// <summary>
		/// 準備を実行する
		/// </summary>
		/// <returns>イベント</returns>
		public override IEnumerator Preload()
		{
			// 透明な画面を表示
			this.tutorialFrame = Common.
				UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			// Active but hidden during the skit; OnFinish shows it for the guide.
			this.tutorialFrame.Hide();

			// HOME画面を表示する
			this.homeController = Common.
				UIManager.instance.AddView("home", null) as HomeController;
			if (this.homeController != null) {
				this.homeController.canvas.GetComponent<CanvasGroup>().alpha = 0.0f;
			}

			// 透明にする
			this.commonFrameController = Common.UIManager.instance.
				GetView("commonFrame", null) as CommonFrameController;
			if (this.commonFrameController != null) {
				this.commonFrameController.gameObject.SetActive(false);
			}

			yield return base.Preload();
		}

		/// <summary>
		/// On finish
		/// </summary>
		protected override void OnFinish()
		{
			// Escape is turned off only once the guide starts, not during the skit; the final tap
			// turns it back on.
			GameSceneManager.Instance.SetEnableEscapeKey(false);

			// ホーム画面を表示
			this.homeController.canvas.GetComponent<CanvasGroup>().alpha = 1.0f;

			// ヘッダーとフッターを表示する
			this.commonFrameController.gameObject.SetActive(true);

			// フッター
			this.tutorialFrame.Show();
			this.tutorialFrame.ShowGuidButton(this.homeController.footer.openDeck.gameObject);
			Vector3 targetPosition = this.homeController.footer.openDeck.transform.position;
			targetPosition.y += 20.0f;
			// The cursor sits 20 units above the footer deck button, at angle 90.
			this.tutorialFrame.ShowCursor(targetPosition, 90.0f);
			this.tutorialFrame.guidButton.onUpAction = () => {
				// メニューを開く
				this.homeController.subMenuDeck.OnShowAnimation(() => {
					this.tutorialFrame.toNextWidget.Cancel();
					this.tutorialFrame.ShowGuidButton(
							this.homeController.subMenuDeck.goCharaDeck.gameObject);
					targetPosition = this.homeController.subMenuDeck.
							goCharaDeck.transform.position;
					// Reuses the captured position variable; this cursor has no offset.
					this.tutorialFrame.ShowCursor(targetPosition, 90.0f);
					this.tutorialFrame.guidButton.onUpAction = () => {
						// マネージメントをタップ後にHOME画面に戻るとボタンが戻ってしまうので消す
						this.tutorialFrame.guidButton.gameObject.SetActive(false);
						// 次へ
						Singleton<TutorialManager>.Instance.SetNextProgress();
						Singleton<TutorialManager>.Instance.GoTutorial();

						GameSceneManager.Instance.SetEnableEscapeKey(true);

						this.SetFinish();
					};
				});
			};
		}
	}
}
