/*
 * Declares the gacha item master. Each row links a gacha id to an object id or weapon id and adds
 * a group and a feature code. Rows are keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class GachaItem : MasterBase<GachaItem.Element>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            public Int32 id;

            /// <summary>
            /// Only the ids are stored; none of them is resolved to its row here.
            /// </summary>
            public Int32 masterGachaId;
            
            public Int32 masterObjectId;
            
            public Int32 masterWeaponId;

            public Int32 group;

            // 0:通常のガシャのみの出現アイテム
            // 1:ガシャが解除されれば出現するアイテム、関連する誓い達成で確定救済(初回100％取得)対象となるアイテム
            public Int32 feature;

            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
