/*
 * Edits the player's display name. Init resets done, loads the current name, limits input to 10
 * characters, removes newlines while typing and routes the ok button to Decide. Decide rejects
 * blank input locally. Otherwise a coroutine, running under a communication indicator, first
 * validates the name with the moderation service and then saves it on the player. On success, done
 * becomes true and onClose runs. Any failure shows a warning modal.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSPlayerNameInputWidget : Jalsato.Service.Common.Widget
	{
		public CommonButtonWidget ok;

		public Jalsato.Service.Common.UIImage footerLine;

		public Jalsato.Service.Common.UIImage playerNameFrame;

		public Jalsato.Service.Common.UIText playerNameValue;

		public Jalsato.Service.Common.UIText description2;

		public Jalsato.Service.Common.UIText description1;

		public InputField inputField;

		private System.Action onClose;

		/// <summary>
		/// Reset to false by every Init and set to true only after validation and saving both
		/// succeed.
		/// </summary>
		public bool done
		{
			get;
			private set;
		}

		public void OnEntryAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(string name, System.Action onClose)
		{
			this.done = false;
			this.onClose = onClose;
			this.ok.button.onUpAction = new System.Action(this.Decide);
			this.inputField.text = name;
			// Caps typed input at 10 characters.
			this.inputField.characterLimit = 10;
			this.inputField.onValueChanged.AddListener(delegate(string text)
			{
				// Only the exact Environment.NewLine sequence is removed, and the result is
				// written back to the field.
				this.inputField.text = text.Replace(System.Environment.NewLine, string.Empty);
			});
		}

		private void ShowMessage(string title, string desc, System.Action action)
		{
			ModalWindowSController modalWindowSController = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", "warning");
			// Opens a warning modal through UIManager with one localized button whose callback is
			// an empty delegate.
			modalWindowSController.SetMessageOKMode(title, desc, Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
			{
			}, null, null);
		}

		private void Decide()
		{
			string name = this.inputField.text.Trim();
			// Checked after Trim, so "   " becomes "" and produces the error message without any
			// network call.
			if (UIUtility.IsNullOrWhiteSpace(name))
			{
				this.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_system_error"), Jalsato.Service.Noraneco.Master.MasterText.Localize("profile_name_desc_0002"), null);
				return;
			}
			base.StartCoroutine(this.DecidePlayerName(name));
		}

		private IEnumerator DecidePlayerName(string name)
		{
			// isFinish and errorCode are shared with the callbacks. isFinish is reset before each
			// asynchronous step, and each loop yields one frame at a time until the callback sets
			// it.
			bool isFinish = false;
			Jalsato.Service.Noraneco.GameData.ErrorCode errorCode = Jalsato.Service.Noraneco.GameData.ErrorCode.Ok;
			string errorStr = string.Empty;
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			isFinish = false;
			Moderation.Instance.ValidateWord(name, delegate(bool success, string error)
			{
				if (!success)
				{
					errorCode = Jalsato.Service.Noraneco.GameData.ErrorCode.Unknown;
					errorStr = error;
				}
				isFinish = true;
			});
			while (!isFinish)
			{
				yield return null;
			}
			// A moderation rejection stops the indicator, shows the error text returned by the
			// service, and skips SetName.
			if (errorCode != Jalsato.Service.Noraneco.GameData.ErrorCode.Ok)
			{
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
				isFinish = false;
				this.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_system_error"), errorStr, delegate
				{
					isFinish = true;
				});
				yield break;
			}
			isFinish = false;
			GameDataManager.Instance.player.SetName(name, delegate(bool success)
			{
				if (!success)
				{
					errorCode = Jalsato.Service.Noraneco.GameData.ErrorCode.Unknown;
				}
				isFinish = true;
			});
			while (!isFinish)
			{
				yield return null;
			}
			// The indicator is stopped once SetName has reported back, whatever its outcome.
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			if (errorCode == Jalsato.Service.Noraneco.GameData.ErrorCode.Ok)
			{
				this.done = true;
				if (this.onClose != null)
				{
					this.onClose();
				}
			}
			else
			{
				// A failed save shows a localized message, and done stays false.
				this.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_system_error"), Jalsato.Service.Noraneco.Master.MasterText.Localize("profile_name_desc_0001"), null);
			}
			yield break;
		}

		private void Clear()
		{
			this.inputField.text = string.Empty;
		}
	}
}
