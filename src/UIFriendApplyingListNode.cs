/*
 * Row for an outgoing friend request that passes the friend and its tap callbacks to the shared
 * friend list item's applying-list setup.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class UIFriendApplyingListNode : MonoBehaviour
	{
		public UIFriendListItem friendItem;

		public void Init(GameData.Friend friend, Action<GameData.Friend> onPush, Action<GameData.Friend, FriendStatus> onIconPush)
		{
			friendItem.InitForApplyingFriendList(friend, onPush, onIconPush);
		}
	}
}
