/*
 * Announces that a new story difficulty is open. Preload disables escape and hides the quest map's
 * difficulty selector. CoroutineExec shows a small modal whose message highlights the hard
 * difficulty name in light yellow and waits for its OK. It then shows the selector with its entry
 * animation, removes the modal, finishes and enables escape.
 */
using System.Collections;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ストーリー難易度開放イベントクラス.
    /// </summary>
    public class StoryNewDifficultyOpenEvent : UIEvent
    {
        public StoryNewDifficultyOpenEvent(int sceneBitFlag)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            
        }

        /// <summary>
        /// The body has no yield, so this is a plain method: escape and the selector are switched
        /// off at the moment Preload is called, and base.Preload's enumerator is returned.
        /// </summary>
        public override IEnumerator Preload()
        {
            GameSceneManager.Instance.SetEnableEscapeKey(false);
            
            // イベント再生時にマップ上のモードを消しておく
            // イベント終了後に表示が戻るので ActiveにしなければOK
            var questMap = Common.UIManager.instance.GetView("questMap") as QuestMapController;
            if (questMap != null)
            {
                questMap.singleDifficultySelect.gameObject.SetActive(false);
            }
            
            return base.Preload();
        }
        
        public override void Execute()
        {
            UIEventManager.Instance.StartCoroutine(CoroutineExec());
        }
        
        private IEnumerator CoroutineExec()
        {
            bool isFinish = false;
            var modal = Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            
            string format = Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_desc_new_deifficulty_open");
            string difficultyName = Jalsato.Service.Noraneco.Master.MasterText.Localize("story_difficulty_name_hard");
            // The difficulty name is coloured first and then placed into the localized format
            // string's {0}.
            modal.SetMessageOKMode(
                Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_new_difficulty_open"),
                string.Format(format, UIUtility.AddColorTag(difficultyName, UIUtility.UIColor_LightYellow)),
                Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"),
                CommonButtonWidget.CommonButtonType.Normal,
                () =>
                {
                    isFinish = true;
                },
                () =>
                {
                }
            );

            while (!isFinish)
            {
                yield return null;
            }

            // イベント再生終了時にマップのモードを表示する
            var questMap = Common.UIManager.instance.GetView("questMap") as QuestMapController;
            if (questMap != null)
            {
                questMap.singleDifficultySelect.gameObject.SetActive(true);
                // Reactivated first so the entry animation plays on a visible object.
                questMap.singleDifficultySelect.OnEntryAnimation();
            }

            Common.UIManager.instance.RemoveView(modal);

            SetFinish();
            
            GameSceneManager.Instance.SetEnableEscapeKey(true);
        }
    }
}
