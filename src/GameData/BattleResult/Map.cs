/*
 * HP before and after a battle and master element ids for each facility, grouped under
 * Map.facilities in a battle result.
 */
using System;

namespace Jalsato.Service.Noraneco.GameData.BattleResult
{
	[Serializable]
	public class Facility
	{
		public int id;
		public int hpBefore;
		public int hpAfter;
		public int masterPieceElementId;
		public int masterSegmentElementId;
	}
	
    [Serializable]
    public class Map
    {
        public Facility[] facilities;
    }
}
