/*
 * Runs the home-screen equipment guide as one coroutine. Preload disables the escape key and shows
 * the tutorial frame, and Execute starts RunEquipmentChangeDemo. The demo's onFinish advances
 * tutorial progress, starts the next tutorial step, finishes the event and re-enables the escape
 * key. The demo waits on a local finished flag twice: first for the openDeck tap, then for the
 * deck submenu's show animation. Only then does it point at goCharaDeck. If the home view cannot
 * be added, onFinish runs at once.
 */
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

	/// <summary>
	/// 装備説明のホーム画面演出です。
	/// 
	/// === 演出フロー ===
	/// 兵装ボタンを促す演出
	///    ⇒ 兵装ボタンをタップ
	///    ⇒ サブメニューが展開
	///    ⇒ 出撃メンバ選択ボタンを促す演出
	/// 出撃メンバ選択ボタンをタップ ==> 演出終了
	/// </summary>
	public class Tutorial1400Event : UIEvent {

		private TutorialFrameController tutorialFrame;
		private HomeController homeController;
		private CommonFrameController commonFrame;

		public Tutorial1400Event(int sceneBitFlag) : base(sceneBitFlag, EventType.Cancellable) {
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
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(RunEquipmentChangeDemo(() => {
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();

				SetFinish();

				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			}));
		}

		// 装備変更の演出(Home)
		public IEnumerator RunEquipmentChangeDemo(System.Action onFinish) {
			HomeController homeController = UIManager.instance.AddView("home") as HomeController;
			if (homeController == null) {
				onFinish();
				yield break;
			}

			bool finished = false;

			// 兵装ボタンタップ
			tutorialFrame.ShowGuidButton(homeController.footer.openDeck.gameObject);
			Vector3 targetPosition = homeController.footer.openDeck.transform.position;
			targetPosition.y += 20.0f;
			tutorialFrame.ShowCursor(targetPosition, 90.0f);
			tutorialFrame.guidButton.onUpAction = () => {
				// フレームだけ消してアニメ進める
				tutorialFrame.Hide();
				finished = true;
				return;
			};

			while (!finished) {
				yield return null;
			}

			// The flag is reset so the same kind of loop can wait for the submenu animation
			// callback.
			finished = false;

			// バトルデッキ→出撃メンバ選択
			homeController.subMenuDeck.OnShowAnimation(() => {
				finished = true;
				return;
			});

			while (!finished) {
				yield return null;
			}
			// tips or tutorialFrameの表示のため、1フレーム遅らせる
			yield return null;
			tutorialFrame.Show();

			// 出撃メンバ選択ボタンタップ
			tutorialFrame.toNextWidget.Cancel();
			tutorialFrame.ShowGuidButton(homeController.subMenuDeck.goCharaDeck.gameObject);
			targetPosition = homeController.subMenuDeck.goCharaDeck.transform.position;
			tutorialFrame.ShowCursor(targetPosition, 90.0f);
			tutorialFrame.guidButton.onUpAction = () => {
				// The last tap plays the temporary background's ShowStart animation and hides the
				// frame. onFinish runs from this callback, after the coroutine itself has already
				// ended.
				SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().animator.Play("ShowStart");
				tutorialFrame.Hide();
				onFinish();
				return;
			};
		}
	}
}
