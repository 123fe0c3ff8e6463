// Stand-in for the maker's screen post-process component (colour filters, heat haze, distortion, screen capture): keeps its state; nothing is drawn.
using System;
using System.Collections;
using UnityEngine;

namespace Jalsato.Unity.Noraneco.Presentation
{
    public class PostEffect : MonoBehaviour
    {
        /// <summary>The colour filter in use (0: none).</summary>
        public int filterNumber;
        public int heatHazePattern;
        public bool isDistortionPlaying;
        public bool isCapturedTextureShown;

        public void Init()
        {
            filterNumber = 0;
            heatHazePattern = 0;
            isDistortionPlaying = false;
            isCapturedTextureShown = false;
        }

        public void ChangeFilter(int number) { filterNumber = number; }
        public void ResetFilter() { filterNumber = 0; }
        public void ChangeHeatHazePattern(int number) { heatHazePattern = number; }
        public void PlayDistortion() { isDistortionPlaying = true; }
        public void StopDistortion() { isDistortionPlaying = false; }
        public void ShownCapturedTexture() { isCapturedTextureShown = true; }
        public void HiddenCapturedTexture() { isCapturedTextureShown = false; }
        public Camera GetCamera() { return GetComponent<Camera>(); }

        /// <summary>Answers at the end of the frame, as a screen capture does; nothing is rendered here, so the sprite is null.</summary>
        public void CapturedSprite(Action<Sprite> callback, int downScale, int blurCount)
        {
            StartCoroutine(Capture(callback));
        }

        IEnumerator Capture(Action<Sprite> callback)
        {
            yield return new WaitForEndOfFrame();
            if (callback != null) callback(null);
        }
    }
}
