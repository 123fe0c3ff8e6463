/*
 * Makes the player close the first modalWindowL through the tutorial frame. Execute disables the
 * escape key and starts RunBoostItemDemo. The demo's onFinish callback advances tutorial progress,
 * starts the next tutorial step, finishes the event and re-enables the escape key. If the frame or
 * the window is missing, onFinish runs at once and no guide is shown.
 */
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
	
	public class Tutorial1201Event : UIEvent {

		public Tutorial1201Event(int sceneBitFlag) : base(sceneBitFlag, EventType.Cancellable) {
		}

		public override void Execute() {
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);

			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(RunBoostItemDemo(() => {
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();

				SetFinish();

				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			}));
		}

		// ブーストアイテムの演出( ModalWindowL#1 )
		public IEnumerator RunBoostItemDemo(System.Action onFinish) {
			TutorialFrameController tutorialFrame = UIManager.instance.AddView("tutorialFrame") as TutorialFrameController;
			if (tutorialFrame == null) {
				onFinish();
				yield break;
			}

			ModalWindowLController modalWindowL = (ModalWindowLController)UIManager.instance.GetView("modalWindowL", "1");
			if (modalWindowL == null) {
				onFinish();
				UIManager.instance.RemoveView(tutorialFrame);
				yield break;
			}

			// レイアウト待ち
			yield return null;
			// The close button's position is read only after these waits, so the cursor lines up
			// with the window once it is laid out.
			yield return new WaitForSeconds(0.5f);

			bool finished = false;
			tutorialFrame.GetComponent<UnityEngine.Canvas>().sortingOrder = 9100;
			tutorialFrame.Show();
			tutorialFrame.ShowGuidButton(modalWindowL.headerWidget.close.gameObject);
			tutorialFrame.ShowCursor(tutorialFrame.guidButton.transform.position, 270.0f);
			// finished is set only in the window's close callback, so onFinish waits until the
			// close completes; the frame itself is hidden at once.
			tutorialFrame.guidButton.onUpAction = () => {
				modalWindowL.Close(() => {
					finished = true;
					return;
				});
				tutorialFrame.Hide();
				return;
			};

			while (!finished) {
				yield return null;
			}

			onFinish();
		}
	}
}
