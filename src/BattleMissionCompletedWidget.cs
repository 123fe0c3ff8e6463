/*
 * Drives the mission-completed banner through its Animator. OnEntryAnimation plays ShowStart after
 * a 0.1665 s delay, and OnEixtAnimation plays HideStart. OnShowIdleEnd and OnHideStartEnd forward
 * to optional callbacks, and didShowIdleEnd records that the idle point was reached.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class BattleMissionCompletedWidget : Widget
    {
        public RectTransform background;
        public UIImage title;
        public bool didShowIdleEnd;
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
