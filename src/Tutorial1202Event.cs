/*
 * Extends TutorialSkitEvent with GENERIC_SKIT_ID over a prepared home screen: a hidden tutorial
 * frame, a transparent home canvas and a deactivated common frame. OnFinish turns the common frame
 * and the home canvas back on and advances tutorial progress. It then refreshes the home button
 * locks, removes any tutorial frame still present, and finishes the event.
 */
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

	public class Tutorial1202Event : TutorialSkitEvent {

		private HomeController homeController;
		private CommonFrameController commonFrame;

		private static int GENERIC_SKIT_ID = 15;

		public Tutorial1202Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag) {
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
			commonFrame.gameObject.SetActive(true);

			Singleton<TutorialManager>.Instance.SetNextProgress();
			Singleton<TutorialManager>.Instance.GoTutorial();

			homeController.canvas.GetComponent<CanvasGroup>().alpha = 1.0f;
			homeController.UpdateButtonLock();

			// Modalででていた演出を消す
			TutorialFrameController tutorialFrame = UIManager.instance.GetView("tutorialFrame") as TutorialFrameController;
			if (tutorialFrame != null) {
				UIManager.instance.RemoveView(tutorialFrame);
			}

			SetFinish();
		}
	}
}
