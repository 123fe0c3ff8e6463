/*
 * Panel listing the player's outgoing friend requests. Init hides the panel and its template row,
 * shows the communication indicator and asks FriendManager for the list. The response callback
 * opens the panel, which shows the count against the request limit and builds the rows. Tapping a
 * row asks for confirmation, and after a successful cancel the panel rebuilds from the local list
 * FriendManager has already updated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class UIFriendApplyingListMenu : Widget
	{
		// リスト制御
		public RectTransform listItem;

		public RectTransform container;

		// UI
		public UIText applyingNumValue;

		public UIFriendApplyingList friendApplyingList;

		public UIFriendApplyingListNode friendApplyingListNode;

		private Action<Friend, FriendStatus> onIconPush;

		public void Init(Action<Friend, FriendStatus> onIconPush)
		{
			this.onIconPush = onIconPush;

			// 初期化

			// 非アクティブ
			gameObject.SetActive(false);

			// UIList 非アクティブ化
			listItem.gameObject.SetActive(false);

			// 申請中のフレンド一覧を取得
			GameSceneManager.Instance.PlayUnderCommunication(true);
			// Open runs only when the fetch succeeds; on error FriendManager shows its own dialog
			// and this callback is skipped.
			Jalsato.Service.Noraneco.FriendManager.Instance.RequestGetApplyingList(delegate (List<Friend> list)
			{
				Open();
			});
		}

		public void Open()
		{
			GameSceneManager.Instance.StopUnderCommunication();
			gameObject.SetActive(true);

			// 申請中フレンドリストの構築
			BuildApplyingFriendList();
		}

		private void BuildApplyingFriendList()
		{
			GameSceneManager.Instance.StopUnderCommunication();
			List<Friend> list = Jalsato.Service.Noraneco.FriendManager.Instance.GetApplyingList();
			int count = list.Count;

			// 申請中__人
			applyingNumValue.text = string.Format("{0}/{1}", count, Jalsato.Service.Noraneco.FriendManager.Instance.GetFriendRequestCountMax());
			UpdateList(list);
		}

		/// <summary>
		/// 申請中フレンドを取り消す。
		/// </summary>
		private void ConfirmApplyingFriend(Friend friend)
		{
			ModalWindowSController modalWindow = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			modalWindow.SetMessageYesNoMode(MasterText.Localize("friend_desc_0004"), string.Format(MasterText.Localize("friend_desc_0016"), friend.name), string.Empty, delegate
			{
				Singleton<Jalsato.Service.Noraneco.FriendManager>.Instance.RequestCancelApplyingFriend(friend, OnFinishCancelApplyingFriend);
			}, delegate
			{
			});
		}

		/// <summary>
		/// 申請中フレンドを削除
		/// </summary>
		/// <param name="errorCode">Error code.</param>
		private void OnFinishCancelApplyingFriend(ErrorCode errorCode)
		{
			if (errorCode == ErrorCode.Ok)
			{
				// リスト再描画
				BuildApplyingFriendList();
			}
		}

		private void UpdateList(List<Friend> list)
		{
			// The template node is active only while the list instantiates its rows from it, then
			// hidden again.
			friendApplyingListNode.gameObject.SetActive(true);

			// ユーザーリストを構築する
			List<UIFriendApplyingListData> data = new List<UIFriendApplyingListData>();
			foreach (Friend friend in list)
			{
				data.Add(new UIFriendApplyingListData(friend, ConfirmApplyingFriend, onIconPush));
			}
			friendApplyingList.InitializeWithInstantiate(data.ToArray(), friendApplyingListNode, FriendSortType.TimeStamp, SortOrder.None, null, null, null, true);
			friendApplyingListNode.gameObject.SetActive(false);
		}
	}
}
