using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	/// <summary>
	/// Records of Mission keyed by int, reached only through the base wrapper's lookups.
	/// </summary>
	public class MasterMission : MasterWrapperBase<Mission, Mission.Element, int>
	{
	}
}
