/*
 * Holds the data for one friend-list row and runs the scrolling list of friends. UpdateListNode
 * casts each node to UIFriendListNode and passes the row's friend and callbacks to it. All rows
 * are in sort group 0, and the sort key is always lastAccessedAt, whatever sort type is requested.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする
using Jalsato.Service.Noraneco.Master;		// キャラ用
using static Jalsato.Service.Noraneco.Master.Object;

namespace Jalsato.Service.Noraneco {
	public class UIFriendListData {
		public Friend      friend;
		public Action<Friend> onPush;
		public Action<Friend, FriendStatus> onIconPush;
		
		public UIFriendListData(Friend friend, Action<Friend> onPush, Action<Friend, FriendStatus> onIconPush) {
			this.friend    = friend;
			this.onPush    = onPush;
			this.onIconPush = onIconPush;
		}
	}
	
	public class UIFriendList : UIInfinityList<UIFriendListData, UIFriendListNode, FriendSortType> {
		protected override void InitializeListData( ListData data ) {
			data.sortGroup = 0;
		}
		protected override void InitializeListNode( ListNode node ) {
		}
		protected override void UpdateListNode( ListNode node, UIFriendListData data ) {
			// The cast uses as, so a node of another type gives null and the Init call on the next
			// line would throw.
			UIFriendListNode uiNode = node.node as UIFriendListNode;
			uiNode.Init(data.friend, data.onPush, data.onIconPush);
		}
		
		/// ソート用の値.
		protected override int GetSortKey( UIFriendListData data, FriendSortType sortKey ) {
			return data.friend.lastAccessedAt;
		}
	}
}
