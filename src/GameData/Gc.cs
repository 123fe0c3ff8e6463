using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// Gc.
    /// </summary>
    [System.Serializable]
    public class Gc : Resource<Gc>
    {
    }
}
