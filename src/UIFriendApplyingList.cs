/*
 * Adapts outgoing friend requests to the generic infinity list. Each data item bundles a Friend
 * with its tap callbacks, and each node is filled by passing those to the node's Init.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIFriendApplyingListData
	{
		public Friend friend;
		public Action<Friend> onPush;
		public Action<Friend, FriendStatus> onIconPush;

		public UIFriendApplyingListData(Friend friend, Action<Friend> onPush, Action<Friend, FriendStatus> onIconPush)
		{
			this.friend = friend;
			this.onPush = onPush;
			this.onIconPush = onIconPush;
		}
	}

	public class UIFriendApplyingList : UIInfinityList<UIFriendApplyingListData, UIFriendApplyingListNode, FriendSortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{
		}

		/// <summary>
		/// All display work is delegated to the node's Init with the item's friend and callbacks.
		/// </summary>
		protected override void UpdateListNode(ListNode node, UIFriendApplyingListData data)
		{
			UIFriendApplyingListNode child = node.node;
			child.Init(data.friend, data.onPush, data.onIconPush);
		}

		/// <summary>
		/// The requested sort type is ignored; every item sorts by the friend's lastAccessedAt
		/// value.
		/// </summary>
		protected override int GetSortKey(UIFriendApplyingListData data, FriendSortType sortKey)
		{
			return data.friend.lastAccessedAt;
		}
	}
}
