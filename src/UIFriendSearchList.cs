/*
 * Holds the data for one search-result row and runs the scrolling search list. It has the same
 * shape as the friend list, but UpdateListNode sends each row to UIFriendSearchListNode, which
 * sets up the item for search.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする
using Jalsato.Service.Noraneco.Master;		// キャラ用
using static Jalsato.Service.Noraneco.Master.Object;

namespace Jalsato.Service.Noraneco {
	public class UIFriendSearchListData {
		public Friend      friend;
		public Action<Friend> onPush;
		public Action<Friend, FriendStatus> onIconPush;
		
		public UIFriendSearchListData(Friend friend, Action<Friend> onPush, Action<Friend, FriendStatus> onIconPush) {
			this.friend    = friend;
			this.onPush    = onPush;
			this.onIconPush = onIconPush;
		}
	}
	
	public class UIFriendSearchList : UIInfinityList<UIFriendSearchListData, UIFriendSearchListNode, FriendSortType> {
		protected override void InitializeListData( ListData data ) {
			// All rows share sort group 0.
			data.sortGroup = 0;
		}
		protected override void InitializeListNode( ListNode node ) {
		}
		protected override void UpdateListNode( ListNode node, UIFriendSearchListData data ) {
			UIFriendSearchListNode uiNode = node.node as UIFriendSearchListNode;
			uiNode.Init(data.friend, data.onPush, data.onIconPush);
		}
		
		/// ソート用の値.
		protected override int GetSortKey( UIFriendSearchListData data, FriendSortType sortKey ) {
			// The sortKey argument is ignored, so search results are keyed by lastAccessedAt.
			return data.friend.lastAccessedAt;
		}
	}
}
