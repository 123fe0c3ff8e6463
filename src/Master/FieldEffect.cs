/*
 * Declares the field effect master: each row names an asset and gives a duration, a movement type
 * and speed, an attack value and up to two passive skill ids, keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class FieldEffect : MasterBase<FieldEffect.Element>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** アサイン名 */
            public String assetName;
            /** 持続時間 */
            public Int32 duration;
            /** 移動タイプ */
            public Int32 movementType;
            /** 移動速度 */
            public Int32 speed;
            /** 攻撃力 */
            public Int32 attack;
            /** パッシブスキルID１ */
            public Int32 passiveSkillId1;
            /** パッシブスキルID２ */
            public Int32 passiveSkillId2;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
