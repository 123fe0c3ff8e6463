// TEMPORARY skeleton of the Device family: move each type to its own file and fill in its members.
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
    public class AudioSource : Behaviour { }
    public class AudioListener : Behaviour { }
    public class AudioClip : Object { }
    public struct Touch { }
    public static class Random { }
    public static class Input { }
    public static class Screen { }
    public static class SleepTimeout { }
    public static class Social { }
    public static class SystemInfo { }
    public static class Handheld { }
    public static class ColorUtility { }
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
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
    public class AudioMixerGroup : Object { }
}
namespace UnityEngine.SocialPlatforms { public interface IAchievement { } }
namespace UnityEngine.Assertions { }
namespace UnityEngine.Experimental.Director { }
