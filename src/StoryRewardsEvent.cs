/*
 * Shows the first-clear reward for a quest. Preload disables escape, creates a small modal keyed
 * by the reward set id with its FirstClearBonus widget, hides it, and loads effect and sound
 * bundles. Execute adds an event mask and starts CoroutineExec, which after a short delay shows
 * the modal in quest-rewards mode with a sound. It waits for the modal's callback, then removes
 * modal and mask and finishes. A set id of 0 or less, or no modal, tears down what exists and
 * finishes early.
 */
using System.Collections;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// 初回クリア報酬.
    /// </summary>
    public class StoryRewardsEvent : UIEvent
    {
        private string questName;
        private int masterStoryRewardSetId;

        private EventMaskController mask;
        /// <summary>
        /// Created in Preload and used in Execute. The view key includes the set id, so id 12 gives
        /// storyrewards12.
        /// </summary>
        private ModalWindowSController modalWindowSController;

        public StoryRewardsEvent(int sceneBitFlag, string questName, int masterStoryRewardSetId)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.questName = questName;
            this.masterStoryRewardSetId = masterStoryRewardSetId;
        }

        public override IEnumerator Preload()
        {
            GameSceneManager.Instance.SetEnableEscapeKey(false);

            modalWindowSController = Jalsato.Service.Common.UIManager.instance.AddView
                ("modalWindowS", string.Format("storyrewards{0}", masterStoryRewardSetId)) as ModalWindowSController;
            if (modalWindowSController != null)
            {
                modalWindowSController.CreateWidget(ModalWindowSType.FirstClearBonus);
                modalWindowSController.gameObject.SetActive(false);
            }
            
            string[] assets = new string[]
            {
                "ui/uiimage/effects.unity3d",
                "sounds/se/home.unity3d",
            };
            AssetLoader.LoadAssets(assets, AssetLoader.AssetType.NoBattle, false);
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
        }

        public override void Execute()
        {
            
            // The mask's key also carries the set id, as in rewards_12.
            mask = (EventMaskController)Jalsato.Service.Common.UIManager.instance.AddView("eventMask", "rewards_" + masterStoryRewardSetId);
            if (mask != null)
            {
                // The mask sits at 9009 and the modal at 9011, so the modal draws above the mask.
                mask.GetComponent<Canvas>().sortingOrder = 9009;
                mask.gameObject.SetActive(true);
            }
        
            UIEventManager.Instance.StartCoroutine(CoroutineExec());
        }
        
        private IEnumerator CoroutineExec()
        {
	        yield return new WaitForSeconds(0.2f);	// 表示開始の時間を微妙に遅らせる（自信としてはFullScreenTreasureBoxを入れる際と同等の時間）

            // A set id of 0 or less, or a missing modal, removes the mask and modal,
            // re-enables escape and finishes at once.
            if (this.masterStoryRewardSetId <= 0)
            {
                if (modalWindowSController != null) Jalsato.Service.Common.UIManager.instance.RemoveView(modalWindowSController);
                if (mask != null) Jalsato.Service.Common.UIManager.instance.RemoveView(mask);
                GameSceneManager.Instance.SetEnableEscapeKey(true);
                SetFinish();
                yield break;
            }

            if (modalWindowSController == null)
            {
                if (mask != null) Jalsato.Service.Common.UIManager.instance.RemoveView(mask);
                GameSceneManager.Instance.SetEnableEscapeKey(true);
                SetFinish();
                yield break;
            }

            modalWindowSController.GetComponent<Canvas>().sortingOrder = 9011; // 先に読み込まれる物が下に差し込まれないように設定する
            modalWindowSController.gameObject.SetActive(true);

            // モーダル・ゲットプレゼントSE再生(位置は表示位置がSEを考慮している)
            NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f);

            // Escape is enabled here, before the modal is used, not after the wait.
            GameSceneManager.Instance.SetEnableEscapeKey(true);

            bool isFinish = false;

            // The quest name and set id go to the modal, whose callback ends the wait.
            modalWindowSController.SetQuestRewardsMode(this.questName, this.masterStoryRewardSetId, () =>
            {
                isFinish = true;
            });

            while (!isFinish)
            {
                yield return null;
            }

            // 削除
            Jalsato.Service.Common.UIManager.instance.RemoveView(modalWindowSController);
            // Both views are removed before SetFinish.
            Jalsato.Service.Common.UIManager.instance.RemoveView(mask);

            SetFinish();
        }
    }
}
