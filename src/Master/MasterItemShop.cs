/*
 * Exposes the item shop table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterItemShop : MasterWrapperBase<ItemShop, ItemShop.Element, int>
	{
	}
}
