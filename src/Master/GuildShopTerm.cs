/*
 * Declares guild shop periods: each id has openAt and closeAt strings. GuildShopLineup resolves
 * its masterGuildShopTermId against this table.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class GuildShopTerm : MasterBase<GuildShopTerm.Element>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 公開日時 */
            public String openAt;
            /** 公開日時 */
            public String closeAt;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
