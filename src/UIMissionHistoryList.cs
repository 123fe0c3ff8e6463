/*
 * Infinite list of mission history. Every row is in sort group 0 and is keyed by the mission's
 * completion time. Each update hands the mission to the node's history display.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIMissionHistoryListData
	{
		public Mission mission;

		public UIMissionHistoryListData(Mission mission)
		{
			this.mission = mission;
		}
	}

	public class UIMissionHistoryList : UIInfinityList<UIMissionHistoryListData, UIMissionHistoryListNode, MissionHistorySortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{

		}

		protected override void UpdateListNode(ListNode node, UIMissionHistoryListData data)
		{
			UIMissionHistoryListNode n = node.node;
			n.Init(data.mission);
		}

		protected override int GetSortKey(UIMissionHistoryListData data, MissionHistorySortType sortKey)
		{
			// The sort type argument is not used; completedAt is always the key.
			return data.mission.completedAt;
		}
	}
}
