/*
 * Declares guild shop items: each row sells quantity units of the thing named by category and
 * itemId, for buyGc guild coins.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Guild Shop.
    /// </summary>
    public class GuildShopItem : MasterBase<GuildShopItem.Element>
    {
        /// <summary>
        /// Item 3, Weapon 4 and Material 6 use the same numbers as GuildBattleReward.Category. The
        /// row's category field is a plain Int32.
        /// </summary>
        public enum Category
        {
            Item = 3,
            Weapon = 4,
            Character = 5,
            Material = 6,
        }

        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** アイテム */
            public Int32 category;
            /** カテゴリ固有ID */
            public Int32 itemId;
            /** 販売数量 */
            public Int32 quantity;
            /** 購入ギルドコイン */
            public Int32 buyGc;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
