/*
 * Master row for a spawn point, keyed by id. It holds soldier counts, activation settings, wait
 * times and up to sixteen object entries.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class SpawnPoint : MasterBase<SpawnPoint.Element> {
        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public int minSoldierNum;
            public int minAddNum;
            public int maxAddNum;
            public int activateType;
            public int activateValue;
            public int soldierSearchRangeType;
            public int initialWaitTime;
            public int spawnWaitTime;
            public int additionalTimePerSpawn;
            /// <summary>
            /// Object entries come in sixteen numbered pairs, masterObjectIdN with numN, numbered 1
            /// to 16 rather than from 0 as in Quest. No helper here reads them by index, so code
            /// that walks them has to name each field or use reflection the way Quest.TryGetId
            /// does.
            /// </summary>
            public int masterObjectId1;
            public int num1;
            public int masterObjectId2;
            public int num2;
            public int masterObjectId3;
            public int num3;
            public int masterObjectId4;
            public int num4;
            public int masterObjectId5;
            public int num5;
            public int masterObjectId6;
            public int num6;
            public int masterObjectId7;
            public int num7;
            public int masterObjectId8;
            public int num8;
            public int masterObjectId9;
            public int num9;
            public int masterObjectId10;
            public int num10;
            public int masterObjectId11;
            public int num11;
            public int masterObjectId12;
            public int num12;
            public int masterObjectId13;
            public int num13;
            public int masterObjectId14;
            public int num14;
            public int masterObjectId15;
            public int num15;
            public int masterObjectId16;
            public int num16;

            public int GetKey()
            {
                return id;
            }
        }
    }
}
