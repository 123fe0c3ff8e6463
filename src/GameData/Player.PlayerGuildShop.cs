/*
 * Reports the player's guild shop state from the lineup returned by GetMasterGuildShopLineup,
 * which every method fetches first and treats a null result as nothing to show or buy.
 * CanBuyByIndex checks a one-based index against the lineup's item count and the indices in
 * boughtItemIndices. IsAvailable requires the lineup's term window and the player's expireAt to
 * hold at ServerTime.now.
 */
using System.Collections.Generic;
using System.Linq;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    public partial class Player
    {
        public partial class PlayerGuildShop
        {
            /// <summary>
            /// 指定したindexのアイテムが購入可能かどうかを取得する
            /// </summary>
            /// <param name="itemIndex">対象アイテムのindex([1, アイテム数])</param>
            /// <returns>購入可能ならtrue</returns>
            public bool CanBuyByIndex(int itemIndex)
            {
                var lineup = GetMasterGuildShopLineup();
                if (lineup == null)
                {
                    return false;
                }
                // Indices are one-based. With 5 items, 1 through 5 pass the range test and 0 or 6
                // fail. An index already in boughtItemIndices is refused.
                var shopItemCount = lineup.GetMasterGuildShopItemIds().Count;
                return (1 <= itemIndex && itemIndex <= shopItemCount)
                    && !boughtItemIndices.Contains(itemIndex);
            }

            /// <summary>
            /// ギルドショップのアイテム一覧を取得する
            /// </summary>
            /// <returns>アイテム一覧</returns>
            public List<GuildShopItem.Element> GetShopItems()
            {
                var element = GetMasterGuildShopLineup();
                return element == null ? null : element.GetMasterGuildShopItems();
            }

            /// <summary>
            /// 対象シーズンのギルドショップが利用可能かどうかを取得
            /// </summary>
            /// <returns>利用可能ならtrue</returns>
            public bool IsAvailable()
            {
                var lineup = GetMasterGuildShopLineup();
                if (lineup == null)
                {
                    return false;
                }
                var term = lineup.GetMasterGuildShopTerm();
                if (term == null)
                {
                    return false;
                }
                // Term times are converted to unix time so they compare with ServerTime.now. The
                // window is half-open: at now == closeAt the shop is closed, and now must also be
                // before expireAt.
                var openAt = ServerTime.UtcToUnixTime(term.openAt);
                var closeAt = ServerTime.UtcToUnixTime(term.closeAt);
                var now = ServerTime.now;
                return openAt <= now && now < closeAt && now < expireAt;
            }
        }
    }
}
