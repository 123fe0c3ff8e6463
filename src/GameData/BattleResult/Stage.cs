/*
 * Battle result stage, identified only by its master stage id.
 */
using System;

namespace Jalsato.Service.Noraneco.GameData.BattleResult
{
	[Serializable]
    public class Stage
    {
        public int masterStageId;
    }
}
