/*
 * Shows the agreement view on a modal canvas and remembers which UI event fired last, so a caller
 * can poll for it and consume it once. Start hooks the modal background and every child button,
 * inactive ones included, to that one callback.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 同意のViewをコントロールするクラス
	/// </summary>
	public class AgreementController : NoranecoViewController
	{
		private string eventId;

		private UIModalBG modalBg;

		public AgreementWidget Widget { get; private set; }

		/// <summary>
		/// Returns the stored event name and clears it, so each event is reported only once; null
		/// means nothing new has fired.
		/// </summary>
		public string PopEventId()
		{
			string result = eventId;
			eventId = null;
			return result;
		}

		public void Activate(GameObject panel) 
		{
			// Widget is assigned in Start, so this must not run before Start; a panel that is
			// already open is left as it is.
			if (panel.activeSelf)
			{
				return;
			}

			Widget.topGroup.SetActive (false);

			panel.SetActive (true);
		}

		void Start()
		{
			GetComponent<Canvas> ().sortingOrder = 1300;
			modalBg = AddModalBackground (Jalsato.Service.Common.ViewController.DEFAULT_MODAL_BACKGROUND_COLOR, OnEventCallback);
			modalBg.gameObject.SetActive (true);

			Widget = transform.FindChild ("agreementWidget").GetComponent<AgreementWidget> ();

			foreach (var buttonComp in GetComponentsInChildren<UIButton> (true))
			{
				// アクションを定義
				buttonComp.onUpAction = OnEventCallback;
			}
		}

		private void OnEventCallback()
		{
			eventId = GetCurrentEventName();
		}
	}
}
