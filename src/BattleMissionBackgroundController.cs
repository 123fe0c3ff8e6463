/*
 * Full-screen background view for battle mission screens, drawn at sorting order 302. Init wraps
 * the two callbacks so a null one is skipped. When the hide-start animation ends, the view runs
 * the caller's callback and then removes itself from the UIManager.
 */
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class BattleMissionBackgroundController : NoranecoViewController
    {
        public BattlePauseBackgroundWidget background;

        UIModalBG bg;

        protected override void Awake()
        {
            this.background = GetComponentInChildren<BattlePauseBackgroundWidget>();

            GetComponent<Canvas>().sortingOrder = 302;
        }

        public void Init(System.Action onShowIdleEnd, System.Action onHideStartEnd)
        {
            if (this.background != null)
            {
                this.background.onShowIdleEnd = () =>
                {
                    if (onShowIdleEnd != null)
                    {
                        onShowIdleEnd();
                    }
                };
                this.background.onHideStartEnd = () =>
                {
                    if (onHideStartEnd != null)
                    {
                        onHideStartEnd();
                    }
                    UIManager.instance.RemoveView(this);
                };
            }
        }

        /// <summary>
        /// Both animation calls do nothing if the background widget was not found in Awake.
        /// </summary>
        public void OnEntryAnimation()
        {
            if (this.background != null)
            {
                this.background.OnEntryAnimation();
            }
        }

        public void OnExitAnimation()
        {
            if (this.background != null)
            {
                this.background.OnEixtAnimation();
            }
        }
    }
}
