/*
 * Declares guild battle periods: each id has openAt and closeAt strings, not parsed here.
 * GuildBattleReward and GuildRankIcon rows point at these ids.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class GuildBattleTerm : MasterBase<GuildBattleTerm, GuildBattleTerm.Element, int>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 開始日時 */
            public String openAt;
            /** 終了日時 */
            public String closeAt;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
