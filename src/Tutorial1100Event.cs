/*
 * Guides the player through two taps on the home screen. The first is the footer openDeck button.
 * The second is the goCharaUpgrade button, shown only after the deck submenu finishes its show
 * animation. Preload disables the escape key and shows the tutorial frame above other UI, and each
 * guide button's onUpAction sets up the next step. The second tap advances tutorial progress,
 * starts the next tutorial step, re-enables the escape key and finishes the event. If the home
 * view cannot be added, Execute does the same things at once.
 */
using CommonButtonType = Jalsato.Service.Noraneco.CommonButtonWidget.CommonButtonType;
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

	public class Tutorial1100Event : UIEvent {
		
		private TutorialFrameController tutorialFrame;

		public Tutorial1100Event(int sceneBitFlag) : base(sceneBitFlag, EventType.Cancellable) {
		}

		public override IEnumerator Preload() {
			// 操作不能にすることで戻るやメニュー閉じる等なんのケースもハンドリングしなくて済む
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);

			tutorialFrame = UIManager.instance.AddView("tutorialFrame") as TutorialFrameController;

			// PopupUI の最上段の子供のUIよりそれっぽい最大値を設定
			tutorialFrame.GetComponent<UnityEngine.Canvas>().sortingOrder = 9100;

			tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();
			yield return base.Preload();
		}

		public override void Execute() {
			HomeController homeController = UIManager.instance.AddView("home") as HomeController;
			// If the home view cannot be added, the guide is skipped and progress advances anyway.
			// The escape key is re-enabled and SetFinish is called on this path too.
			if (homeController == null) {
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				SetFinish();
				return;
			}
			tutorialFrame.ShowGuidButton(homeController.footer.openDeck.gameObject);
			Vector3 targetPosition = homeController.footer.openDeck.transform.position;
			// The cursor target is raised 20 units in y above the button: a button at y 100 gets
			// the cursor at y 120.
			targetPosition.y += 20.0f;
			tutorialFrame.ShowCursor(targetPosition, 90.0f);
			tutorialFrame.guidButton.onUpAction = () => {
				homeController.subMenuDeck.OnShowAnimation(() => {
					// While the new character-upgrade tip is still due, its advanced-tutorial
					// progress is recorded here, and the home button locks are refreshed to match.
					if (Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_CHARA_UPGRADE_NEW) == true) {
						// tips出力後に通る（出力前に進めるとデバッグメニューから呼ばれた時、再度出力されてしまう）
						Singleton<TutorialManager>.Instance.DoProgressAdvancedTutorial(TutorialManager.TIPS_ID_CHARA_UPGRADE_NEW);
						homeController.UpdateButtonLock();
					}
					tutorialFrame.toNextWidget.Cancel();
					tutorialFrame.ShowGuidButton(homeController.subMenuDeck.goCharaUpgrade.gameObject);
					// targetPosition is captured from Execute and reassigned here without an
					// offset, so the cursor sits on the goCharaUpgrade button itself.
					targetPosition = homeController.subMenuDeck.goCharaUpgrade.transform.position;
					tutorialFrame.ShowCursor(targetPosition, 90.0f);
					tutorialFrame.guidButton.onUpAction = () => {
						// Disabled first so a second tap cannot advance progress twice.
						tutorialFrame.guidButton.enabled = false;
						Singleton<TutorialManager>.Instance.SetNextProgress();
						Singleton<TutorialManager>.Instance.GoTutorial();
						// ここで設定しないと、キャラアップグレードチュートリアルのいいえから戻るときに演出が走る
						SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
						SetFinish();
						return;
					};
					return;
				});
				return;
			};
		}
	}
}
