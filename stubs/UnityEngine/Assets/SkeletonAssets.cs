// TEMPORARY skeleton of the Assets family: move each type to its own file and fill in its members.
using System;
namespace UnityEngine
{
    public class ScriptableObject : Object { }
    public class TextAsset : Object { }
    public class AssetBundle : Object { }
    public class AssetBundleManifest : Object { }
    public struct Hash128 { }
    public static class Resources { }
    public static class Caching { }
    public class ResourceRequest : AsyncOperation { }
    public class AssetBundleRequest : AsyncOperation { }
    public class AssetBundleCreateRequest : AsyncOperation { }
    public class WWW : CustomYieldInstruction, IDisposable { public override bool keepWaiting { get { return false; } } public void Dispose() { } }
    public class WWWForm { }
}
namespace UnityEngine.SceneManagement
{
    public struct Scene { }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager { public static Scene GetActiveScene() { return new Scene(); } }
}
