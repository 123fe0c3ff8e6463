#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterFieldEffect : Jalsato.Master.MasterWrapperBase<FieldEffect, FieldEffect.Element, int>
    {
        public static string GetAssetNameById(int id)
        {
            FieldEffect.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterFieldEffect: Data Not Found with id = " + id.ToString());
                return string.Empty;
            }
            return element.assetName;
        }

        /// <summary>
        /// A duration of 0f can mean either a zero-length effect or an unknown id.
        /// </summary>
        public static float GetDurationById(int id)
        {
            FieldEffect.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterFieldEffect: Data Not Found with id = " + id.ToString());
                return 0f;
            }
            return element.duration;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
