/*
 * Master row linking a part id, an item id and a required amount to a story reward id, keyed by
 * its own id.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryEventReward : MasterBase<StoryEventReward.Element> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public int masterPartId;
            public int masterItemId;
            public int required;
            public int masterStoryRewardId;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
