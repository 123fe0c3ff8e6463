/*
 * Extends TutorialSkitEvent with GENERIC_SKIT_ID, keeping a tutorial frame shown above other UI
 * from Preload onward. OnFinish removes the frame, advances tutorial progress, starts the next
 * tutorial step and finishes the event.
 */
using CommonButtonType = Jalsato.Service.Noraneco.CommonButtonWidget.CommonButtonType;
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

	/// <summary>
	/// キャラ強化演出の後のスキットを表示します。
	/// </summary>
	public class Tutorial1102Event : TutorialSkitEvent {

		private static int GENERIC_SKIT_ID = 13;
		private TutorialFrameController tutorialFrame;

		public Tutorial1102Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag) {
		}

		public override IEnumerator Preload() {
			tutorialFrame = UIManager.instance.AddView("tutorialFrame") as TutorialFrameController;

			// PopupUI の最上段の子供のUIよりそれっぽい最大値を設定
			tutorialFrame.GetComponent<UnityEngine.Canvas>().sortingOrder = 9100;

			tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();
			yield return base.Preload();
		}

		protected override void OnFinish() {
			// This uses the frame field set in Preload, so Preload must have run first.
			UIManager.instance.RemoveView(tutorialFrame);
			Singleton<TutorialManager>.Instance.SetNextProgress();
			Singleton<TutorialManager>.Instance.GoTutorial();
			SetFinish();
		}
	}
}
