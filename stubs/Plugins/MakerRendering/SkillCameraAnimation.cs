// Stand-in for the maker's skill close-up camera rig: keeps its play/pause state; no animation runs.
using UnityEngine;

namespace Jalsato.Unity.Noraneco.Core
{
    public class SkillCameraAnimation : MonoBehaviour
    {
        /// <summary>The rig node the map camera is parented to during a close-up.</summary>
        public Transform setCameraParent;
        public bool isPlaying;
        bool isPause;

        public void Play() { isPlaying = true; isPause = false; }
        public void Pause() { if (isPlaying) isPause = true; }
        public void Resume() { isPause = false; }
        public void Stop() { isPlaying = false; isPause = false; }
        public bool IsPause() { return isPause; }
    }
}
