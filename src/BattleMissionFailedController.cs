/*
 * Mission-failed banner view that exits on its own. Update watches the widget's loop count and
 * starts the exit animation the first time it reaches 1, and the ready flag keeps that from
 * repeating every frame. Removal follows the same pattern as the other mission views: the caller's
 * hide callback runs, then the view is removed.
 */
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class BattleMissionFailedController : NoranecoViewController
    {
        public BattleMissionFailedWidget battleMissionFailed;
        public BattleFrameWidget battleFrame;

        /// <summary>
        /// Set once the automatic exit has been started.
        /// </summary>
        bool ready = false;

        protected override void Awake()
        {
            this.battleMissionFailed = GetComponentInChildren<BattleMissionFailedWidget>();
            this.battleFrame = GetComponentInChildren<BattleFrameWidget>();
            // The frame widget is hidden; no sorting order is set in this view.
            this.battleFrame.gameObject.SetActive( false );
        }

        public void Init(System.Action onShowIdleEnd, System.Action onHideStartEnd)
        {
            if (this.battleMissionFailed != null)
            {
                this.battleMissionFailed.onShowIdleEnd = onShowIdleEnd;

                this.battleMissionFailed.onHideStartEnd = () =>
                {
                    if (onHideStartEnd != null)
                    {
                        onHideStartEnd();
                    }
                    UIManager.instance.RemoveView(this);
                };
            }
        }

        public void OnEntryAnimation()
        {
            if (this.battleMissionFailed != null)
            {
                this.battleMissionFailed.OnEntryAnimation();
            }
        }

        public void OnExitAnimation()
        {
            if (this.battleMissionFailed != null)
            {
                this.battleMissionFailed.OnEixtAnimation();
            }
        }

        void Update()
        {
            if (this.battleMissionFailed != null && !ready && this.battleMissionFailed.loopCount >= 1)
            {
                OnExitAnimation();
                ready = true;
            }
        }
    }
}
