using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	/// <summary>
	/// Records of MissionRevealCondition keyed by int, reached only through the base wrapper's
	/// lookups.
	/// </summary>
	public class MasterMissionRevealCondition : MasterWrapperBase<MissionRevealCondition, MissionRevealCondition.Element, int>
	{
	}
}
