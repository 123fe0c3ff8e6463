/*
 * Edits the player's profile comment. Init loads the current text, limits input to 30 characters,
 * removes newlines while typing and routes the ok button to Decide. Decide starts a coroutine with
 * a communication indicator: first the moderation service checks the trimmed text, and only if
 * that passes is the comment saved on the player. On success, done becomes true and onClose runs.
 * On either failure, a warning modal is shown and this window stays as it is.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSPlayerCommentInputWidget : Jalsato.Service.Common.Widget
	{
		public CommonButtonWidget ok;

		public Jalsato.Service.Common.UIImage footerLine;

		public Jalsato.Service.Common.UIImage playerCommentFrame;

		public Jalsato.Service.Common.UIText playerCommentValue;

		public Jalsato.Service.Common.UIText description2;

		public Jalsato.Service.Common.UIText description1;

		public InputField inputField;

		public CommonButtonWidget clearComment;

		public CommonButtonWidget decide;

		private System.Action onClose;

		/// <summary>
		/// Set to true only after both moderation and saving succeed. Init here does not reset it,
		/// so once true it stays true for this instance.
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

		public void Init(string comment, System.Action onClose)
		{
			this.onClose = onClose;
			this.ok.button.onUpAction = new System.Action(this.Decide);
			this.inputField.text = comment;
			this.inputField.characterLimit = 30;
			// Only the exact Environment.NewLine sequence is removed, and the result is written
			// back to the field.
			this.inputField.onValueChanged.AddListener(delegate(string text)
			{
				this.inputField.text = text.Replace(System.Environment.NewLine, string.Empty);
			});
		}

		private void Decide()
		{
			// Trim strips leading and trailing whitespace. No emptiness check is made here, so an
			// empty comment still goes through moderation and the save.
			string comment = this.inputField.text.Trim();
			base.StartCoroutine(this.DecidePlayerComment(comment));
		}

		private IEnumerator DecidePlayerComment(string comment)
		{
			// isFinish and errorCode are captured by the callbacks. isFinish is reset before each
			// asynchronous step, and each wait loop yields one frame at a time until the callback
			// sets it.
			bool isFinish = false;
			Jalsato.Service.Noraneco.GameData.ErrorCode errorCode = Jalsato.Service.Noraneco.GameData.ErrorCode.Ok;
			string errorStr = string.Empty;
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			isFinish = false;
			Moderation.Instance.ValidateWord(comment, delegate(bool success, string error)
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
			// A moderation rejection stops the indicator and shows the service's own error text,
			// and the save is never attempted.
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
			GameDataManager.Instance.player.SetComment(comment, delegate(bool success)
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
			// The indicator is stopped once the save has completed, whatever its outcome.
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
				// A failed save shows a generic localized message and leaves done unchanged.
				this.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_system_error"), Jalsato.Service.Noraneco.Master.MasterText.Localize("profile_comment_desc_0001"), null);
			}
			yield break;
		}

		private void Clear()
		{
			this.inputField.text = string.Empty;
		}

		/// <summary>
		/// Opens a warning modal through UIManager with one localized button.
		/// </summary>
		private void ShowMessage(string title, string desc, System.Action action)
		{
			ModalWindowSController modalWindowSController = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", "warning");
			modalWindowSController.SetMessageOKMode(title, desc, Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
		}
	}
}
