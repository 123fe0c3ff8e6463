/*
 * Declares HC shop entries. Each row gives a quantity, a price, a description, an icon, a display
 * priority and an open and close window, all keyed by id. Nothing here sorts by priority or parses
 * the window strings.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Gem Shop.
    /// </summary>
    public class HcShop : MasterBase<HcShop.Element>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** アイテム数 */
            public Int32 quantity;
            /** 価格 */
            public Int32 price;
            /** 説明 */
            public String description;
            /** イメージ元 */
            public String icon;
            /** 優先度 大きい方が左側に表示 */
            public Int32 priority;
            /** 公開日時 */
            public String openAt;
            /** 公開日時 */
            public String closeAt;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
