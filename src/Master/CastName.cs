/*
 * Declares a small master that maps an integer id to a name string, keyed by id through GetKey.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class CastName : MasterBase<CastName, CastName.Element, int>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 名前 */
            public String name;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
