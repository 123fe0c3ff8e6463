/*
 * Extends TutorialSkitEvent with GENERIC_SKIT_ID over a prepared home screen. Preload adds a
 * hidden tutorial frame, adds the home view with its canvas fully transparent, and deactivates the
 * common frame. OnFinish disables the escape key and runs RunBoostItemDemo. The demo's callback
 * advances tutorial progress, starts the next tutorial step, finishes the event and re-enables the
 * escape key.
 */
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

	public class Tutorial1200Event : TutorialSkitEvent {

		private HomeController homeController;
		private CommonFrameController commonFrame;

		private static int GENERIC_SKIT_ID = 14;

		public Tutorial1200Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag) {
		}

		public override IEnumerator Preload() {

			// ブーストアイテム演出で使う
			TutorialFrameController tutorialFrame = UIManager.instance.AddView("tutorialFrame") as TutorialFrameController;
			tutorialFrame.GetComponent<UnityEngine.Canvas>().sortingOrder = 9100;
			tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Hide();

			homeController = UIManager.instance.AddView("home") as HomeController;
			if (homeController != null) {
				homeController.canvas.GetComponent<CanvasGroup>().alpha = 0.0f;
			}

			commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			if (commonFrame != null) {
				commonFrame.gameObject.SetActive(false);
			}

			yield return base.Preload();
		}

		protected override void OnFinish()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);

			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(RunBoostItemDemo(() => {
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();

				SetFinish();

				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			}));
		}

		public IEnumerator RunBoostItemDemo(System.Action onFinish) {
			// onFinish is called before the first yield, so the whole callback runs inside the
			// StartCoroutine call in OnFinish.
			onFinish();
			yield break;
		}
	}
}
