/*
 * Declares the character special attack master. Each row gives a move's name, effect and motion
 * set, its attack and poise values, a cooldown, and a buff id with a BuffTarget code saying who
 * receives the buff. Rows are keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class CharacterSpecialAttack : MasterBase<CharacterSpecialAttack, CharacterSpecialAttack.Element, int>
    {
        /// <summary>
        /// バフをかける相手
        /// </summary>
        public enum BuffTarget 
        {
            /// <summary>
            /// バフ効果なし
            /// </summary>
            None = 0,

            /// <summary>
            /// 当たった相手がいればバフかける
            /// </summary>
            HitAny = 1,

            /// <summary>
            /// 当たった相手が味方のみバフをかける
            /// </summary>
            HitFriend = 2,

            /// <summary>
            /// 当たった相手が相手のみバフをかける
            /// </summary>
            HitEnemy = 3,

            /// <summary>
            /// 自分
            /// </summary>
            Self = 4,

            /// <summary>
            /// デッキ内の仲間
            /// </summary>
            Deck = 5,
        }

        /// <summary>
        /// buffTarget is a plain Int32 meant for BuffTarget codes, and masterBuffId names a Buff
        /// row. Neither is checked here, so a value outside 0 to 5 is kept as given.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 技名称 */
            public String name;
            /** 技説明 */
            public String description;
            /** エフェクトID */
            public Int32 effectId;
            /** 追加の発動時間 */
            public Int32 additionalStartupTime;
            /** モーションセットID */
            public Int32 motionSetId;
            /** バフをかける対象 */
            public Int32 buffTarget;
            /** バフ効果 */
            public Int32 masterBuffId;
            /** 攻撃力 */
            public Int32 attack;
            /** 崩し値 */
            public Int32 poise;
            /** 再発動までの時間 */
            public Int32 cooldownTime;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
