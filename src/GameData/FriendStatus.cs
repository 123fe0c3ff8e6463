/*
 * Gives the friend relation to another player, from none through pending requests.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
	public enum FriendStatus : int {
		None = 0,
		Friend = 1,
		Requesting = 2,
		Requested = 3,
	};
}
