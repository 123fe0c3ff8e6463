// Stand-in for UnityEngine.AudioSource: keeps its settings and a play position that follows the frame clock; nothing is heard.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioSource : Behaviour
    {
        AudioClip clipValue;
        float volumeValue = 1f;
        bool playing;      // started (or paused) and not stopped or finished
        bool paused;
        float startClock;  // the clock reading at which position 0 played
        float position;    // the position while not running
        float oneShotEnd = -1f;

        // Audio runs in real time, not scaled time.
        static float Now { get { return Time.unscaledTime; } }

        public AudioClip clip
        {
            get { return clipValue; }
            set { if (!ReferenceEquals(clipValue, value)) { Stop(); clipValue = value; } }
        }
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public int priority { get; set; } = 128;
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play until Stop or Pause, or until a clip that does not loop has run out; also while a one-shot runs.</summary>
        public bool isPlaying
        {
            get
            {
                Settle();
                return (playing && !paused && clipValue != null) || Now < oneShotEnd;
            }
        }

        /// <summary>Play position in seconds.</summary>
        public float time
        {
            get
            {
                Settle();
                if (clipValue == null) return 0f;
                if (!playing || paused) return position;
                float t = Mathf.Max(0f, Now - startClock);
                return loop && clipValue.length > 0f ? t % clipValue.length : t;
            }
            set
            {
                float t = clipValue == null ? 0f : Mathf.Clamp(value, 0f, clipValue.length);
                if (playing && !paused) startClock = Now - t; else position = t;
            }
        }

        public int timeSamples
        {
            get { return clipValue == null ? 0 : (int)(time * clipValue.frequency); }
            set { if (clipValue != null && clipValue.frequency > 0) time = (float)value / clipValue.frequency; }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            float from = playing && !paused ? 0f : position;
            startClock = Now + delay - from;
            playing = true;
            paused = false;
            position = 0f;
        }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Now + clip.length);
        }
        public void Stop()
        {
            playing = paused = false;
            position = 0f;
            oneShotEnd = -1f;
        }
        public void Pause()
        {
            if (!playing || paused) return;
            position = time;
            paused = true;
        }
        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startClock = Now - position;
            position = 0f;
        }

        // A clip that does not loop stops at its end and rewinds, as the engine does.
        void Settle()
        {
            if (playing && !paused && !loop && clipValue != null && Now - startClock >= clipValue.length)
            {
                playing = false;
                position = 0f;
            }
        }
    }
}
