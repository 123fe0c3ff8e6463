/*
 * Sets up the friend invite screen: it wires the copy and send buttons, fills in the description,
 * and shows how many helper bonuses remain. Both buttons build the same message from a localized
 * template and the player's UserId. Copy puts the message on the clipboard and confirms with a
 * modal. Send opens a share chooser and shows a modal only when sharing does not report Success.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;				// ウィジェットの名前空間

namespace Jalsato.Service.Noraneco {
	//フレンド紹介クラス
	public class UIFriendInviteMenu : Jalsato.Service.Common.Widget {
		public CommonButtonWidget sendButton;
		public CommonButtonWidget copyButton;

		public Jalsato.Service.Common.UIText descriptiion;
		public Jalsato.Service.Common.UIText helperNumValue;

		public void Init(Action onClose) {
			
			gameObject.SetActive( true );
			
			// The handlers are assigned, not added, so calling Init again replaces them instead of
			// stacking them.
			copyButton.button.onUpAction = OnPushCopyUrl;
			sendButton.button.onUpAction = OnPushSendUrl;
			
			descriptiion.text = MasterText.Localize("friend_desc_0056");
			
			// The value 20 is used only when the master parameter is missing.
			int incentiveLimit = MasterParameter.GetValue<int>("battle_helper_hc_bonus_limit", 20);
			int helperNum = FriendManager.Instance.friendFirstHelperRewardNum;
			// Remaining bonuses are clamped at zero. Example: with a limit of 20, helperNum 5
			// shows 15, and helperNum 23 shows 0 instead of -3.
			helperNumValue.text = string.Format(MasterText.Localize("friend_desc_0055"), Mathf.Max(0, incentiveLimit-helperNum));
		}
		
		/// <summary>
		/// CopyBtnが押されたとき
		/// </summary>
		public void OnPushCopyUrl() {
			// The same text that ShareMessageSWorker passes to the share chooser.
			string description = string.Format (MasterText.Localize ("friend_desc_0030"), NoranecoMain.Instance.UserId);
			UniClipboard.SetText (description);
			
			ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
			modal.SetMessageOKMode(
				string.Empty,
				MasterText.Localize("friend_desc_0029"),
				MasterText.Localize("button_label_0001"),
				CommonButtonWidget.CommonButtonType.Normal,
				null
				);
		}

		/// <summary>
		/// SendBtnが押されたとき
		/// </summary>
		public void OnPushSendUrl() {
			// This method adds nothing of its own; it only forwards the button press to
			// ShareMessageSWorker.
			ShareMessageSWorker();
		}
		
		/// <summary>
		/// SWorkerからInvite
		/// </summary>
		private void ShareMessageSWorker() {
			string description = string.Format (MasterText.Localize ("friend_desc_0030"), NoranecoMain.Instance.UserId);

			// Any result other than Success shows the same modal; a successful share shows
			// nothing.
			SWorker.SocialWorker.CreateChooser (description,string.Empty,delegate(SWorker.SocialWorkerResult result) {
				if(result != SWorker.SocialWorkerResult.Success){
					ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);

					string txt = MasterText.Localize("friend_desc_0033");
					modal.SetMessageOKMode(
						string.Empty,
						txt,
						MasterText.Localize("button_label_0001"),
						CommonButtonWidget.CommonButtonType.Normal,
						null
					);
				}
			});
		}
	}
}
