/*
 * Defines the mission master row together with the enums its fields use. Element declares
 * Evaluator, Type, RewardType, CompleteConditionType and RedirectTo as enum-typed fields instead
 * of ints. C# enums accept any value of their underlying type, so these fields can still hold a
 * number the enum does not name. Rows are keyed by id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using System;

namespace Jalsato.Service.Noraneco.Master
{
    public class Mission : MasterBase<Mission, Mission.Element, int> {
        public enum CompleteConditionType {
            Accumulate = 1,
            Action = 2,
            Status = 3,
        }

        public enum Evaluator {
            PlayerLevelUp = 102,
            CharacterTypeCount = 203,
            WeaponTypeCount = 204,
            StoryClearCount = 301,
            ScoreStarCount = 302,
            EnemyKillCount = 303,
            CharacterDeckSet = 401,
            WeaponEquip = 402,
            CharacterLevelUpTimes = 403,
            CharacterLevelUpSum = 404,
            CharacterLimitBreak = 405,
            CharacterEvolve = 406,
            ActiveSkillLevelUpTimes = 407,
            CharacterEnhancePassiveSkill = 408,
            WeaponLevelUpTimes = 409,
            WeaponLevelUpSum = 410,
            WeaponEvolve = 411,
            WeaponCompose = 412,
            ScSpend = 502,
            ItemAcquire = 601,
            GuildJoin = 701,
            GuildBattleCount = 702,
            GuildBattleScore  = 703,
        }

        public enum RedirectTo {
            None = 0,
            Gacha = 1,
            Quest = 2,
            CharaUpgrade = 3,
            WeaponUpgrade = 4,
            CharaSelect = 5,
            Guild = 6,
            // No redirect set.
            Not_Setting = None,
        }

        /// <summary>
        /// These numbers differ from StoryRewardSet.RewardType, where Hc is 1 and Sc is 5, so a
        /// value from one enum cannot be cast to the other and keep its meaning.
        /// </summary>
        public enum RewardType {
            Sc = 1,
            Hc = 2,
            Item = 3,
            Weapon = 4,
            Character = 5,
            Material = 6,
            Gc = 7,
        }

        public enum Type {
            Normal = 1,
            Daily = 2,
            Weekly = 3,
            Event = 4,
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public Mission.Evaluator evaluator;
            public Mission.Type type;
            /// <summary>
            /// openAt and closeAt are kept as raw strings, and nothing in this type parses them.
            /// </summary>
            public string openAt;
            public string closeAt;
            public string title;
            public Mission.RewardType rewardType;
            public int rewardId;
            public int rewardQuantity;
            public string rewardDescription;
            public int masterRevealConditionId;
            public Mission.CompleteConditionType completeConditionType;
            public int requirement;
            public string parameter1;
            public string parameter2;
            public string parameter3;
            public string parameter4;
            public Mission.RedirectTo redirectTo;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
