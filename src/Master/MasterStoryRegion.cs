/*
 * Exposes the story region table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterStoryRegion : MasterWrapperBase<StoryRegion, StoryRegion.Element, int>
	{
	}
}
