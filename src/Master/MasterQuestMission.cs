/*
 * Exposes the quest mission table through the shared master wrapper, with int keys.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterQuestMission : MasterWrapperBase<QuestMission, QuestMission.Element, int>
	{
	}
}
