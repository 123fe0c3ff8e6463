/*
 * Exposes the story reward table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterStoryReward :MasterWrapperBase<StoryReward, StoryReward.Element, int>
	{
	}
}
