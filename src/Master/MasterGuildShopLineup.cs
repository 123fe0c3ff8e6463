/*
 * Exposes the guild shop lineup table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterGuildShopLineup : MasterWrapperBase<GuildShopLineup, GuildShopLineup.Element, int>
	{
	}
}
