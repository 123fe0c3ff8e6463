/*
 * Infinite list of received presents. Every row is in sort group 0 and is keyed by the time the
 * present was received. Each update passes the present to the node's history display.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIPresentBoxHistoryListData
	{
		public Player.Present present;

		public UIPresentBoxHistoryListData(Player.Present present)
		{
			this.present = present;
		}
	}

	public class UIPresentBoxHistoryList : UIInfinityList<UIPresentBoxHistoryListData, UIPresentBoxHistoryListNode, PresentBoxHistorySortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{

		}

		protected override void UpdateListNode(ListNode node, UIPresentBoxHistoryListData data)
		{
			UIPresentBoxHistoryListNode n = node.node;
			n.Init(data.present);
		}

		protected override int GetSortKey(UIPresentBoxHistoryListData data, PresentBoxHistorySortType sortKey)
		{
			// The sort type argument is not used; receivedAt is always the key.
			return data.present.receivedAt;
		}
	}
}
