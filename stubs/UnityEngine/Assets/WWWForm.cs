// Stand-in for UnityEngine.WWWForm: nothing is uploaded here, so the fields added are not kept.
namespace UnityEngine
{
    public class WWWForm
    {
        public void AddField(string fieldName, int i) { }
    }
}
