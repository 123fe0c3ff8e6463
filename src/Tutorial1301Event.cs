/*
 * Shows a small modal with only an OK button, announcing the equipment change tutorial. OK and
 * close both finish the event, advance tutorial progress and start the next tutorial step.
 */
using CommonButtonType = Jalsato.Service.Noraneco.CommonButtonWidget.CommonButtonType;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {
	public class Tutorial1301Event : UIEvent {

		private TutorialFrameController tutorialFrame;

		public Tutorial1301Event(int sceneBitFlag) : base(sceneBitFlag, EventType.Cancellable) {
		}

		public override void Execute() {
			ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			// With the header close button hidden, OK is the only visible way out.
			modalWindow.headerWidget.close.gameObject.SetActive(false);

			modalWindow.SetMessageOKMode(string.Empty, MasterText.Localize("modal_desc_equipment_change_tutorial_start"), MasterText.Localize("button_label_0001"), CommonButtonType.Normal, () => {
				SetFinish();
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				return;
			}, () => {
				SetFinish();
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				return;
			});
		}
	}
}
