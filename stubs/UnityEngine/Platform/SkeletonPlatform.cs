// TEMPORARY skeleton of the Platform family: move each type to its own file and fill in its members.
using System;
namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
    public class ScriptableObject : Object { }
    public class AudioSource : Behaviour { }
    public class AudioListener : Behaviour { }
    public class AudioClip : Object { }
    public class TextAsset : Object { }
    public class AssetBundle : Object { }
    public class AssetBundleManifest : Object { }
    public struct Touch { }
    public struct Hash128 { }
    public static class Random { }
    public static class Resources { }
    public static class Input { }
    public static class Screen { }
    public static class SleepTimeout { }
    public static class Social { }
    public static class SystemInfo { }
    public static class Caching { }
    public static class Handheld { }
    public static class ColorUtility { }
    public class ResourceRequest : AsyncOperation { }
    public class AssetBundleRequest : AsyncOperation { }
    public class AssetBundleCreateRequest : AsyncOperation { }
    public class WWW : CustomYieldInstruction, IDisposable { public override bool keepWaiting { get { return false; } } public void Dispose() { } }
    public class WWWForm { }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27, Space = 32 }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public class SerializeField : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    public class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class AndroidJavaObject : IDisposable { public void Dispose() { } }
    public class AndroidJavaClass : AndroidJavaObject { }
    public class UnityException : Exception { }
}
namespace UnityEngine.SceneManagement
{
    public struct Scene { }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager { public static Scene GetActiveScene() { return new Scene(); } }
}
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
    public class AudioMixerGroup : Object { }
}
namespace UnityEngine.SocialPlatforms { public interface IAchievement { } }
namespace UnityEngine.Assertions { }
namespace UnityEngine.Experimental.Director { }
