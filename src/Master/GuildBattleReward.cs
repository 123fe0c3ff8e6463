/*
 * Declares guild battle rewards for each term and rank range. Each row covers ranks startRank to
 * endRank of one term and grants up to three rewards, each given as a category, quantity and
 * reward id. Rows are keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class GuildBattleReward : MasterBase<GuildBattleReward, GuildBattleReward.Element, int>
    {
        /// <summary>
        /// The Category numbers skip 5, so they are fixed codes, not positions.
        /// </summary>
        public enum Category
        {
            None = 0,
            Sc = 1,
            Hc = 2,
            Item = 3,
            Weapon = 4,
            Material = 6,
            Gc = 7,
        }

        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** MasterGuildBattleTerm.id連携 */
            public Int32 masterGuildBattleTermId;
            /** 開始順位 */
            public Int32 startRank;
            /** 終了順位 */
            public Int32 endRank;
            /// <summary>
            /// The three reward slots share one layout: categoryN gives the kind, quantityN the
            /// amount and rewardIdN the specific reward.
            /// </summary>
            public Category category1;
            public Int32 quantity1;
            public Int32 rewardId1;
            public Category category2;
            public Int32 quantity2;
            public Int32 rewardId2;
            public Category category3;
            public Int32 quantity3;
            public Int32 rewardId3;
            /** 参加メッセージ */
            public String masterTextId;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
