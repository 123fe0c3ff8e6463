/*
 * Drives the pause screen background through its Animator. ShowStart plays immediately on
 * OnEntryAnimation, and HideStart plays on OnEixtAnimation. The idle-end and hide-end events set a
 * flag and forward to optional callbacks.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class BattlePauseBackgroundWidget : Widget
    {
        public UIImage baseColor;

        public RawImage screenLine;
        public RawImage   screenLineMask;
        public RectTransform     effScreenLine;
        public RawImage         dot;
        public UIImage        shadow;
        /// <summary>
        /// NonSerialized keeps the flag and callbacks out of Unity's saved data, so each instance
        /// starts with them at their defaults.
        /// </summary>
        [NonSerialized]public bool didShowIdleEnd;
        [NonSerialized]public Action onShowIdleEnd;
        [NonSerialized]public Action onHideStartEnd;

        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        public void OnShowIdleEnd()
        {
            didShowIdleEnd = true;
            if (onShowIdleEnd != null)
            {
                onShowIdleEnd();
            }
        }

        public void OnEixtAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        public void OnHideStartEnd()
        {
            if (onHideStartEnd != null)
            {
                onHideStartEnd();
            }
        }
    }
}
