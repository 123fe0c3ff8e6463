/*
 * Offense part of a battle result: FindPlayer searches players in order and returns the first one
 * whose id matches, or null when none matches or players is null.
 */
using System;

namespace Jalsato.Service.Noraneco.GameData.BattleResult
{
	[Serializable]
	public class Player
	{		
		public Character character;
		public int id;
		public int[] refards;
		public int[] treasures;
	}
	
	[Serializable]
	public class Offense
	{
		public Player[] players;

		public Player FindPlayer(int id)
		{
			if (this.players == null)
			{
				return null;
			}
			foreach (Player player in this.players)
			{
				if (player.id == id)
				{
					return player;
				}
			}
			return null;
		}
	}
}
