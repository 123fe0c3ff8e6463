/*
 * Drives the mission-failed banner through its Animator: ShowStart plays 0.1665 s after
 * OnEntryAnimation, and HideStart plays on OnEixtAnimation. OnShowIdleEnd and OnHideStartEnd
 * forward to optional callbacks.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class BattleMissionFailedWidget : 
    Widget
    {
        public RectTransform backGround;
        public RectTransform title;
        public UIImage shadow;
        public UIImage black;

        public bool didShowIdleEnd;
        public int loopCount;
        public Action onShowIdleEnd;
        public Action onHideStartEnd;

        public void OnEntryAnimation()
        {
            // Invoke finds showStart by its name, so renaming that method stops the show animation
            // without any compile error.
            this.Invoke("showStart", 0.1665f);
        }

        public void OnShowIdleEnd()
        {
            this.didShowIdleEnd = true;
            // Counts how many times OnShowIdleEnd has run on this instance; nothing here resets
            // it.
            this.loopCount++;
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

        private void showStart()
        {
            GetComponent<Animator>().Play("ShowStart");
        }
    }
}
