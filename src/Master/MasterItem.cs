/*
 * Resolves an item id to its asset id through the object master.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterItem : MasterWrapperBase<Item, Item.Element, int>
	{
		public static int GetMasterAssetIdById(int itemId)
		{
			Item.Element element = Get(itemId);
			if (element == null)
			{

				Debug.LogError ("MasterItem : Data Not Found with itemId = " + itemId);
				// A missing item logs an error and gives 0, the same value MasterObject.GetAssetId
				// returns for a missing object.
				return 0;
			}
			return MasterObject.GetAssetId (element.masterObjectId);
		}
	}
}
