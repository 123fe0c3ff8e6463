using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// The enum values are stored in master data and must stay stable.
    /// </summary>
    public class Gacha : MasterBase<Gacha, Gacha.Element, int>
    {
        /// <summary>
        /// ガシャタイプ。
        /// </summary>
        public enum GachaType
        {
            /// <summary> キャラ </summary>
            Character = 1,

            /// <summary> 兵種 </summary>
            Weapon = 2,
        }

        /// <summary>
        /// ガシャ、キャンペーンタイプ。
        /// </summary>
        public enum GachaCampaignType
        {
            /// <summary> 通常 </summary>
            Normal = 1,

            /// <summary> 連続排出 </summary>
            StepUp = 2,

            /// <summary> 一日一回固定 </summary>
            FirstTimeOnly = 3,
        }

        /// <summary>
        /// There are base rates per star level plus separate rates for players inside and outside
        /// the target group. openAt and closeAt stay unparsed strings.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /// <summary> ID </summary>
            public Int32 id;

            /// <summary> 名前 </summary>
            public String name;

            /// <summary> 説明 </summary>
            public String description;

            /// <summary> 回すガシャの優先度。大きいほど優先的に使用される。 </summary>
            public Int32 priority;

            /// <summary> ガシャタイプ </summary>
            public GachaType type;

            /// <summary> ガシャ、キャンペーンタイプ </summary>
            public GachaCampaignType campaignType;

            /// <summary> ガシャ開始 </summary>
            public String openAt;

            /// <summary> ガシャ終了 </summary>
            public String closeAt;

            /// <summary> アセット名。将来的にガシャの切り替えるために使用 </summary>
            public String assetName;

            /// <summary> ☆3出現率 </summary>
            public Single rate3;

            /// <summary> ☆4出現率 </summary>
            public Single rate4;

            /// <summary> ☆5出現率 </summary>
            public Single rate5;

            /// <summary> ☆6出現率 </summary>
            public Single rate6;

            /// <summary> ☆3出現率 グループ対象者 </summary>
            public Single rate3Group1;

            /// <summary> ☆3出現率 グループ対象者以外 </summary>
            public Single rate3Group2;

            /// <summary> ☆4出現率 グループ対象者 </summary>
            public Single rate4Group1;

            /// <summary> ☆4出現率 グループ対象者以外 </summary>
            public Single rate4Group2;

            /// <summary> ☆5出現率 グループ対象者 </summary>
            public Single rate5Group1;

            /// <summary> ☆5出現率 グループ対象者以外 </summary>
            public Single rate5Group2;

            /// <summary> ☆6出現率 グループ対象者 </summary>
            public Single rate6Group1;

            /// <summary> ☆6出現率 グループ対象者以外 </summary>
            public Single rate6Group2;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
