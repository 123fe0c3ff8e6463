/*
 * Exposes the huge boss table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterHugeBoss : MasterWrapperBase<HugeBoss, HugeBoss.Element, int>
	{
	}
}
