/*
 * Battle id and state of a battle result, filled by Result.Load.
 */
using System;

namespace Jalsato.Service.Noraneco.GameData.BattleResult
{
	[Serializable]
	public class Config
	{
		public int battleId;
		public int state;
	}
}
