/*
 * Shows a provider message in the large modal in warning mode. Close finishes the event, then runs
 * onClose. The inquiry choice closes the modal and opens the inquiry screen, passing OpenWarning
 * so the warning opens again afterwards.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class WarningEvent : UIEvent
	{
		System.Action onClose;
		Player.ProviderMessage provideMessage;
		ModalWindowLController modalWindowL = null;

		public WarningEvent(int sceneBitFlag, Player.ProviderMessage provideMessage, System.Action onClose = null) : base(sceneBitFlag, EventType.Cancellable)
		{
			this.onClose = onClose;
			this.provideMessage = provideMessage;
		}

		public override void Execute()
		{
			OpenWarning();
		}

		public void OpenWarning()
		{
			modalWindowL = (ModalWindowLController)UIManager.instance.AddView(ModalWindowLVC.CLASS_NAME);
			modalWindowL.SetWarningMode(provideMessage, Close, OpenInquiry);
		}

		private void Close()
		{
			// SetFinish runs before onClose, so the manager can move to the next event first.
			SetFinish();
			if (onClose != null)
				onClose();
		}

		private void OpenInquiry()
		{
			modalWindowL.Close(()=>
			{
				UIUtility.OpenInquiry(OpenWarning);
			});
		}
	}
}
