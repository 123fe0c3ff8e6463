/*
 * Row component for the approval list; it forwards both the approve and the reject callbacks to
 * the item's approval setup.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする

namespace Jalsato.Service.Noraneco {
	public class UIFriendPendingListNode : MonoBehaviour {

		public UIFriendListItem friendItem;

		public void Init(Friend friend, Action<Friend> onOk, Action<Friend> onNo, Action<Friend, FriendStatus> onIconPush) {
			friendItem.InitForApprovalFriendList(friend, onOk, onNo, onIconPush);
		}
	}
}
