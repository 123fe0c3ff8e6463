/*
 * Row component for the friend list; it forwards the row's friend and callbacks to the shared
 * item's friend-list setup.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする

namespace Jalsato.Service.Noraneco {
	public class UIFriendListNode : MonoBehaviour {

		public UIFriendListItem friendItem;			//フレンド一覧のリスト項目

		public void Init(Friend friend, Action<Friend> onPush, Action<Friend, FriendStatus> onIconPush) {
			friendItem.InitForFriendList(friend, onPush, onIconPush);
		}
	}
}
