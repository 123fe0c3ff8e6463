/*
 * Master row with Japanese and English strings under a string id that GetKey returns. It has the
 * same shape as the Text master.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class ServerText : MasterBase<ServerText.Element> {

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
