/*
 * Exposes the guild shop term table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterGuildShopTerm : MasterWrapperBase<GuildShopTerm, GuildShopTerm.Element, int>
	{
	}
}
