/*
 * Exposes the home banner table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterHomeBanner : MasterWrapperBase<HomeBanner, HomeBanner.Element, int>
	{
	}
}
