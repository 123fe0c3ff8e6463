/*
 * Modal popup with OK and cancel buttons, plus generic and debug buttons that Awake hides. Start
 * adds the modal background, applies the stored option again, and pushes OnCancel as the
 * back-button callback. It also saves the forced escape-key state and then forces that key on.
 * Each closing path calls RestoreBackAction first, then raises its event, then removes the view.
 * Customize replaces the OK and cancel handlers. A null argument routes that button to OnUpAction,
 * which dispatches on the name of the selected GameObject.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class PopupController : NoranecoViewController {

		/// <summary>
		/// Values combine bitwise, so further options would need distinct bits.
		/// </summary>
		[Flags]
		public enum Option
		{
			DisableCancelButton  = 1 << 0,
		}

		public event Action onOk;
		public event Action onCancel;
		public event Action onGeneric;
		public event Action onDebug;

		private Option option;
		private bool useCustomAction  = false;
		private bool pushBackAction   = false;
		private bool escapeKeyState   = false;

		public PopupWidget popupWidget;
		public UIText title;

		#region Method

		protected override void Awake()
		{

			base.Awake();

			this.GetComponent<Canvas>().sortingOrder = 21001;

			popupWidget.genericButton.gameObject.SetActive(false);
			popupWidget.debugButton  .gameObject.SetActive(false);
		}
		
		public void Start(){
			AddModalBackground ();

			SetOption(option);

			UIUtility.PushBackButtonCallback(OnCancel);

			// The previous state is saved so that closing the popup can put it back.
			escapeKeyState = GameSceneManager.Instance.IsEscapeKeyEnabledForce();

			GameSceneManager.Instance.SetEnableEscapeKeyForce(true);
			pushBackAction = true;
		}

		public void Customize(System.Action ok, System.Action no)
		{
			useCustomAction = true;
			popupWidget.okButton.button.onUpAction     = ok != null ? ok : OnUpAction;
			popupWidget.cancelButton.button.onUpAction = no != null ? no : OnUpAction;
		}

		public void OnOk()
		{
			RestoreBackAction();
			if (onOk != null) onOk();
			UIManager.instance.RemoveView(this);
		}

		public void OnCancel()
		{
			RestoreBackAction();
			if (onCancel != null) onCancel();
			UIManager.instance.RemoveView(this);
		}

		/// <summary>
		/// Only the first close pops the back-button callback and restores the escape key,
		/// whichever button closes the popup.
		/// </summary>
		private void RestoreBackAction()
		{
			if(pushBackAction) {
				UIUtility.PopBackButtonCallback();
				pushBackAction = false;
				GameSceneManager.Instance.SetEnableEscapeKeyForce(this.escapeKeyState);
			}
		}

		public void OnGeneric()
		{
			RestoreBackAction();
			if (onGeneric != null) onGeneric();
			UIManager.instance.RemoveView(this);
		}

		public void OnDebug()
		{
			RestoreBackAction();
			if (onDebug != null) onDebug();
			UIManager.instance.RemoveView(this);
		}

		private void OnUpAction()
		{
			string eventName = GetCurrentEventName();
			
			// These strings must match the names of the button GameObjects.
			if (eventName == "popup_ok")
			{
				RestoreBackAction();
				if (onOk != null) onOk();
				UIManager.instance.RemoveView(this);
			}
			else if (eventName == "popup_cancel")
			{
				RestoreBackAction();
				if (onCancel != null) onCancel();
				UIManager.instance.RemoveView(this);
			}
			else if (eventName == "popup_generic")
			{
				RestoreBackAction();
				if (onGeneric != null) onGeneric();
				UIManager.instance.RemoveView(this);
			}
			else if (eventName == "popup_debug")
			{
				// The debug branch only raises onDebug. The popup stays open and the back-button
				// callback stays pushed.
				if (onDebug != null) onDebug();
			}
		}

		/// <summary>
		/// テキストに値を詰める
		/// </summary>
		public string message {
			get {
				return popupWidget.popup_text.text;
			}
			set {

				// The setter silently does nothing when the widget or its text is missing.
				if (popupWidget != null && popupWidget.popup_text != null)
				{
					popupWidget.popup_text.text = value;
				}
			}
		}

		public void SetOption(Option option)
		{
			// Stored so that Start can apply it again when SetOption was called before Start.
			this.option = option;

			// For example, DisableCancelButton (1) gives 1 & 1 == 1, so the cancel button is
			// hidden; an option of 0 leaves it shown.
			var flag = (this.option & Option.DisableCancelButton) == Option.DisableCancelButton;

			popupWidget.cancelButton.gameObject.SetActive(!flag);
		}

		#endregion
	}
}
