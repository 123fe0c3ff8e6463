// Stand-in for UnityEngine.AnimationClip, AnimationEvent and AnimationCurve: nothing is played; no key can be set here, so a curve evaluates to 0 as an empty one does.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public float time { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public void AddEvent(AnimationEvent evt) { }
    }

    public sealed class AnimationCurve
    {
        public float Evaluate(float time) { return 0f; }
    }
}
