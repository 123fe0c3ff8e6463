/*
 * Mission-completed banner view at sorting order 304, above the battle HUD at 300. Awake hides the
 * frame widget. The show-idle callback is forwarded as it is, and the view removes itself from the
 * UIManager right after the caller's hide callback, once the hide-start animation ends.
 */
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class BattleMissionCompletedController : NoranecoViewController
    {
        public BattleMissionCompletedWidget battleMissionCompleted;
        public BattleFrameWidget battleFrame;

        protected override void Awake()
        {
            this.battleMissionCompleted = GetComponentInChildren<BattleMissionCompletedWidget>();
            this.battleFrame = GetComponentInChildren<BattleFrameWidget>();
            this.battleFrame.gameObject.SetActive( false );

            GetComponent<Canvas>().sortingOrder = 304;
        }

        public void Init(System.Action onShowIdleEnd, System.Action onHideStartEnd)
        {
            if (this.battleMissionCompleted != null)
            {
                // Assigned directly, so a null callback reaches the widget as null, unlike the
                // wrapped hide callback below.
                this.battleMissionCompleted.onShowIdleEnd = onShowIdleEnd;

                this.battleMissionCompleted.onHideStartEnd = () =>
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
            if (this.battleMissionCompleted != null)
            {
                this.battleMissionCompleted.OnEntryAnimation();
            }
        }

        public void OnExitAnimation()
        {
            if (this.battleMissionCompleted != null)
            {
                this.battleMissionCompleted.OnEixtAnimation();
            }
        }
    }
}
