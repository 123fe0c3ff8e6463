// Stand-in for UnityEngine.AudioListener: the component that hears the scene (nothing is heard here).
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour { }
}
