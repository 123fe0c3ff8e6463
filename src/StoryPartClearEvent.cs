/*
 * Shows the map clear display for a story part. Preload disables escape and loads the part's asset
 * bundle, waiting each frame for AssetLoader. CoroutineExec asks the quest map to show the clear
 * for the part id, waits for its callback, then finishes and re-enables escape. Without a quest
 * map view it finishes at once.
 */
using System.Collections;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// マップクリア表示イベント
    /// </summary>
    public class StoryPartClearEvent : UIEvent
    {
        private Jalsato.Service.Noraneco.Master.StoryPart.Element masterStoryPart;

        public StoryPartClearEvent(Jalsato.Service.Noraneco.Master.StoryPart.Element masterStoryPart, int sceneBitFlag)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.masterStoryPart = masterStoryPart;
        }

        public override IEnumerator Preload()
        {
            GameSceneManager.Instance.SetEnableEscapeKey(false);

            // The part id is formatted as plain decimal, so id 3 gives story_part_3.
            string[] assets = new string[]
            {
                UIUtility.GetStoryPartClearAssetBundlePath(string.Format("story_part_{0:D}", masterStoryPart.id)),
            };

            AssetLoader.LoadAssets(assets, AssetLoader.AssetType.NoBattle, false);
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
        }

        public override void Execute()
        {
            UIEventManager.Instance.StartCoroutine(CoroutineExec());
        }

        private IEnumerator CoroutineExec()
        {
            bool isFinish = false;
            
            QuestMapController questMap = Jalsato.Service.Common.UIManager.instance.GetView("questMap") as QuestMapController;
            if (questMap != null)
            {
                questMap.ShowMapClear(masterStoryPart.id, () =>
                {
                    isFinish = true;
                });
            }
            else
            {
                isFinish = true;
            }

            // Polls each frame until ShowMapClear's callback or the no-map branch sets isFinish.
            while (!isFinish)
            {
                yield return null;
            }

            SetFinish();
            GameSceneManager.Instance.SetEnableEscapeKey(true);
        }
    }
}
