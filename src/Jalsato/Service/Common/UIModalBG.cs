/*
 * Modal background image that fades its colour with LeanTween and exposes the UIButton on the same
 * object, looked up on first access and cached.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Common
{
	public class UIModalBG : UIImage 
	{
        private UIButton _button;

        public UIButton button
        {
        get
        {
          if (_button == null) {
            _button = GetComponent<UIButton>();
          }
          return _button;
        }
        }
		public void FadeIn(Color targetColor, float fadeTime)
		{
			// Starting from clear makes each fade-in run from fully transparent, whatever colour
			// was shown before.
			color = Color.clear;
            LeanTween.color(transform as RectTransform, targetColor, fadeTime).setDelay(0f).setEase(LeanTweenType.linear);
		}

		public void FadeOut(float fadeTime)
		{
			var targetColor = Color.clear;

            LeanTween.color(transform as RectTransform, targetColor, fadeTime).setDelay(0f).setEase(LeanTweenType.linear);
		}
	}
}
