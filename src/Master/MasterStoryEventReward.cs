/*
 * Exposes the story event reward table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterStoryEventReward :MasterWrapperBase<StoryEventReward, StoryEventReward.Element, int>
	{
	}
}
