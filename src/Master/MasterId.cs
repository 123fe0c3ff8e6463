/*
 * Exposes the Id table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterId : MasterWrapperBase<Id, Id.Element, int>
	{
	}
}
