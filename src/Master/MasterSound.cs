/*
 * Maps sound ids to asset names.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterSound : MasterWrapperBase<Sound, Sound.Element, int>
	{
		public static string GetAssetName(int id)
		{
			Sound.Element element = Get (id);
			if (element == null)
			{
				Debug.LogError ("MasterSound: Data Not Found with id = " + id);
				// Logs the missing id and returns an empty string rather than null.
				return string.Empty;
			}
			return element.assetName;
		}
	}
}
