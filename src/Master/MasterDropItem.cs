#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System.Collections.Generic;
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterDropItem : Jalsato.Master.MasterWrapperBase<DropItem, DropItem.Element, int>
    {
        /// <summary>
        /// A weapon slot counts only when its id is positive and its rate is above zero. For
        /// example, id 7 with rate 0 is skipped.
        /// </summary>
        public static bool TryGetMasterWeaponIds(int id, out HashSet<int> masterWeaponIds)
        {
            masterWeaponIds = null;
            DropItem.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterDropItem : Data Not Found with id = " + id.ToString());
                return false;
            }
            // The set is created only after the row is found, so a false return with a null set
            // means a missing row.
            masterWeaponIds = new HashSet<int>();
            if (element.masterWeaponId1 > 0 && element.weaponRate1 > 0f)
            {
                masterWeaponIds.Add(element.masterWeaponId1);
            }
            if (element.masterWeaponId2 > 0 && element.weaponRate2 > 0f)
            {
                masterWeaponIds.Add(element.masterWeaponId2);
            }
            if (element.masterWeaponId3 > 0 && element.weaponRate3 > 0f)
            {
                masterWeaponIds.Add(element.masterWeaponId3);
            }
            if (element.masterWeaponId4 > 0 && element.weaponRate4 > 0f)
            {
                masterWeaponIds.Add(element.masterWeaponId4);
            }
            // The return value reports whether any slot qualified, not just whether the row
            // exists.
            return masterWeaponIds.Count > 0;
        }

        /// <summary>
        /// Item slots apply the same two checks, using rate1 to rate4.
        /// </summary>
        public static bool TryGetMasterItemIds(int id, out HashSet<int> masterItemIds)
        {
            masterItemIds = null;
            DropItem.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterDropItem : Data Not Found with id = " + id.ToString());
                return false;
            }
            masterItemIds = new HashSet<int>();
            if (element.masterItemId1 > 0 && element.rate1 > 0f)
            {
                masterItemIds.Add(element.masterItemId1);
            }
            if (element.masterItemId2 > 0 && element.rate2 > 0f)
            {
                masterItemIds.Add(element.masterItemId2);
            }
            if (element.masterItemId3 > 0 && element.rate3 > 0f)
            {
                masterItemIds.Add(element.masterItemId3);
            }
            if (element.masterItemId4 > 0 && element.rate4 > 0f)
            {
                masterItemIds.Add(element.masterItemId4);
            }
            return masterItemIds.Count > 0;
        }

        /// <summary>
        /// Unlike the other two helpers, this one reads no rates. It maps each positive weapon
        /// object id to an asset id through MasterObject.GetAssetId.
        /// </summary>
        public static bool TryGetMasterWeaponAssetIds(int id, out HashSet<int> masterAssetIds)
        {
            masterAssetIds = null;
            DropItem.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterDropItem : Data Not Found with id = " + id.ToString());
                return false;
            }
            masterAssetIds = new HashSet<int>();
            if (element.weaponMasterObjectId1 > 0)
            {
                int assetId = MasterObject.GetAssetId(element.weaponMasterObjectId1);
                // Only positive asset ids are kept, so an object that maps to 0 or less adds
                // nothing.
                if (assetId > 0)
                {
                    masterAssetIds.Add(assetId);
                }
            }
            if (element.weaponMasterObjectId2 > 0)
            {
                int assetId2 = MasterObject.GetAssetId(element.weaponMasterObjectId2);
                if (assetId2 > 0)
                {
                    masterAssetIds.Add(assetId2);
                }
            }
            if (element.weaponMasterObjectId3 > 0)
            {
                int assetId3 = MasterObject.GetAssetId(element.weaponMasterObjectId3);
                if (assetId3 > 0)
                {
                    masterAssetIds.Add(assetId3);
                }
            }
            if (element.weaponMasterObjectId4 > 0)
            {
                int assetId4 = MasterObject.GetAssetId(element.weaponMasterObjectId4);
                if (assetId4 > 0)
                {
                    masterAssetIds.Add(assetId4);
                }
            }
            return masterAssetIds.Count > 0;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
