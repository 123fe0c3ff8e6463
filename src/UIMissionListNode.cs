/*
 * Mission row that forwards the mission and its three callbacks to the mission list item
 * unchanged.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIMissionListNode : MonoBehaviour
	{
		public UIMissionListItem missionItem;
		public void Init(Mission mission, System.Action onReload, System.Action<int,int> onUpdate, System.Action onClose)
		{
			missionItem.InitForMission(mission, onReload, onUpdate, onClose);
		}
	}
}
