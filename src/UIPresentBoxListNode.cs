/*
 * Present box row that forwards its present and the receive callback to the present list item
 * unchanged.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
	public class UIPresentBoxListNode : MonoBehaviour
	{
		public UIPresentListItem presentItem;
		public void Init(Player.Present present, System.Action<ErrorCode, List<Player.Present>> onFinishReceive)
		{
			presentItem.InitForPresent(present, onFinishReceive);
		}
	}
}
