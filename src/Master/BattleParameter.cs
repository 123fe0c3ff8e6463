/*
 * Declares a key-value master of battle tuning numbers: each row maps an integer id to one float
 * value, and GetKey returns that id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Battle parameter.
    /// </summary>
    public class BattleParameter : MasterBase<BattleParameter, BattleParameter.Element, int>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 値 */
            public Single value;

            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
