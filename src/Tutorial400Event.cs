/*
 * Three steps of the tutorial gacha. Tutorial400Event preloads the talk and tutorial-gacha asset
 * bundles and plays skit 5 over a hidden home screen. It then guides two taps: the footer gacha
 * button, then the tutorial gacha banner in the list that opens. Tutorial401Event plays skit 6
 * with the frame in gacha mode and then runs the frame's own gacha button action on tap.
 * Tutorial402Event plays skit 7 and then points at the header back button, or moves on at once if
 * there is no common frame. Each step disables the escape key in Preload and re-enables it in its
 * last handler.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	// ガチャ開始
	public class Tutorial400Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base skit event as its first constructor argument.
		/// </summary>
		private static int GENERIC_SKIT_ID = 5;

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
		public Tutorial400Event(int sceneBitFlag) : 
				base(GENERIC_SKIT_ID, sceneBitFlag)
		{
		}

		/// <summary>
		/// 準備を実行する
		/// </summary>
		/// <returns>イベント</returns>
		public override IEnumerator Preload()
		{
			// Re-enabled only in the final banner tap handler in OnFinish.
			GameSceneManager.Instance.SetEnableEscapeKey(false);

			// ガチャアセットの記載
			Master.Gacha.Element masterGacha = Jalsato.Master.MasterWrapperBase<Master.Gacha, Master.Gacha.Element, int>.
				Get(GachaIndexController.TUTORIAL_GACHA_ID);
			List<string> requiredImageAssets = new List<string>(){
				"ui/uiimage/talk.unity3d",
				UIUtility.GetGachaAssetBundlePath(masterGacha.assetName)
			};
			AssetLoader.LoadAssets(requiredImageAssets.ToArray(), AssetLoader.AssetType.NoBattle, false, 0);

			// アセットを待機
			while (!AssetLoader.allAssetsReady) {
				yield return null;
			}

			// 透明な画面を表示
			this.tutorialFrame = Common.
				UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			this.tutorialFrame.Hide();

			// HOME画面を表示する
			this.homeController = Common.
				UIManager.instance.AddView("home", null) as HomeController;
			if (this.homeController != null) {
				// Home is created but made invisible for the skit; OnFinish sets alpha back to 1.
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
			// ホーム画面を表示
			this.homeController.canvas.GetComponent<CanvasGroup>().alpha = 1.0f;

			// ヘッダーとフッターを表示する
			this.commonFrameController.gameObject.SetActive(true);

			// ガチャボタン
			this.tutorialFrame.Show();
			this.tutorialFrame.ShowGuidButton(this.homeController.footer.openGacha.gameObject);
			Vector3 targetPosition = this.homeController.footer.openGacha.transform.position;
			targetPosition.y += 20.0f;
			this.tutorialFrame.ShowCursor(targetPosition, 90.0f);
			// Each step waits on the previous one's completion callback: the tap opens the gacha
			// list, the list's show animation completes, and only then does the guide move to the
			// banner.
			this.tutorialFrame.guidButton.onUpAction = () => {
				this.homeController.subMenuGacha.ShowGachaList(() => {
					this.homeController.subMenuGacha.OnShowAnimation(() => {
						this.tutorialFrame.toNextWidget.Cancel();
						GameObject commonGachaBanner = this.homeController.subMenuGacha.
							GetTutorialGachaBanner();
						this.tutorialFrame.ShowGuidButton(commonGachaBanner);
						// Reuses the captured local position; the cursor goes 150 units right of
						// and 10 units below the banner, at angle 0.
						targetPosition = commonGachaBanner.transform.position;
						targetPosition.x += 150.0f;
						targetPosition.y -= 10.0f;
						this.tutorialFrame.ShowCursor(targetPosition, 0.0f);

						// 最初のガチャ
						this.tutorialFrame.guidButton.onUpAction = () => {
							// Disabled first so a second tap cannot advance progress twice.
							this.tutorialFrame.guidButton.enabled = false;
							// Progress is advanced before GoTutorial, so the next step is the one
							// started.
							Singleton<TutorialManager>.Instance.SetNextProgress();
							Singleton<TutorialManager>.Instance.GoTutorial();
							this.SetFinish();

							GameSceneManager.Instance.SetEnableEscapeKey(true);
						};
					});
				});
			};
		}
	}

	// ガチャ選択後
	public class Tutorial401Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base skit event as its first constructor argument.
		/// </summary>
		private static int GENERIC_SKIT_ID = 6;

		private TutorialFrameController tutorialFrame;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sceneBitFlag">シーン識別用フラグ</param>
		public Tutorial401Event(int sceneBitFlag) : 
				base(GENERIC_SKIT_ID, sceneBitFlag)
		{
		}

		/// <summary>
		/// Preload実行
		/// </summary>
		/// <returns>イベント</returns>
		public override IEnumerator Preload()
		{
			GameSceneManager.Instance.SetEnableEscapeKey(false);

			this.tutorialFrame = Common.
				UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();

			// ガチャ用
			this.tutorialFrame.SetGachaMode();

			yield return base.Preload();
		}

		/// <summary>
		/// On finish
		/// </summary>
		protected override void OnFinish()
		{
			// The next widget's object is switched on before the guide button is placed.
			this.tutorialFrame.toNextWidget.gameObject.SetActive(true);
			this.tutorialFrame.ShowGuidButton(this.tutorialFrame.gachaButton.gameObject);
			Vector3 targetPosition = this.tutorialFrame.gachaButton.transform.position;
			targetPosition.x += 60.0f;
			// The cursor sits 60 units right of the gacha button, at angle 0.
			this.tutorialFrame.ShowCursor(targetPosition, 0.0f);
			this.tutorialFrame.guidButton.onUpAction = () => {
				// Runs the gacha button's own action, then finishes; this step does not advance
				// tutorial progress.
				this.tutorialFrame.gachaButton.onUpAction();
				this.SetFinish();

				GameSceneManager.Instance.SetEnableEscapeKey(true);
			};
		}
	}

	// ガチャ終了
	public class Tutorial402Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base skit event as its first constructor argument.
		/// </summary>
		private static int GENERIC_SKIT_ID = 7;
		private TutorialFrameController tutorialFrame;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sceneBitFlag">シーン識別用フラグ</param>
		public Tutorial402Event(int sceneBitFlag) : 
				base(GENERIC_SKIT_ID, sceneBitFlag)
		{
		}

		/// <summary>
		/// Preload実行
		/// </summary>
		/// <returns>イベント</returns>
		public override IEnumerator Preload()
		{
			GameSceneManager.Instance.SetEnableEscapeKey(false);

			this.tutorialFrame = Common.
				UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();

			yield return base.Preload();
		}

		/// <summary>
		/// On finish
		/// </summary>
		protected override void OnFinish()
		{
			// ガチャの間は戻るができない
			CommonFrameController commonFrame = Common.
				UIManager.instance.GetView("commonFrame", null) as CommonFrameController;
			// With no common frame there is no back button, so the tutorial moves on at once.
			if (commonFrame == null) {
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				GameSceneManager.Instance.SetEnableEscapeKey(true);
				this.SetFinish();
				return;
			}

			this.tutorialFrame.ShowGuidButton(commonFrame.header.backButton.gameObject);
			// The cursor is placed at the guide button's own position with no offset.
			this.tutorialFrame.ShowCursor(this.tutorialFrame.guidButton.transform.position, 0.0f);
			this.tutorialFrame.guidButton.onUpAction = () => {
				// Disabled first so a second tap cannot advance progress twice.
				this.tutorialFrame.guidButton.enabled = false;
				// 次へ
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();

				GameSceneManager.Instance.SetEnableEscapeKey(true);

				this.SetFinish();
			};
		}
	}
}
