/*
 * Declares guild rank icons for each term and rank range. Each row maps ranks startRank to endRank
 * to a rank id, a grade id and the icon names to show. Rows are keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class GuildRankIcon : MasterBase<GuildRankIcon.Element>
    {
        /// <summary>
        /// Grade runs from Grade1 (1) to Top1 (11). The row stores gradeId as a plain Int32, so
        /// comparing it with Grade needs a cast.
        /// </summary>
        public enum Grade
        {
            Grade1 = 1,
            Grade2 = 2,
            Grade3 = 3,
            Grade4 = 4,
            Top50 = 5,
            Top10 = 6,
            Top5 = 7,
            Top4 = 8,
            Top3 = 9,
            Top2 = 10,
            Top1 = 11,
        }

        /// <summary>
        /// Rank runs from Bronze (1) to Platinum (4); rankId is likewise a plain Int32.
        /// </summary>
        public enum Rank
        {
            Bronze =1,
            Silver = 2,
            Gold =3,
            Platinum = 4,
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
            /** ランクID */
            public Int32 rankId;
            /** 段位ID */
            public Int32 gradeId;
            /** ランク画像名 */
            public String rankIconName;
            /** 段位画像 */
            public String gradeIconName;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
