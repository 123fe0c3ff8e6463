/*
 * Declares the character active skill master. Each row names a skill and gives its element code,
 * effect, motion set, up to two passive skill ids and its attack figures. Rows are keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class CharacterActiveSkill : MasterBase<CharacterActiveSkill.Element>
    {
        /// <summary>
        /// attack sits beside attackMin, attackMax and attackExponent; this class does not combine
        /// them, and it does not check element against the listed codes.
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
            /** 属性(1:火、2:水、3:機械、4:無) */
            public Int32 element;
            /** エフェクトID */
            public Int32 effectId;
            /** 追加の発動時間 */
            public Int32 additionalStartupTime;
            /** モーションセットID */
            public Int32 motionSetId;
            /** パッシブスキルID１ */
            public Int32 passiveSkillId1;
            /** パッシブスキルID２ */
            public Int32 passiveSkillId2;
            /** 攻撃力 */
            public Int32 attack;
            /** 最小攻撃力 */
            public Int32 attackMin;
            /** 最大攻撃力 */
            public Int32 attackMax;
            /** ダメージ補正係数 */
            public Single attackExponent;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
