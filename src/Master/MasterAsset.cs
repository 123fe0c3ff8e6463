#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterAsset : Jalsato.Master.MasterWrapperBase<Asset, Asset.Element, int>
    {
        /// <summary>
        /// A missing row yields 1f, the neutral value for a scale factor.
        /// </summary>
        public static float GetEffectScale(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset : Data Not Found : id: " + id);
                return 1f;
            }
            return element.effectScale;
        }

        /// <summary>
        /// A missing row yields an empty string, so callers should test the result before using it
        /// as an asset name.
        /// </summary>
        public static string GetAssetNameById(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset: Data Not Found with id = " + id);
                return string.Empty;
            }
            return element.assetName;
        }

        public static string GetReferenceNameById(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset: Data Not Found with id = " + id);
                return string.Empty;
            }
            return element.referenceName;
        }

        /// <summary>
        /// A missing row falls back to NON_FIELD_OBJECT.
        /// </summary>
        public static Asset.Type GetObjectTypeById(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset: Data Not Found with id = " + id);
                return Asset.Type.NON_FIELD_OBJECT;
            }
            return element.type;
        }

        /// <summary>
        /// IsSoldier, IsCharacter, IsStrongEnemy and IsAutoCollectItem1 pass the call to the row's
        /// own method of the same name and report false for an unknown id, so false alone does not
        /// tell a missing row from a negative answer.
        /// </summary>
        public static bool IsSoldier(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset: Data Not Found with id = " + id);
                return false;
            }
            return element.IsSoldier();
        }

        public static bool IsCharacter(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset: Data Not Found with id = " + id);
                return false;
            }
            return element.IsCharacter();
        }

        public static bool IsStrongEnemy(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset: Data Not Found with id = " + id);
                return false;
            }
            return element.IsStrongEnemy();
        }

        public static bool IsAutoCollectItem1(int id)
        {
            Asset.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterAsset: Data Not Found with id = " + id);
                return false;
            }
            return element.IsAutoCollectItem1();
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
