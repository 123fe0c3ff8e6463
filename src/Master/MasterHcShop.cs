/*
 * Exposes the HcShop table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterHcShop : MasterWrapperBase<HcShop, HcShop.Element, int>
	{
	}
}
