/*
 * Sets up a one-button alert. Init fills the description and upper-limit texts from two
 * localization keys and assigns onOk to the ok button, replacing any earlier handler.
 */
using System;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSMinorAlertWidget : Jalsato.Service.Common.Widget
	{
		public CommonButtonWidget ok;

		public Jalsato.Service.Common.UIImage footerLine;

		public Jalsato.Service.Common.UIImage frame;

		public Jalsato.Service.Common.UIText upperLimit;

		public Jalsato.Service.Common.UIText upperLimitLabel;

		public Jalsato.Service.Common.UIText description;

		public void OnEntryAnimation()
		{
			// Plays the "ShowStart" state on the Animator attached to this GameObject.
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(System.Action onOk)
		{
			this.description.text = Jalsato.Service.Noraneco.Master.MasterText.Localize("gem_purchase_description_0009");
			this.upperLimit.text = Jalsato.Service.Noraneco.Master.MasterText.Localize("gem_purchase_description_0010");
			this.ok.button.onUpAction = onOk;
		}
	}
}
