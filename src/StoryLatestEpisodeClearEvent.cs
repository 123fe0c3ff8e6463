
/*
 * Shows a small OK modal with no title announcing that the latest episode is cleared; both modal
 * callbacks finish the event.
 */
namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// 最新話クリアイベント.
    /// </summary>
    public class StoryLatestEpisodeClearEvent : UIEvent
    {
        public StoryLatestEpisodeClearEvent(int sceneBitFlag)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            
        }
        
        public override void Execute()
        {
            var controll = Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            // With the close button hidden, the OK button is the visible way out.
            controll.headerWidget.close.gameObject.SetActive(false); 
            
            controll.SetMessageOKMode(
                string.Empty,
                Master.MasterText.Localize("modal_desc_latest_episode_clear"),
                Master.MasterText.Localize("button_label_0001"),
                CommonButtonWidget.CommonButtonType.Normal,
                () =>
                {
                    SetFinish();
                },
                () =>
                {
                    SetFinish();
                }
            );
        }
    }
}
