/*
 * Exposes the guild battle term table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterGuildBattleTerm : MasterWrapperBase<GuildBattleTerm, GuildBattleTerm.Element, int>
	{
	}
}
