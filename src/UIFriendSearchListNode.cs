/*
 * Row component for search results; it forwards the friend and callbacks to the item's search
 * setup.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする

namespace Jalsato.Service.Noraneco {
	public class UIFriendSearchListNode : MonoBehaviour {


		public UIFriendListItem friendItem;			//フレンド一覧のリスト項目
		
		public void Init(Friend friend, Action<Friend> onPush, Action<Friend ,FriendStatus> onIconPush) {
			friendItem.InitForSearchFriendList(friend, onPush, onIconPush);
		}
	}
}
