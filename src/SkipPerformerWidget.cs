/*
 * Wires a skip button to a callback that runs only once. Init caches the CanvasGroup found on the
 * same object.
 */
using System;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class SkipPerformerWidget : Widget
    {

        public CommonButtonWidget skipButton;
        public UnityEngine.CanvasGroup canvasGroup;

        public void Init()
        {
            canvasGroup = GetComponent<UnityEngine.CanvasGroup>();
        }

        /// <summary>
        /// A null callback leaves the button as it was. The handler clears itself after running, so
        /// further presses do nothing until SetCallback is called again.
        /// </summary>
        public void SetCallback(System.Action onSkip)
        {
            if (onSkip != null)
            {
                skipButton.button.onUpAction = () =>
                {
                    if (onSkip != null)
                    {
                        onSkip();
                    }
                    skipButton.button.onUpAction = null;
                };
            }
        }
    }
}
