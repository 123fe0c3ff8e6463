/*
 * Exposes the guild shop item table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterGuildShopItem : MasterWrapperBase<GuildShopItem, GuildShopItem.Element, int>
	{
	}
}
