/*
 * Coordinates the expedition map's overlay widgets. It swaps the bottom-right panel with a stage
 * detail panel, shows or fades the level selector, refreshes the countdown displays, and runs a
 * registered callback on a timer from its update loop.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class ExpeditionMapController : NoranecoViewController
    {
        public ExpeditionMapTopLeftWidget topLeftWidet;
        public ExpeditionMapTopRightWidget topRightWidet;
        public ExpeditionMapBottomRightWidget bottomRightWidet;
        public ExpeditionStageDetailWidget stageDetailWidet;
        
        public ExpeditionMapController()
        {
        }

        /// <summary>
        /// Real time of the last callback tick; starting at 0 means the first tick comes once the
        /// app has run for over 10 seconds.
        /// </summary>
        float prevTime = 0f;
        Action timeAction = null;
        public void SetOnTimeAction(Action action)
        {
            timeAction = action;
        }

        public void Init()
        {
            stageDetailWidet.gameObject.SetActive(false);

            // The level selector stays hidden until ShowLevelSelector is called.
            topLeftWidet.lvSelect.gameObject.SetActive(false);
            topRightWidet.Init();
            bottomRightWidet.Init();
        }

        public void Refresh()
        {
            topRightWidet.UpdateTimeLeft();
            bottomRightWidet.UpdateRestartTime();
        }

        // ステージ詳細
        public void ShowStageDetail(int masterStoryEpisodeId)
        {
            // The detail panel and the bottom-right panel are shown one at a time; HideStageDetail
            // reverses this swap.
            bottomRightWidet.gameObject.SetActive(false);
            stageDetailWidet.gameObject.SetActive(true);

            stageDetailWidet.Initialize(masterStoryEpisodeId);
        }

        public void HideStageDetail()
        {
            stageDetailWidet.gameObject.SetActive(false);
            bottomRightWidet.gameObject.SetActive(true);
        }

        // 難易度変更
        public void ShowLevelSelector(int masterStoryPartId, Action<int> onLevelCange)
        {
            topLeftWidet.lvSelect.gameObject.SetActive(true);
            topLeftWidet.InitLevelSelector(masterStoryPartId, onLevelCange);
        }

        public void SetLevelSelectorVisible(bool flag)
        {
            // Hides through alpha instead of deactivating the object, and stops raycast blocking
            // so the invisible selector takes no taps.
            topLeftWidet.lvSelect.alpha = flag ? 1 : 0;
            topLeftWidet.lvSelect.blocksRaycasts = flag;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            var time = UnityEngine.Time.realtimeSinceStartup;
            // Fires at most once per 10 seconds of real time: with prevTime at 10.5, the next call
            // comes once time passes 20.5. prevTime advances even when no action is set.
            if (time - prevTime > 10)
            {
                if (timeAction != null)
                {
                    timeAction();
                }
                prevTime = time;
            }
        }
    }
}
