using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Exchange.
    /// </summary>
    public class Exchange : MasterBase<Exchange.Element>
    {
        /// <summary>
        /// A generic lookup table that maps fromValue to toValue. The meaning of each pair depends
        /// on its type. Enum numbers are stored values with gaps, so keep them fixed.
        /// </summary>
        public enum Type
        {
            /// <summary> プレイヤーランク => フレンドの最大数 </summary>
            PlayerRankToFriendCountMax = 1,

            /// <summary> 装備のスキルレベル => 進化素材35個に相当する経験値 </summary>
            WeaponSkillLevelToRequiredExp = 15,

            /// <summary> 進化回数 => 素材売却の際の戦力1あたりの売却ゴールド換金レート </summary>
            WeaponEvolvedCountToSellingScFactor = 16,

            /// <summary> キャラの契約レア度 => 被った場合にプレゼントされるアイテム(タイムパラドジェム小箱) </summary>
            CharacterRarityToMasterItemIdOnDuplicate = 17,

            /// <summary> キャラのパッシブスキルレベル => 進化素材35個に相当する経験値 </summary>
            CharacterPassiveSkillLevelToRequiredExp = 18,

            /// <summary> キャラのアクティブスキルレベル => 進化素材35個に相当する経験値 </summary>
            CharacterActiveSkillLevelToRequiredExp = 19,

            /// <summary> プレイヤーのランク => レベルアップに必要な経験値  </summary>
            PlayerRankToRequiredExp = 21,

            /// <summary> プレイヤーのランク => 編成デッキの最大編成値  </summary>
            PlayerRankToBattleDeckCost = 22,

            /// <summary> 装備のレベル => 必要経験値の基準値 </summary>
            WeaponLevelToRequiredExpBase = 23,

            /// <summary> 課金タイムパラドジェムの購入単位を変更できる。 </summary>
            TicketGemBox = 24,
        }

        /// <summary>
        /// Several rows can share a type, giving one pair per fromValue under that type.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            // 種類
            public Type type;
            // 変換したい元の値
            public Int32 fromValue;
            // 変換した結果の値
            public Int32 toValue;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
