// Stand-in for the maker's screen post-process component (colour filters, heat haze, distortion, screen capture): nothing is drawn, so a capture answers no sprite.
using System;
using System.Collections;
using UnityEngine;

namespace Jalsato.Unity.Noraneco.Presentation
{
    public class PostEffect : MonoBehaviour
    {
        public void Init() { }
        public void ChangeFilter(int number) { }
        public void ResetFilter() { }
        public void ChangeHeatHazePattern(int number) { }
        public void PlayDistortion() { }
        public void StopDistortion() { }
        public void ShownCapturedTexture() { }
        public void HiddenCapturedTexture() { }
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
