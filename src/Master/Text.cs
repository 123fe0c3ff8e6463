/*
 * Master row holding the Japanese and English strings for one string id, which GetKey returns as
 * the key.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class Text : MasterBase<Text.Element> {

        [System.Serializable]
        public class Element : IMasterElement<string>
        {
            public string id;
            public string japanese;
            public string english;

            public string GetKey()
            {
                return id;
            }
        }
    }
}
