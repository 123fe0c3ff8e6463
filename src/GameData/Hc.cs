using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// 課金石
    /// </summary>
    [System.Serializable]
    public class Hc : Resource<Hc>
    {
    }
}
