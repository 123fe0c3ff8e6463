/*
 * Plays the reward sequence after an expedition stage clear. Preload disables the escape key and
 * preloads the treasure box for the chest type. It also pre-creates the icon-and-text widget in
 * the small modal and asks the 3D expedition map to prepare its clear animation. Execute runs
 * CoroutineExec on the event manager, which plays that animation, opens the small modal in
 * expedition-rewards mode and, when the modal closes, moves the map on to the next stage. The
 * event finishes and escape comes back once the next-stage callback fires, or at once when there
 * are no reward sets or no map view.
 */
using System.Collections;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// 遠征報酬.
    /// </summary>
    public class ExpeditionRewardsEvent : UIEvent
    {

        /// <summary>
        /// Holds an episode id: both Preload and CoroutineExec look it up with
        /// MasterStoryEpisode.Get and pass on that episode's masterStoryChapterId.
        /// </summary>
        private int masterStoryEpisodeId;
        private int masterStoryRewardId;
        private int[] masterStoryRewardSetIds;

        public ExpeditionRewardsEvent(int sceneBitFlag, int masterStoryChapterId, int masterStoryRewardId, int[] masterStoryRewardSetIds)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.masterStoryRewardId = masterStoryRewardId;
            this.masterStoryRewardSetIds = masterStoryRewardSetIds;
            this.masterStoryEpisodeId = masterStoryChapterId;
        }

        public override IEnumerator Preload()
        {
            GameSceneManager.Instance.SetEnableEscapeKey(false);

            Jalsato.Service.Noraneco.Master.StoryReward.Element masterStoryReward = Jalsato.Service.Noraneco.Master.MasterStoryReward.Get(masterStoryRewardId);

            // FullScreenTreasureBoxのプリロード
            OpenTreasureBoxController treasureBox = Jalsato.Service.Common.UIManager.instance.AddView("openTreasureBox") as OpenTreasureBoxController;
            // A chest type of Normal loads the normal box; every other chest type falls through to
            // the gold box.
            yield return treasureBox.PreloadTreasureBox(masterStoryReward.chestType == Master.StoryReward.ChestType.Normal 
                ? FullScreenTreasureBoxWidget.BoxRank.Normal
                : FullScreenTreasureBoxWidget.BoxRank.Gold);
            // Hidden after loading so the preloaded box is ready but does not show before the
            // clear animation needs it.
            treasureBox.gameObject.SetActive(false);

            // ModalWindowSのアイコンアンドテキストをプリロード
            ModalWindowSController modalWindowS = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            if (modalWindowS != null)
            {
                Common.Widget widget = modalWindowS.CreateWidget(ModalWindowSType.IconAndText);
                // Created only so the widget exists ahead of time; it stays inactive until the
                // rewards mode uses the modal.
                widget.gameObject.SetActive(false);
            }

            // 遠征マップのクリア演出を準備
            ExpeditionMap3DController expeditionMap3DController =  Jalsato.Service.Common.UIManager.instance.GetView("expeditionMap3D") as ExpeditionMap3DController;
            if (expeditionMap3DController != null)
            {
                Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode = Jalsato.Service.Noraneco.Master.MasterStoryEpisode.Get(masterStoryEpisodeId);
                expeditionMap3DController.PrepareStageClearAnimation(masterStoryEpisode.masterStoryChapterId);
            }
        }

        public override void Execute()
        {
            UIEventManager.Instance.StartCoroutine(CoroutineExec());
        }

        private IEnumerator CoroutineExec()
        {
            // With no reward sets, the event finishes at once and the escape key is enabled
            // again.
            if(this.masterStoryRewardSetIds == null || this.masterStoryRewardSetIds.Length <= 0)
            {
                SetFinish();
                GameSceneManager.Instance.SetEnableEscapeKey(true);
                yield break;
            }

            bool isFinish = false;

            Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode = Jalsato.Service.Noraneco.Master.MasterStoryEpisode.Get(masterStoryEpisodeId);

            // As in Preload, the expedition map view may not be open; the event then finishes at
            // once.
            ExpeditionMap3DController expeditionMap3DController =  Jalsato.Service.Common.UIManager.instance.GetView("expeditionMap3D") as ExpeditionMap3DController;
            if (expeditionMap3DController == null)
            {
                SetFinish();
                GameSceneManager.Instance.SetEnableEscapeKey(true);
                yield break;
            }
            // Three nested callbacks chain the sequence: clear animation, then rewards modal, then
            // next-stage transition. The coroutine resumes only through the last one.
            expeditionMap3DController.OnStageClearAnimation(masterStoryEpisode.masterStoryChapterId, this.masterStoryRewardId,
            () =>
            {
                // モーダル・ゲットプレゼントSE再生(位置は表示位置がSEを考慮している)
                ModalWindowSController modalWindowSController = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;

                NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f);


                // The modal's close callback drives the transition, and the treasure box exit is
                // triggered before the next stage is shown.
                modalWindowSController.SetExpeditionRewardsMode(this.masterStoryRewardId, this.masterStoryRewardSetIds,
                () =>
                {
                    // ExexpeditionNextFloor
                    expeditionMap3DController.OnTreasureBoxExit();
                    expeditionMap3DController.ShowNextStage(() =>
                    {
                        isFinish = true;
                    });
                });
            });

            // The wait has no timeout; the event stays open until ShowNextStage's callback sets
            // isFinish.
            while (!isFinish)
            {
                yield return null;
            }

            SetFinish();

            // Escape is re-enabled once the reward flow ends.
            GameSceneManager.Instance.SetEnableEscapeKey(true);
        }

    }
}
