/*
 * Plays the map-event dialogue of a story collection after an episode clear. Preload covers the
 * screen with an event mask and disables escape. When the collection holds a MapEvent dialogue, it
 * builds and loads the storyboard and hides it along with the common frame and quest map. Execute
 * fades the storyboard in and shows it. The completion callback given to SetupAsync fades it out,
 * restores the frame and quest map, finishes, removes the mask and enables escape. Without a
 * MapEvent dialogue, Preload finishes at once and removes the mask.
 */
using System.Collections;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ストーリー会話イベントクラス.
    /// </summary>
    public class StoryEpisodeClearEvent : UIEvent
    {
        private StoryCollection storyCollection;
        private bool isFirstTime;
        /// <summary>
        /// Added in Preload and removed on both finishing paths: the no-dialogue return and the
        /// storyboard completion callback.
        /// </summary>
        private EventMaskController eventMask;
        /// <summary>
        /// Assigned only on Preload's dialogue path; Execute uses it directly.
        /// </summary>
        private StoryboardController storyboardController;

        public StoryEpisodeClearEvent(int sceneBitFlag, StoryCollection storyCollection, bool isFirstTime)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.storyCollection = storyCollection;
            this.isFirstTime = isFirstTime;
        }

        public override void Execute()
        {
            // Reactivated here because Preload left it hidden.
            storyboardController.gameObject.SetActive(true);
            // フェードは手動でやる
            storyboardController.FadeSelf(1, 0.5f, () =>
            {
                storyboardController.Show();
            });
        }

        public override IEnumerator Preload()
        {
            // フェードアウトが終わるまでは不透明なマスクをかけておく
            eventMask = Jalsato.Service.Common.UIManager.instance.AddView("eventMask", "ep_clear") as EventMaskController;
            // Puts the mask above canvases below 9009; the storyboard canvas is later set to 9102
            // so it draws above the mask.
            eventMask.GetComponent<Canvas>().sortingOrder = 9009;
            eventMask.gameObject.SetActive(true);

            GameSceneManager.Instance.SetEnableEscapeKey(false);

            // 特にダイアログがなかったらクエストマップを表示して終了
            if (!storyCollection.ContainsDialogue(StoryCommands.DialogueType.MapEvent))
            {
                SetFinish();
                
                // consume mask
                Jalsato.Service.Common.UIManager.instance.RemoveView(eventMask);

                GameSceneManager.Instance.SetEnableEscapeKey(true);
                
                yield break;
            }


            storyboardController = Jalsato.Service.Common.UIManager.instance.AddView("Storyboard") as StoryboardController;

            // BGMを停止
            storyboardController.isBGMEnabled = false;
            // A first-time clear marks the story as not yet seen.
            storyboardController.isStorySeen = !isFirstTime;

            storyboardController.SetupAsync(storyCollection, StoryCommands.DialogueType.MapEvent, false, () =>
            {
                storyboardController.FadeSelf(0, 0.5f, () =>
                {
                    storyboardController.gameObject.SetActive(false);
                });
                // RemoveView is called right after FadeSelf starts, without waiting for the fade's
                // own callback.
                Jalsato.Service.Common.UIManager.instance.RemoveView("Storyboard");

                // QuestMap表示
                var commonFrame = Jalsato.Service.Common.UIManager.instance.GetView("commonFrame") as CommonFrameController;
                if (commonFrame != null)
                {
                    commonFrame.gameObject.SetActive(true);
                }
                
                var questMapController = Jalsato.Service.Common.UIManager.instance.AddView("questMap") as QuestMapController;
                if (questMapController != null)
                {
                    questMapController.Show();
                    questMapController.FadeSelf(1, 0.3f);
                }

                SetFinish();

                // consume mask
                Jalsato.Service.Common.UIManager.instance.RemoveView(eventMask);

                GameSceneManager.Instance.SetEnableEscapeKey(true);
            });
            // isReady is polled below, so PreloadData is started before the loop.
            storyboardController.PreloadData(StoryCommands.DialogueType.MapEvent);

            while (!storyboardController.isReady)
            {
                yield return null;
            }

            // These steps run only after isReady; Hide leaves the storyboard prepared but not
            // shown until Execute.
            storyboardController.InitializeRuntime();
            storyboardController.LoadFrame(true);
            storyboardController.Hide();
            
            storyboardController.GetComponent<Canvas>().sortingOrder = 9102;

            // フレームとクエストマップは手動で隠す
            var commonFrameController = Jalsato.Service.Common.UIManager.instance.GetView("commonFrame") as CommonFrameController;
            if (commonFrameController != null)
            {
                commonFrameController.gameObject.SetActive(false);
            }
            // The quest map is fetched with AddView here and again in the completion callback,
            // which then shows it and fades it in.
            var questmapController = Jalsato.Service.Common.UIManager.instance.AddView("questMap") as QuestMapController;
            if (questmapController != null)
            {
                questmapController.Hide();
            }


            // Preload ends at the end of the frame, after the hiding above.
            yield return new WaitForEndOfFrame();
        }
    }
}
