/*
 * Shows the terms-agreement modal: the agree button runs the caller's callback, and the terms and
 * privacy policy buttons each open a large modal in web view mode with a localized title and a
 * fixed address. Init must be called to wire the buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

//****************************************************************
// 規約同意ウィンドウM
//****************************************************************
namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMTermsWidget : Widget
	{
		// inspector variables
		public CommonButtonWidget agree;
		public UIImage footerLine;
		public CommonButtonWidget privacyPolicyOpen;
		public CommonButtonWidget termsOpen;
		public UIText description;
		public UIText note;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}
		
		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(Action onOk)
		{
			// Agreeing is left entirely to the caller's callback; this widget does not close
			// itself.
			this.agree.button.onUpAction = onOk;
			this.termsOpen.button.onUpAction = this.OpenTerms;
			this.privacyPolicyOpen.button.onUpAction = this.OpenPrivacyPolicy;
		}

		private void OpenTerms()
		{
			var modal = (ModalWindowLController)UIManager.instance.AddView("modalWindowL", "webview");
			modal.SetWebViewMode(MasterText.Localize("modal_m_title_terms"), "https://studio.example/terms/fta.html", () => { });
			// The web view modal gets an explicit canvas sorting order; Unity draws higher sorting
			// orders over lower ones in the same layer.
			modal.GetComponent<Canvas>().sortingOrder = 9012;
		}

		private void OpenPrivacyPolicy()
		{
			var modal = (ModalWindowLController)UIManager.instance.AddView("modalWindowL", "webview");
			modal.SetWebViewMode(MasterText.Localize("modal_title_privacy_policy"), "https://studio.example/privacypolicy/fta.html", () => { });
			modal.GetComponent<Canvas>().sortingOrder = 9012;
		}
	}
}
