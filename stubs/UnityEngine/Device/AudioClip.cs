// Stand-in for UnityEngine.AudioClip: a clip's size and rate (no sample data is kept; nothing is heard).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        /// <summary>Length in seconds: samples / frequency.</summary>
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>The engine's way to make a clip in code (asset loaders and tests use it).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }
}
