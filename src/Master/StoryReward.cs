/*
 * Master row for a story reward, keyed by id. Its earn, lot and chest settings are typed with the
 * three enums declared here.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryReward : MasterBase<StoryReward.Element> {

        public enum ChestType
        {
            Normal = 1,
            /// <summary>
            /// Rare has no explicit value, so it takes 2, the value after Normal.
            /// </summary>
            Rare,
        }

        public enum EarnType
        {
            FirstCleared = 1,
            Cleared = 2,
        }

        public enum LotType
        {
            All = 1,
            Each = 2,
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string description;
            public StoryReward.EarnType earnType;
            public StoryReward.LotType lotType;
            public StoryReward.ChestType chestType;

            public int GetKey()
            {
                return id;
            }
        }
    }
}
