/*
 * History row that forwards its present to the present list item's history display.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIPresentBoxHistoryListNode : MonoBehaviour
	{
		public UIPresentListItem presentHistoryItem;
		public void Init(Player.Present present)
		{
			presentHistoryItem.InitForHistory(present);
		}
	}
}
