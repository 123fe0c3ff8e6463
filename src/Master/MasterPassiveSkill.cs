using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	/// <summary>
	/// Records of PassiveSkill keyed by int, reached only through the base wrapper's lookups.
	/// </summary>
	public class MasterPassiveSkill : MasterWrapperBase<PassiveSkill, PassiveSkill.Element, int>
	{
	}
}
