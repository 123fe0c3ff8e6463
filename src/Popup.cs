/*
 * Builds popups on a view added through UIManager, with overloads for one, two or three buttons.
 * Each overload creates a PopupController and sets the message and callbacks. It may also label
 * the buttons and color them by PopupButtonType, and it sets the title last. The overloads differ
 * in how the buttons are wired: most route presses through the popup's OnOk, OnCancel and
 * OnGeneric handlers. The single-button form without a label instead attaches its callback to the
 * button itself.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public static class Popup
    {
        public enum PopupButtonType
        {
            None,
            Minor,
            Major,
            Critical
        }

        /// <summary>
        /// Fixed RGB colors for the Minor, Major and Critical button types. None has no color and
        /// leaves the button background as it is.
        /// </summary>
        private static Color majorButtonColor = new Color(1f, 0.95686275f, 0.6f);
        private static Color minorButtonColor = new Color(0.5647059f, 0.6666667f, 0.67058825f);
        private static Color ciriticalButtonColor = new Color(1f, 0.28235295f, 0.28235295f);

        private static void ColorizeButton(UIImage buttonBackground, PopupButtonType buttonType)
        {
            switch (buttonType)
            {
                case PopupButtonType.Minor:
                    buttonBackground.color = minorButtonColor;
                    break;
                case PopupButtonType.Major:
                    buttonBackground.color = majorButtonColor;
                    break;
                case PopupButtonType.Critical:
                    buttonBackground.color = ciriticalButtonColor;
                    break;
            }
        }

        private static PopupController CreatePopup()
        {
            // The cast uses as, so a view that is not a PopupController gives null and the next
            // line throws.
            var popup = UIManager.instance.AddView ("popup", null) as PopupController;
			popup.externalManageFlag = true;

			return popup;
        }

        public static void ShowMessage(string title, string message, System.Action onOk, Popup.PopupButtonType okButtonType = PopupButtonType.None)
        {
            var popup = CreatePopup();
            // The single-button forms disable the cancel button; the two- and three-button forms
            // leave it enabled.
            popup.SetOption(PopupController.Option.DisableCancelButton);
            popup.message = message;
            // Here onOk is added straight to the button's onUpAction with +=, which keeps any
            // handler already there, rather than being registered on popup.onOk. The button keeps
            // its existing label.
            popup.popupWidget.okButton.button.onUpAction += onOk;
            // 0 is PopupButtonType.None, the first enum member, so this is the same check the
            // other overloads write out by name.
            if (okButtonType != 0)
            {
                ColorizeButton(popup.popupWidget.okButton.buttonBackground, okButtonType);
            }

			SetTitle (popup, title);
        }

        public static void ShowMessage(string title, string message, string okLabel, System.Action onOk, Popup.PopupButtonType okButtonType = PopupButtonType.None)
        {
            var popup = CreatePopup();
            popup.SetOption(PopupController.Option.DisableCancelButton);
            popup.message = message;
            popup.onOk += onOk;
            // Assigning with = replaces any handler already on the button, so a press goes only to
            // popup.OnOk, and onOk is registered on the popup rather than on the button.
            // ErrorPopup uses this overload for its one-button entries.
            popup.popupWidget.okButton.button.onUpAction = popup.OnOk;
            popup.popupWidget.okButton.buttonLabel.text = okLabel;
            if (okButtonType != 0)
            {
                ColorizeButton(popup.popupWidget.okButton.buttonBackground, okButtonType);
            }

			SetTitle (popup, title);
        }

        public static void ShowMessage(string title, string message, System.Action onOk, System.Action onCancel, Popup.PopupButtonType okButtonType = PopupButtonType.None, Popup.PopupButtonType cancelButtonType = PopupButtonType.None)
        {
            // A two-button form that keeps the buttons' existing labels. EscapeKeyHandler uses it
            // for the quit confirmation.
            var popup = CreatePopup();
            popup.message = message;
            popup.onOk += onOk;
            popup.onCancel += onCancel;
            popup.popupWidget.okButton.button.onUpAction = popup.OnOk;
            popup.popupWidget.cancelButton.button.onUpAction = popup.OnCancel;
            if (okButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.okButton.buttonBackground, okButtonType);
            }
            if (cancelButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.cancelButton.buttonBackground, cancelButtonType);
            }

			SetTitle (popup, title);
        }

        public static void ShowMessage(string title, string message, string okLabel, string cancelLabel, System.Action onOk, System.Action onCancel, Popup.PopupButtonType okButtonType = PopupButtonType.None, Popup.PopupButtonType cancelButtonType = PopupButtonType.None)
        {
            var popup = CreatePopup();
			popup.externalManageFlag = true;

            popup.message = message;
            popup.onOk += onOk;
            popup.onCancel += onCancel;
            popup.popupWidget.okButton.button.onUpAction = popup.OnOk;
            popup.popupWidget.cancelButton.button.onUpAction = popup.OnCancel;
            // ErrorPopup uses this overload for its two-button entries and wires each button to
            // DoAction.
            popup.popupWidget.okButton.buttonLabel.text = okLabel;
            popup.popupWidget.cancelButton.buttonLabel.text = cancelLabel;
            if (okButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.okButton.buttonBackground, okButtonType);
            }
            if (cancelButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.cancelButton.buttonBackground, cancelButtonType);
            }

			SetTitle (popup, title);
        }

        public static void ShowMessage(string title, string message, string genericButtonLabel, System.Action onOk, System.Action onCancel, System.Action onGeneric, Popup.PopupButtonType okButtonType = PopupButtonType.None, Popup.PopupButtonType cancelButtonType = PopupButtonType.None, Popup.PopupButtonType genericButtonType = PopupButtonType.None)
        {
            var popup = CreatePopup();
            popup.message = message;
            popup.onOk += onOk;
            popup.onCancel += onCancel;
            popup.onGeneric += onGeneric;
            popup.popupWidget.okButton.button.onUpAction = popup.OnOk;
            popup.popupWidget.cancelButton.button.onUpAction = popup.OnCancel;
            popup.popupWidget.genericButton.button.onUpAction = popup.OnGeneric;
            // Only the three-button forms activate the generic button; the others leave its active
            // state unchanged.
            popup.popupWidget.genericButton.gameObject.SetActive(true);
            popup.popupWidget.genericButton.buttonLabel.text = genericButtonLabel;
            if (okButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.okButton.buttonBackground, okButtonType);
            }
            if (cancelButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.cancelButton.buttonBackground, cancelButtonType);
            }
            if (genericButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.genericButton.buttonBackground, genericButtonType);
            }

			SetTitle (popup, title);
        }

        /// <summary>
        /// Like the form above, but it also labels the OK and cancel buttons.
        /// </summary>
        public static void ShowMessage(string title, string message, string okLabel, string cancelLabel, string genericButtonLabel, System.Action onOk, System.Action onCancel, System.Action onGeneric, Popup.PopupButtonType okButtonType = PopupButtonType.None, Popup.PopupButtonType cancelButtonType = PopupButtonType.None, Popup.PopupButtonType genericButtonType = PopupButtonType.None)
        {
            var popup = CreatePopup();
            popup.message = message;
            popup.onOk += onOk;
            popup.popupWidget.okButton.buttonLabel.text = okLabel;
            popup.onCancel += onCancel;
            popup.popupWidget.cancelButton.buttonLabel.text = cancelLabel;
            popup.onGeneric += onGeneric;
            popup.popupWidget.okButton.button.onUpAction = popup.OnOk;
            popup.popupWidget.cancelButton.button.onUpAction = popup.OnCancel;
            popup.popupWidget.genericButton.button.onUpAction = popup.OnGeneric;
            popup.popupWidget.genericButton.gameObject.SetActive(true);
            popup.popupWidget.genericButton.buttonLabel.text = genericButtonLabel;
            if (okButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.okButton.buttonBackground, okButtonType);
            }
            if (cancelButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.cancelButton.buttonBackground, cancelButtonType);
            }
            if (genericButtonType != PopupButtonType.None)
            {
                ColorizeButton(popup.popupWidget.genericButton.buttonBackground, genericButtonType);
            }

			SetTitle (popup, title);
        }

		// タイトル指定
		static private void SetTitle(PopupController popup, string title)
		{
			// A null title and an empty title both give empty title text.
			if (string.IsNullOrEmpty (title)) {
				popup.title.text = string.Empty;
			} else {
				popup.title.text = title;
			}
		}
    }
}
