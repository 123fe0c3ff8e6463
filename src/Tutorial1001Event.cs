/*
 * Shows a small modal with only an OK button, announcing the character upgrade tutorial, under an
 * event mask placed in Preload. The OK and close callbacks both remove the mask, finish the event,
 * advance tutorial progress and start the next tutorial step.
 */
using CommonButtonType = Jalsato.Service.Noraneco.CommonButtonWidget.CommonButtonType;
using System.Collections;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {

	/// <summary>
	/// キャラ強化チュートリアル開始の案内を表示するイベントです。
	/// </summary>
	public class Tutorial1001Event : UIEvent {
		
		private EventMaskController eventMask;

		public Tutorial1001Event(int sceneBitFlag) : base(sceneBitFlag, EventType.Cancellable) {
		}

		public override IEnumerator Preload() {
			// The mask is added in Preload, which runs before Execute, so it is already in place
			// when the modal appears.
			eventMask = (EventMaskController)UIManager.instance.AddView("eventMask", "ev1001");

			// PopupUI の最上段の子供のUIよりそれっぽい最大値を設定
			eventMask.GetComponent<UnityEngine.Canvas>().sortingOrder = 9009;

			eventMask.gameObject.SetActive(true);
			return base.Preload();
		}

		public override void Execute() {
			ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			// Hiding the header close button leaves OK as the only visible way to dismiss the
			// modal.
			modalWindow.headerWidget.close.gameObject.SetActive(false);

			modalWindow.SetMessageOKMode(string.Empty, MasterText.Localize("modal_desc_load_upgrade_tutorial_start"), MasterText.Localize("button_label_0001"), CommonButtonType.Normal, () => {
				UIManager.instance.RemoveView(eventMask);
				SetFinish();
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				return;
			}, () => {
				UIManager.instance.RemoveView(eventMask);
				SetFinish();
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				return;
			});
			return;
		}

	}
}
