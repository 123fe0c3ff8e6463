/*
 * Defines the story episode master row and the EpisodeType enum that names the values of its int
 * type field. Rows point by id to a chapter, a reward, a quest and two sounds, and they are keyed
 * by their own id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryEpisode : MasterBase<StoryEpisode, StoryEpisode.Element, int> {

        public enum EpisodeType {
            Story = 1,
            Free = 2,
            Character = 3,
            EventQuest = 4,
            /// <summary>
            /// The daily values run from 5 to 11, Monday to Sunday, which are the numbers StoryPart
            /// uses for its weekday events. Expedition and GuildBattle differ between the two
            /// enums: they are 12 and 13 here but 4 and 12 in StoryPart.
            /// </summary>
            DailyQuestMonday = 5,
            DailyQuestTuesday = 6,
            DailyQuestWednesday = 7,
            DailyQuestThursday = 8,
            DailyQuestFriday = 9,
            DailyQuestSaturday = 10,
            DailyQuestSunday = 11,
            Expedition = 12, //遠征
            GuildBattle = 13, //ギルドバトル
            EnergyEvent = 14,
            Debug = 9999,
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string note;
            public int masterStoryChapterId;
            public int masterStoryRewardId;
            public int from;
            public int end;
            public int priotity;
            public int requiredCharacterLevel;
            public int recommendRank;
            public int requiredRank;
            public int type;
            public string episodeDescription;
            public string episodeTitle;
            public int episodeSkitId;
            public int tutorialId;
            public string secretaryDialogue;
            public int masterSoundId1;
            public int masterSoundId2;
            public int masterQuestId;

            public int GetKey()
            {
                return id;
            }
        }
    }
}
