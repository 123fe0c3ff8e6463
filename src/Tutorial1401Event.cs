/*
 * Extends TutorialSkitEvent with GENERIC_SKIT_ID. Preload shows a tutorial frame above other UI
 * and makes the common frame's header menu button non-interactive. OnFinish removes the frame,
 * advances tutorial progress, starts the next tutorial step and finishes the event.
 */
using CommonButtonType = Jalsato.Service.Noraneco.CommonButtonWidget.CommonButtonType;
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {

	public class Tutorial1401Event : TutorialSkitEvent {

		private static int GENERIC_SKIT_ID = 16;
		private TutorialFrameController tutorialFrame;

		public Tutorial1401Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag) {
		}

		public override IEnumerator Preload() {
			tutorialFrame = UIManager.instance.AddView("tutorialFrame") as TutorialFrameController;

			// PopupUI の最上段の子供のUIよりそれっぽい最大値を設定
			tutorialFrame.GetComponent<UnityEngine.Canvas>().sortingOrder = 9100;

			tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();

			// 装備するキャラ選択のここで戻るを無効にしたい
			CommonFrameController commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			if (commonFrame != null) {
				commonFrame.header.openMenu.interactable = false;
			}
			yield return base.Preload();
		}

		protected override void OnFinish() {
			// Only the frame is removed here; the header menu button is left as Preload set it.
			UIManager.instance.RemoveView(tutorialFrame);
			Singleton<TutorialManager>.Instance.SetNextProgress();
			Singleton<TutorialManager>.Instance.GoTutorial();

			SetFinish();
		}
	}
}
