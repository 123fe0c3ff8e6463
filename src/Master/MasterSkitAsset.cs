/*
 * Maps skit asset ids to asset names.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterSkitAsset : MasterWrapperBase<SkitAsset, SkitAsset.Element, int>
	{
		public static string GetAssetName(int id)
		{
			SkitAsset.Element element = Get (id);
			if (element == null)
			{
				// A missing id returns an empty string without logging, unlike MasterSound.
				return string.Empty;
			}
			return element.assetName;
		}
	}
}
