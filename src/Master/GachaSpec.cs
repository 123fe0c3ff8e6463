using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// The enum values are stored codes. MultipleGacha is 11, not 10.
    /// </summary>
    public class GachaSpec : MasterBase<GachaSpec, GachaSpec.Element, int>
    {
        // ガシャ１回もしくは10回
        // ガシャの申し出の単発１回もしくは引き直し1回
        public enum GachaSpecType
        {
            /// <summary> ガシャ１回 </summary>
            SingleGacha = 1,

            /// <summary> ガシャ10回 </summary>
            MultipleGacha = 11,
        }

        // 終了タイプの分岐
        // 引き直し
        // 5つ目のアイテムが☆5以下ならば
        public enum GachaServiceRepeatedlyType
        {
            /// <summary> なし </summary>
            None = 0,

            /// <summary> 単発 </summary>
            Once = 1,

            /// <summary> 引き直し </summary>
            Repeatedly = 2,
        }

        /// <summary>
        /// masterGachaId links this spec to its parent gacha row.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 親MasterGacha.id */
            public Int32 masterGachaId;
            /** 回す回数 */
            public GachaSpecType type;
            /** 必要HC */
            public Int32 hc;
            /** 引き直し */
            public GachaServiceRepeatedlyType gachaServiceRepeatedly;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
