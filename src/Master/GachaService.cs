using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Service type values are stored codes. The Group variants apply the guarantee only within the
    /// target group.
    /// </summary>
    public class GachaService : MasterBase<GachaService.Element>
    {
        /// <summary>
        /// サービスの種類。
        /// </summary>
        public enum Type
        {
            None = 0,

            /// <summary> レア4確定 </summary>
            PromiseOfRare4 = 1,

            /// <summary> レア5確定 </summary>
            PromiseOfRare5 = 2,

            /// <summary> レア6確定 </summary>
            PromiseOfRare6 = 3,

            /// <summary> レア4確定(グループ) </summary>
            PromiseOfRare4Group = 4,

            /// <summary> レア5確定(グループ) </summary>
            PromiseOfRare5Group = 5,

            /// <summary> レア6確定(グループ) </summary>
            PromiseOfRare6Group = 6,
        }

        /// <summary>
        /// A per-step rate override for a gacha spec, with an extra cost in hc. The masterItemIds
        /// and masterWeaponIds fields are unparsed id strings.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /// <summary> ID </summary>
            public Int32 id;

            /// <summary> MasterGachaSpec.id </summary>
            public Int32 masterGachaSpecId;

            /// <summary> ステップ数 </summary>
            public Int32 step;

            /// <summary> 救済サービス </summary>
            public Type service;

            /// <summary> サービスの値段。 </summary>
            public Int32 hc;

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

            /// <summary> アイテム取得を保証する対象のMasterItemのid群 </summary>
            public String masterItemIds;

            /// <summary> 兵種取得を保証する対象のMasterWeaponのid群 </summary>
            public String masterWeaponIds;

            /// <summary> ガシャ結果のポップアップが出る可能性を獲得できる確率計算式の表示のための文字 </summary>
            public String buttonBalloon;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
