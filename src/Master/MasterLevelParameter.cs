/*
 * Looks up level parameter rows by a key built from sequence and level.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterLevelParameter : MasterWrapperBase<LevelParameter, LevelParameter.Element, string>
	{
		public static LevelParameter.Element Get(string sequence, int level)
		{
			// The key is sequence, then an underscore, then level: ("atk", 3) becomes "atk_3".
			return Get(sequence + "_" + level);
		}
	}
}
