
/*
 * Opens the large modal in web view mode with the information page for the current user id;
 * closing it finishes the event and then calls the optional onClose.
 */
namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ModalXLのweb表示.
    /// </summary>
    public class InformationEvent : UIEvent
    {
        private System.Action onClose;

        public InformationEvent(int sceneBitFlag, System.Action onClose = null)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.onClose = onClose;
        }

        public override void Execute()
        {
            var controll = Common.UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
            // Close is the modal's close callback and the only path in this class to SetFinish.
            controll.SetWebViewMode(
                Master.MasterText.Localize("modal_xl_title_information"),
                UIUtility.GetInformationWebURL(NoranecoMain.Instance.UserId),
                Close
            );
        }

        private void Close()
        {
            // SetFinish runs before onClose, so the callback sees the event already finished.
            SetFinish();

            if (onClose != null)
            {
                onClose();
            }
        }
    }
}
