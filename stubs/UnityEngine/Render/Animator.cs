// Stand-in for UnityEngine.Animator and AnimatorStateInfo: parameters kept, the played state and its time tracked (no clips exist, so a state lasts 1 second).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public struct AnimatorStateInfo
    {
        internal int fullPath, shortName;
        internal float time, len;

        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullPath || h == shortName; }
        public float normalizedTime { get { return time; } }
        public float length { get { return len; } }
    }

    public class Animator : Behaviour
    {
        /// <summary>The length every state is given, in seconds (there are no clips to measure).</summary>
        public const float StateLength = 1f;

        Dictionary<int, object> parameters = new Dictionary<int, object>();
        int stateFullHash, stateShortHash;
        bool stopped;
        // normalized time at markTime; it grows with speed from there
        float normalizedAtMark, markTime = Time.time;
        float speedValue = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool isInitialized { get { return isActiveAndEnabled; } }
        public float speed
        {
            get { return speedValue; }
            set { Mark(); speedValue = value; }
        }

        internal override Component CloneFor(GameObject go)
        {
            var a = (Animator)base.CloneFor(go);
            a.parameters = new Dictionary<int, object>(parameters);
            return a;
        }

        /// <summary>Unity's hash of a state or parameter name (CRC-32 of the text).</summary>
        public static int StringToHash(string name) { return (int)Crc32.Of(name ?? ""); }

        float Normalized { get { return normalizedAtMark + (enabled && !stopped ? (Time.time - markTime) * speedValue / StateLength : 0f); } }
        void Mark() { normalizedAtMark = Normalized; markTime = Time.time; }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int dot = stateName.LastIndexOf('.');
            stateFullHash = StringToHash(dot < 0 ? "Base Layer." + stateName : stateName);
            stateShortHash = StringToHash(dot < 0 ? stateName : stateName.Substring(dot + 1));
            Start(normalizedTime);
        }
        void Start(float normalizedTime)
        {
            stopped = false;
            normalizedAtMark = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            markTime = Time.time;
        }

        /// <summary>
        /// The layer index is ignored, so every layer reports the same single state; Unity keeps a
        /// state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPath = stateFullHash, shortName = stateShortHash, time = Normalized, len = StateLength };
        }

        /// <summary>Advances the current state by deltaTime, as a manual update does.</summary>
        public void Update(float deltaTime) { Mark(); normalizedAtMark += deltaTime * speedValue / StateLength; }
        public void Stop() { Mark(); stopped = true; }

        T Get<T>(int id) { object v; return parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { parameters[StringToHash(name)] = false; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
