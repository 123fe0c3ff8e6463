/*
 * Two-button alert. Init sets the description from a localization key and assigns onOk and onNo to
 * the ok and cancel buttons, replacing earlier handlers. The option text is not set here.
 */
using System;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSUpperLimitAlertAdultWidget : Jalsato.Service.Common.Widget
	{
		public CommonButtonWidget ok;

		public CommonButtonWidget cancel;

		public Jalsato.Service.Common.UIImage footerLine;

		public Jalsato.Service.Common.UIText option;

		public Jalsato.Service.Common.UIText description;

		public void OnEntryAnimation()
		{
			// Plays "ShowStart" on the Animator attached to this GameObject.
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(System.Action onOk, System.Action onNo)
		{
			this.description.text = Jalsato.Service.Noraneco.Master.MasterText.Localize("gem_purchase_description_0008");
			this.ok.button.onUpAction = onOk;
			this.cancel.button.onUpAction = onNo;
		}
	}
}
