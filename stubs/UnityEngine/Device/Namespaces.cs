// Stand-in for UnityEngine.Assertions and UnityEngine.Experimental.Director: src only imports them, so each holds one small engine type to exist.
namespace UnityEngine.Assertions
{
    /// <summary>Unity's assertion class; src calls none of its checks.</summary>
    public static class Assert { }
}

namespace UnityEngine.Experimental.Director
{
    public enum PlayState { Paused, Playing }
}
