/*
 * Declares a master of tip visibility windows: each id has openAt and closeAt values, which are
 * kept as raw strings and not parsed here.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Enable chara tips.
    /// </summary>
    public class EnableCharaTips : MasterBase<EnableCharaTips.Element>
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
