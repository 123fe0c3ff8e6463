/*
 * Declares guild shop lineups. Each row belongs to a shop term, carries a rate and lists up to
 * eight shop item ids in fixed slots. The term is looked up on every call. The id list and the
 * resolved item list are each built on first request and then cached on the row. Both lists keep
 * slot order and skip ids that are zero or below. The item list also skips ids that the
 * GuildShopItem lookup does not find.
 */
using System;
using System.Collections.Generic;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// ギルドショップの遷移元対応テーブル.
    /// </summary>
    public class GuildShopLineup : MasterBase<GuildShopLineup, GuildShopLineup.Element, int>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;

            /** 親ギルドショップ期間id */
            public Int32 masterGuildShopTermId;

            /** 出現割合 */
            public Single rate;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId1;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId2;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId3;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId4;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId5;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId6;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId7;

            /// <summary>
            /// マスターギルドショップマスターID。
            /// </summary>
            public Int32 masterGuildShopItemId8;

            public Int32 GetKey()
            {
                return id;
            }

            /// <summary>
            /// Looks the term up on each call, without caching; an id of 0 or below returns null
            /// without any lookup.
            /// </summary>
            public GuildShopTerm.Element GetMasterGuildShopTerm()
            {
                return 0 < masterGuildShopTermId ?
                    MasterWrapperBase<GuildShopTerm, GuildShopTerm.Element, Int32>.Get(masterGuildShopTermId) :
                    null;
            }

            /// <summary>
            /// Cache for GetMasterGuildShopItemIds. It is built once, so later edits to the slot
            /// fields are not reflected.
            /// </summary>
            private List<int> itemIds;

            /// <summary>
            /// Returns the positive slot ids in slot order; for example, slots 5, 0, 7, 0, 0, 0, 0,
            /// 0 give [5, 7]. Repeated ids are kept, and every call returns the same list instance.
            /// </summary>
            public List<Int32> GetMasterGuildShopItemIds()
            {
                if (itemIds == null)
                {
                    var list = new List<Int32>();
                    AddIfExists(list, masterGuildShopItemId1);
                    AddIfExists(list, masterGuildShopItemId2);
                    AddIfExists(list, masterGuildShopItemId3);
                    AddIfExists(list, masterGuildShopItemId4);
                    AddIfExists(list, masterGuildShopItemId5);
                    AddIfExists(list, masterGuildShopItemId6);
                    AddIfExists(list, masterGuildShopItemId7);
                    AddIfExists(list, masterGuildShopItemId8);
                    itemIds = list;
                }       
                return itemIds; 
            }

            /// <summary>
            /// Overload used for the id list: adds the id itself when it is positive.
            /// </summary>
            private void AddIfExists(List<int> list, int id)
            {
                if (id > 0)
                {
                    list.Add(id);
                }
            }

            /// <summary>
            /// Cache for GetMasterGuildShopItems, separate from itemIds. It is filled once, so an
            /// item whose lookup misses on the first call stays absent from later results.
            /// </summary>
            private List<GuildShopItem.Element> items;

            /// <summary>
            /// Resolves each positive slot id to its GuildShopItem row, in slot order. The result
            /// is shorter than GetMasterGuildShopItemIds when a lookup returns null, so the two
            /// lists need not line up by index.
            /// </summary>
            public List<GuildShopItem.Element> GetMasterGuildShopItems()
            {
                if (items == null)
                {
                    var list = new List<GuildShopItem.Element>();
                    AddIfExists(list, masterGuildShopItemId1);
                    AddIfExists(list, masterGuildShopItemId2);
                    AddIfExists(list, masterGuildShopItemId3);
                    AddIfExists(list, masterGuildShopItemId4);
                    AddIfExists(list, masterGuildShopItemId5);
                    AddIfExists(list, masterGuildShopItemId6);
                    AddIfExists(list, masterGuildShopItemId7);
                    AddIfExists(list, masterGuildShopItemId8);
                    items = list;
                }
                return items;
            }

            /// <summary>
            /// Overload used for the element list; overload resolution picks it by the list's
            /// element type.
            /// </summary>
            private void AddIfExists(List<GuildShopItem.Element> list, int id)
            {
                if (id > 0)
                {
                    var e = MasterWrapperBase<GuildShopItem, GuildShopItem.Element, Int32>.Get(id);
                    // A missing row is dropped rather than added as null.
                    if (e != null)
                    {
                        list.Add(e);
                    }
                }
            }
        }
    }
}
