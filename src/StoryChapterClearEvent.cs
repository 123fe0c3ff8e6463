/*
 * Plays the chapter clear animation on the 3D quest map. Preload turns off the escape key,
 * prepares the animation and disables taps on the quest map. CoroutineExec hides the common frame,
 * plays the animation and waits for its callback, then restores the frame and map taps, finishes
 * the event and turns escape back on. Each view is looked up with GetView and skipped when absent,
 * so a missing view only drops its step.
 */
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// クエストクリアイベント.
    /// </summary>
    public class StoryChapterClearEvent : UIEvent
    {
        private int masterStoryChapterId;

        public StoryChapterClearEvent(int sceneBitFlag, int masterStoryChapterId)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.masterStoryChapterId = masterStoryChapterId;
        }

        public override IEnumerator Preload()
        {
            GameSceneManager.Instance.SetEnableEscapeKey(false);

            // 章クリアアニメーションが有効な場合
            var questMap3DController = Jalsato.Service.Common.UIManager.instance.GetView("questMap3D") as QuestMap3DController;
            if (questMap3DController != null)
            {
                questMap3DController.PrepareStageClearAnimation(masterStoryChapterId);
            }

            // クエストマップのタップを無効にする
            var questMapController = Jalsato.Service.Common.UIManager.instance.GetView("questMap") as QuestMapController;
            if (questMapController != null)
            {
                questMapController.DisableTap();
            }

            // Runs the base preload after the map views are prepared.
            yield return base.Preload();
        }

        public override void Execute()
        {
            UIEventManager.Instance.StartCoroutine(CoroutineExec());
        }

        private IEnumerator CoroutineExec()
        {
            bool isFinish = false;
            
            // 共通フレームを裏に隠す
            var commonFrameController = Jalsato.Service.Common.UIManager.instance.GetView("commonFrame") as CommonFrameController;
            if (commonFrameController != null)
            {
                commonFrameController.Disable();
            }

            // 章クリアアニメーションが有効な場合
            QuestMap3DController questMap3DController =  Jalsato.Service.Common.UIManager.instance.GetView("questMap3D") as QuestMap3DController;
            // Reward id 0 is passed because a chapter clear carries no reward here. Without the
            // 3D quest map there is nothing to show, so the event finishes at once.
            if (questMap3DController != null)
            {
                questMap3DController.OnStageClearAnimation(this.masterStoryChapterId, 0, () =>
                {
                    isFinish = true;
                });
            }
            else
            {
                isFinish = true;
            }

            // コールバック待ち
            while (!isFinish)
            {
                yield return null;
            }
            
            // 共通フレームを表示する
            if (commonFrameController != null)
            {
                commonFrameController.Enable();
            }

            // クエストマップのタップを有効に戻す
            var questMapController = Jalsato.Service.Common.UIManager.instance.GetView("questMap") as QuestMapController;
            if (questMapController != null)
            {
                questMapController.EnableTap();
            }

            SetFinish();
            // Escape is re-enabled only after SetFinish.
            GameSceneManager.Instance.SetEnableEscapeKey(true);
        }
    }
}
