/*
 * Defines the story part master row and the enums for its type and difficulty. Type,
 * difficultyLevel and nextDifficulty are stored as plain ints, and the key comes from id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryPart : MasterBase<StoryPart, StoryPart.Element, int> {

        public enum StoryPartType {
            MainStory = 0,
            /// <summary>
            /// No member has the value 1.
            /// </summary>
            CharacterQuest = 2,
            Event = 3, //Event有効チェック用
            Expedition = 4, //遠征
            MondayEvent = 5,
            TuesdayEvent = 6,
            WednesdayEvent = 7,
            ThursdayEvent = 8,
            FridayEvent = 9,
            SaturdayEvent = 10,
            SundayEvent = 11,
            GuildBattle = 12, //ギルドバトル
            Tutorial = 13,
            EnergyEvent = 14,
            /// <summary>
            /// Other names that callers use for the same master types.
            /// </summary>
            DedicationStory = CharacterQuest,
            Energy = EnergyEvent,
            Debug = 9999,
        }

        public enum QuestModeDifficulty {
            None = 0,
            Normal = 1,
            Hard = 2,
            Hell = 3,
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string partTitle;
            public string description;
            public int type;
            public string openAt;
            public string closeAt;
            public int from;
            public int priority;
            public int difficultyLevel;
            public int nextDifficulty;
            public int mapId;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
