/*
 * Master row for a story region, keyed by its own id. It holds a name, a world map id and two
 * story episode ids, a key one and an initial one.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryRegion : MasterBase<StoryRegion.Element> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string name;
            public int masterWorldMapId;
            public int keyStoryEpisodeId;
            public int initialStoryEpisodeId;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
