/*
 * Exposes the quest tips table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterQuestTips : MasterWrapperBase<QuestTips, QuestTips.Element, int>
	{
	}
}
