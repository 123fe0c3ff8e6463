/*
 * Exposes the Hit table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterHit : MasterWrapperBase<Hit, Hit.Element, int>
	{
	}
}
