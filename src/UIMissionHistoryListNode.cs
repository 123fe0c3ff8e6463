/*
 * History row that forwards its mission to the mission list item's history display.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIMissionHistoryListNode : MonoBehaviour
	{
		public UIMissionListItem missionHistoryItem;
		public void Init(Mission mission)
		{
			missionHistoryItem.InitForHistory(mission);
		}
	}
}
