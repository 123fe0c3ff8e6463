/*
 * Mission-start banner view, opened by the battle HUD to show the win condition over a pause
 * background. Entry and exit play the background and banner animations together. The banner's
 * show-idle callback goes to the caller, and when its hide-start animation ends, the caller's
 * callback runs and the view removes itself.
 */
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class BattleMissionStartController : NoranecoViewController
    {
        public BattlePauseBackgroundWidget battlePauseBackground;
        public BattleMissionStartWidget battleMissionStart;

        protected override void Awake()
        {
            this.battlePauseBackground = GetComponentInChildren<BattlePauseBackgroundWidget>();
            this.battleMissionStart = GetComponentInChildren<BattleMissionStartWidget>();
        }

        public void Init(BattleInfo battleInfo, System.Action onShowIdleEnd, System.Action onHideStartEnd)
        {
            this.battleMissionStart.Init(battleInfo);

            if (this.battleMissionStart != null)
            {
                this.battleMissionStart.onShowIdleEnd = onShowIdleEnd;

                this.battleMissionStart.onHideStartEnd = () =>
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
        /// Either widget that was not found in Awake is skipped, and the other still animates.
        /// </summary>
        public void OnEntryAnimation()
        {
            if (this.battlePauseBackground != null)
            {
                this.battlePauseBackground.OnEntryAnimation();
            }

            if (this.battleMissionStart != null)
            {
                this.battleMissionStart.OnEntryAnimation();
            }
        }

        public void OnExitAnimation()
        {
            if (this.battlePauseBackground != null)
            {
                this.battlePauseBackground.OnEixtAnimation();
            }

            if (this.battleMissionStart != null)
            {
                this.battleMissionStart.OnEixtAnimation();
            }
        }
    }
}
