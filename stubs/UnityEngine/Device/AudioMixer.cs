// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup: a mixer's groups and exposed float parameters, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>Not engine API: adds a group by its path ("Master", "Master/BGM"); the group is named after the last part. Asset loaders and tests build a mixer with it.</summary>
        public AudioMixerGroup AddGroup(string path)
        {
            var group = new AudioMixerGroup(this, path);
            groups.Add(group);
            return group;
        }

        /// <summary>The groups whose path starts with subPath (so "Master" finds every group under it).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g.path.StartsWith(subPath ?? "", StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        /// <summary>False (and 0) for a name that was never set.</summary>
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        internal readonly string path;
        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }
        public AudioMixer audioMixer { get; private set; }
    }
}
