/*
 * Holds the data for one approval-list row, with separate approve and reject callbacks, and runs
 * the scrolling approval list. UpdateListNode casts each node to UIFriendPendingListNode and
 * forwards all four values. Every row is in sort group 0.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする
using Jalsato.Service.Noraneco.Master;		// キャラ用
using static Jalsato.Service.Noraneco.Master.Object;

namespace Jalsato.Service.Noraneco {
	
	// 承認一覧用データ
	public class UIFriendPendingListData {
		public Friend		friend;
		public Action<Friend>    onOk;
		public Action<Friend>    onNo;
		public Action<Friend, FriendStatus> onIconPush;
		
		public UIFriendPendingListData(Friend friend, Action<Friend> onOk, Action<Friend> onNo, Action<Friend, FriendStatus> onIconPush) {
			this.friend = friend;
			this.onOk = onOk;
			this.onNo = onNo;
			this.onIconPush = onIconPush;
		}
	}
	
	public class UIFriendPendingList : UIInfinityList<UIFriendPendingListData, UIFriendPendingListNode, FriendSortType> {
		protected override void InitializeListData( ListData data ) {
			data.sortGroup = 0;
		}
		protected override void InitializeListNode( ListNode node ) {
		}
		protected override void UpdateListNode( ListNode node, UIFriendPendingListData data ) {
			// The cast uses as, so a node of another type gives null and the Init call would
			// throw.
			UIFriendPendingListNode uiNode = node.node as UIFriendPendingListNode;
			uiNode.Init(data.friend, data.onOk, data.onNo, data.onIconPush);
		}
		
		/// ソート用の値.
		protected override int GetSortKey( UIFriendPendingListData data, FriendSortType sortKey ) {
			// The sortKey argument is ignored; rows are always keyed by lastAccessedAt, the same
			// key used by the friend and search lists.
			return data.friend.lastAccessedAt;
		}
	}
}
