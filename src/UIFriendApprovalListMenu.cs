/*
 * Shows the pending friend requests that this player can approve or reject. Init blocks input and
 * hides the menu, then asks FriendManager for the approval list; when the request returns, Open
 * lifts the block, shows the menu and builds the rows. Each row carries the confirm handlers for
 * approve and reject, and each handler opens a yes/no modal. On yes the request goes to
 * FriendManager, and the completion callback rebuilds the list on success and shows a result modal
 * chosen by error code. targetFriend links each confirm step to its completion callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {
	public class UIFriendApprovalListMenu : Jalsato.Service.Common.Widget {
		public RectTransform listItem;//list生成テンプレートGameObjectを格納
		public RectTransform container;//container生成したGameObjectの親
		public Jalsato.Service.Common.UIText	approvalNumValue; //承認リスト数
		public UIFriendPendingList friendPendingList; // 一覧リスト
		public UIFriendPendingListNode friendPendingListNode; // 一覧リスト
		
		/// <summary>
		/// Icon-tap callback supplied by the caller; it is copied unchanged into every row's data,
		/// so the caller decides what tapping a character icon does.
		/// </summary>
		private Action<GameData.Friend, GameData.FriendStatus> onIconPush;
		
		//承認対象フレンド
		private GameData.Friend targetFriend;
		
		public void Init(Action<GameData.Friend, GameData.FriendStatus> onIconPush ) {

			this.onIconPush = onIconPush;
			// 更新必要なので操作不能に
			GameSceneManager.Instance.PlayUnderCommunication(true);
			
			// 非表示に
			gameObject.SetActive(false);
			// The template row is hidden here; it must not appear as a visible row of its own.
			listItem.gameObject.SetActive(false);
			
			// The list passed to this callback is not used; BuildFriendList reads FriendManager's
			// copy through GetApprovalList after Open runs.
			FriendManager.Instance.RequestGetApprovalList(delegate(List<GameData.Friend> list) {
				Open();
			});
			
		}
		public void Open() {
			
			// Ends the input block that Init started with PlayUnderCommunication(true), so Open
			// has to run after the request completes.
			GameSceneManager.Instance.StopUnderCommunication();
			
			gameObject.SetActive(true);
			BuildFriendList();
		}
		//リストのビルド
		private void BuildFriendList() {
			
			GameSceneManager.Instance.StopUnderCommunication();
		
			// The rows and the counter both come from this one list, so they stay consistent with
			// each other.
			List<GameData.Friend> approvalList = FriendManager.Instance.GetApprovalList();						
			int approvalNum = approvalList.Count;
			
			// Example: 3 pending requests and a maximum of 20 give "3/20".
			approvalNumValue.text = string.Format ("{0}/{1}", approvalNum, FriendManager.Instance.GetFriendApproveCountMax());
			UpdateList(approvalList);
		}
		// 承認ボタン押下.
		private void ConfirmApprovalFriend(GameData.Friend friend) {
			// The completion callback only receives an error code, so it reads the friend's name
			// for its message from this field.
			targetFriend = friend;
			
			ModalWindowSController modalWindow = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
			modalWindow.SetMessageYesNoMode( 
				MasterText.Localize("friend_desc_0005"),
				string.Format(MasterText.Localize("friend_desc_0020"), friend.name),
				string.Empty, 
				delegate() {
					// The request is sent only from the yes button; the no delegate is empty, so
					// cancelling changes nothing.
					FriendManager.Instance.RequestApprovalFriend(friend, OnFinishApprovalFriend);
				},
				delegate() {								
				}
			);
		}
		// フレンド承認完了コールバック.
		private void OnFinishApprovalFriend(GameData.ErrorCode errorCode) {
			
			// On success the list is rebuilt before the modal opens and the home menu badge is
			// updated; no failure branch rebuilds the list or touches the badge.
			if (errorCode == GameData.ErrorCode.Ok) {
				// 成功
				BuildFriendList();
				UIUtility.UpdateBadgeHomeMenu(1);
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0046"),
					string.Format (MasterText.Localize("friend_desc_0017"), targetFriend.name),
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			} else if (errorCode == GameData.ErrorCode.FriendIsFull) {
				// 自分のフレンドがフルなので承認できない
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				// Our own friend list is full. Every failure branch reuses the title key
				// friend_desc_0047 and changes only the body text.
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0047"),
					string.Format (MasterText.Localize("friend_desc_0043"), targetFriend.name),
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			} else if (errorCode == GameData.ErrorCode.TargetFriendIsFull) {
				// 承認される対象のフレンドがフルなので承認できない
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				// The body is formatted with targetFriend's name, as in the success and
				// FriendIsFull branches.
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0047"),
					string.Format (MasterText.Localize("friend_desc_0044"), targetFriend.name),
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			} else if (errorCode == GameData.ErrorCode.FriendDuplicated) {
				// FriendDuplicated gets its own body key, which is also formatted with the
				// friend's name.
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0047"),
					string.Format (MasterText.Localize("friend_desc_0022"), targetFriend.name),
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			} else if (errorCode == GameData.ErrorCode.NotFound) {
				// 処理に失敗しました。
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				// With no arguments, string.Format returns the localized text unchanged, provided
				// the text contains no placeholder.
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0047"),		// システムエラー
					string.Format (MasterText.Localize("friend_desc_0048")),	// 対象IDリストには既にない
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			} else {
				// 処理に失敗しました。
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				// Any error code not matched above, including codes added later, ends up here.
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0047"),		// システムエラー
					string.Format (MasterText.Localize("friend_desc_0045")),	// お問い合わせください
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			}
		}
		// 拒否ボタン押下.
		private void ConfirmRejectApprovalFriend(GameData.Friend friend) {
			// This is the same field the approval flow writes; OnFinishRejectApprovalFriend reads
			// it for the name.
			targetFriend = friend;
			
			ModalWindowSController modalWindow = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
			modalWindow.SetMessageYesNoMode( 
				MasterText.Localize("friend_desc_0006"),
				string.Format(MasterText.Localize("friend_desc_0018"), friend.name),
				string.Empty, 
				delegate() {
					// As with approval, only the yes button sends the request.
					FriendManager.Instance.RequestRejectApprovalFriend(friend, OnFinishRejectApprovalFriend);
				},
				delegate() {								
				}
			);
		}
		// フレンド拒否完了コールバック.
		private void OnFinishRejectApprovalFriend(GameData.ErrorCode errorCode) {
			// Only two outcomes exist here. Ok rebuilds the list and updates the badge, and every
			// other code shows a single generic failure modal.
			if (errorCode == GameData.ErrorCode.Ok) {
				// 成功
				BuildFriendList();
				UIUtility.UpdateBadgeHomeMenu(1);
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0050"),
					string.Format (MasterText.Localize("friend_desc_0051"), targetFriend.name),
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			} else {
				// 処理に失敗しました。
				ModalWindowSController modal = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
				modal.SetMessageOKMode(
					MasterText.Localize("friend_desc_0053"),		// 処理に失敗しました
					string.Format (MasterText.Localize("friend_desc_0052")),	// お問い合わせください
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
					}
				);
			}
		}
		
		#region 部品
		
		// リスト情報更新.
		private void UpdateList(List<GameData.Friend> list) {
				
			// The template node is switched on only while the list is built from it and switched
			// off again afterwards, so the template itself stays hidden.
			friendPendingListNode.gameObject.SetActive(true);
			
			List<UIFriendPendingListData> listData = new List<UIFriendPendingListData>();
			foreach(GameData.Friend friend in list) {
				// Every row shares the same two confirm methods; the row supplies its own friend
				// when a button is pressed.
				listData.Add(new UIFriendPendingListData(friend, ConfirmApprovalFriend, ConfirmRejectApprovalFriend, onIconPush));
			}
			
			// The sort type is TimeStamp, but UIFriendPendingList.GetSortKey ignores it and
			// returns lastAccessedAt.
			friendPendingList.InitializeWithInstantiate(	listData.ToArray(), 
											friendPendingListNode,
											FriendSortType.TimeStamp, 
											SortOrder.None
																);
			friendPendingListNode.gameObject.SetActive(false);
		}
		
		#endregion
	}
}
