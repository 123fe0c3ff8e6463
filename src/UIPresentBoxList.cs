/*
 * Infinite list of presents in the present box. Each data row pairs a present with the callback
 * that receives the result of claiming it. All rows share sort group 0 and are keyed by expiry
 * time.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using System;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
	public class UIPresentBoxListData
	{
		public Player.Present present;

		/// <summary>
		/// Called with an error code and a list of presents once receiving ends; it reaches the
		/// list item unchanged.
		/// </summary>
		public System.Action<ErrorCode, List<Player.Present>> onFinishReceive;

		public UIPresentBoxListData(Player.Present present, System.Action<ErrorCode, List<Player.Present>> onFinishReceive)
		{
			this.present = present;
			this.onFinishReceive = onFinishReceive;
		}
	}

	public class UIPresentBoxList : UIInfinityList<UIPresentBoxListData, UIPresentBoxListNode, PresentBoxSortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{

		}

		protected override void UpdateListNode(ListNode node, UIPresentBoxListData data)
		{
			UIPresentBoxListNode n = node.node;
			n.Init(data.present, data.onFinishReceive);
		}

		protected override int GetSortKey(UIPresentBoxListData data, PresentBoxSortType sortKey)
		{
			// The sort type argument is not used; expireAt is always the key.
			return data.present.expireAt;
		}
	}
}
