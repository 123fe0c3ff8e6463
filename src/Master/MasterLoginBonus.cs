using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	/// <summary>
	/// Records of LoginBonus keyed by int, reached only through the base wrapper's lookups.
	/// </summary>
	public class MasterLoginBonus :MasterWrapperBase<LoginBonus, LoginBonus.Element, int>
	{
	}
}
