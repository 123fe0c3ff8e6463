/*
 * Fills the support modal. It shows the user id and app version text and wires four buttons: a
 * cache clear that asks for confirmation and then restarts, data inheriting through the caller's
 * callback, an inquiry through UIUtility, and the FAQ page opened in a large web-view modal.
 */
using Jalsato.Service.Noraneco.GameData;
using System;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSSupportWidget : Jalsato.Service.Common.Widget
	{
		public Jalsato.Service.Common.UIText copyright;

		public Jalsato.Service.Common.UIText userId;

		public Jalsato.Service.Common.UIText version;

		public UnityEngine.RectTransform infomation;

		public Jalsato.Service.Common.UIImage footerLine;

		public CommonButtonWidget cacheDelete;

		public CommonButtonWidget faq;

		public CommonButtonWidget inquiry;

		public CommonButtonWidget dataInheriting;

		public void OnEntryAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(System.Action onInheriting)
		{
			// The id is read from NoranecoMain each time Init runs.
			this.userId.text = string.Format("ID:{0}", NoranecoMain.Instance.UserId);
			this.version.text = string.Format("Ver.{0}", "1.0.27354");
			this.cacheDelete.button.onUpAction = delegate
			{
				// The popup receives a callback that calls Restart(true) and a second, empty
				// callback.
				Popup.ShowMessage(string.Empty, Jalsato.Service.Noraneco.Master.MasterText.Localize("clear_cache_and_restart"), delegate
				{
					NoranecoMain.Instance.Restart(true);
				}, delegate
				{
				}, Popup.PopupButtonType.None, Popup.PopupButtonType.None);
			};
			// The caller's callback is assigned directly, replacing any earlier handler.
			this.dataInheriting.button.onUpAction = onInheriting;
			this.inquiry.button.onUpAction = delegate
			{
				UIUtility.OpenInquiry(null);
			};
			this.faq.button.onUpAction = delegate
			{
				// The web view opens only when the address constant starts with an http or https
				// scheme; otherwise the button does nothing.
				if ("http://faq.support.example/help".StartsWith("https://") || "http://faq.support.example/help".StartsWith("http://"))
				{
					ModalWindowLController modalWindowLController = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", "webview");
					modalWindowLController.SetWebViewMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_qa"), "http://faq.support.example/help", null);
				}
			};
		}
	}
}
