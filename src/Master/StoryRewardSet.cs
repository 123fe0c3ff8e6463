/*
 * Master row for one entry of a story reward, keyed by its own id. It holds a reward type, a
 * reward id, a quantity and a float rate, and it is tied to its reward through
 * masterStoryRewardId.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryRewardSet : MasterBase<StoryRewardSet, StoryRewardSet.Element, int> {

        public enum RewardType
        {
            /// <summary>
            /// These numbers differ from Mission.RewardType, so a value cannot be passed between
            /// the two enums by casting and keep its meaning.
            /// </summary>
            None = 0,
            Hc = 1,
            Item = 2,
            Character = 3,
            Weapon = 4,
            Sc = 5
        }


        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public int masterStoryRewardId;
            public StoryRewardSet.RewardType rewardType;
            public int quantity;
            public int rewardId;
            public float rate;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
