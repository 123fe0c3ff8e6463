/*
 * Master row mapping a sound id to its asset name, with GetKey returning the id as the key.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class Sound : MasterBase<Sound.Element> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string assetName;

            public int GetKey()
            {
                return id;
            }
        }
    
    }
}
