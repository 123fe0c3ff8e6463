/*
 * Experience and HP of one character before and after a battle, filled by Result.Load.
 */
using System;

namespace Jalsato.Service.Noraneco.GameData.BattleResult
{
	[Serializable]
	public class Character
	{
		public int id;
		public int exp;
		public int expBefore;
		public int expAfter;
		public int hpBefore;
		public int hpAfter;
	}
}
