/*
 * Infinite list of missions. Each data row bundles a mission with reload, update and close
 * callbacks, which UpdateListNode hands to the node unchanged. All rows share sort group 0, and
 * GetSortKey gives every row 0, so no row sorts ahead of another by key.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using System;

namespace Jalsato.Service.Noraneco
{
	public class UIMissionListData
	{
		public Mission mission;

		public System.Action onReload;

		public System.Action<int, int> onUpdate;

		public System.Action onClose;

		public UIMissionListData(Mission mission, System.Action onReload, System.Action<int, int> onUpdate, System.Action onClose)
		{
			this.mission = mission;
			this.onReload = onReload;
			this.onUpdate = onUpdate;
			this.onClose = onClose;
		}
	}

	public class UIMissionList : UIInfinityList<UIMissionListData, UIMissionListNode, MissionSortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{

		}

		protected override void UpdateListNode(ListNode node, UIMissionListData data)
		{
			UIMissionListNode n = node.node;
			n.Init(data.mission, data.onReload, data.onUpdate, data.onClose);
		}

		protected override int GetSortKey(UIMissionListData data, MissionSortType sortKey)
		{
			// The key is the same for every mission and sort type.
			return 0;
		}
	}
}
