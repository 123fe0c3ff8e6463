// Stand-in for UnityEngine.AnimationClip, AnimationEvent, AnimationCurve and Keyframe: data kept; curves evaluate linearly between keys.
using System.Collections.Generic;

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
        List<AnimationEvent> eventList = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt) { eventList.Add(evt); }

        internal override Object CloneObject()
        {
            var c = (AnimationClip)ShallowClone();
            c.eventList = new List<AnimationEvent>(eventList);
            return c;
        }
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
    }

    public sealed class AnimationCurve
    {
        List<Keyframe> keyList;

        public AnimationCurve() { keyList = new List<Keyframe>(); }

        /// <summary>The value at time: linear between the surrounding keys, held flat before the first and after the last.</summary>
        public float Evaluate(float time)
        {
            if (keyList.Count == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            for (int i = 1; i < keyList.Count; i++)
            {
                var a = keyList[i - 1]; var b = keyList[i];
                if (time <= b.time) return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
            }
            return keyList[keyList.Count - 1].value;
        }

    }
}
