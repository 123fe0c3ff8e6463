/*
 * Sends a friend request to a player id. Execute shows the communication indicator, fetches the
 * player's info and, on success, sends a request by id and name, then shows a small OK modal
 * naming the player. An Unknown error from the info fetch shows a different OK modal instead.
 * Close finishes the event and then calls the optional onClose.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// フレンド招待イベント.
    /// </summary>
    public class FriendInvitationEvent : UIEvent
    {
        private System.Action onClose;
        private int playerId;

        public FriendInvitationEvent(int sceneBitFlag, int playerId, System.Action onClose = null)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.playerId = playerId;
            this.onClose = onClose;
        }

        public override void Execute()
        {
            GameSceneManager.Instance.PlayUnderCommunication(true);


            GameDataManager.Instance.player.GetPlayerInfo(playerId, (error, info) =>
            {
                // The indicator is stopped inside the callback before either branch, so it goes
                // away whatever the result.
                GameSceneManager.Instance.StopUnderCommunication();

                if (error == ErrorCode.Ok)
                {
                    // The player id and name sent here come from the fetched info.
                    FriendManager.Instance.RequestBecomeFriendByPlayerId(info.playerId, info.name, (e) =>
                    {
                        var controll = UIManager.instance.AddView("modalWindowS", "requestFriend") as ModalWindowSController;
                        // The second localized text is a format string whose {0} is filled with
                        // the player's name.
                        controll.SetMessageOKMode(
                            Jalsato.Service.Noraneco.Master.MasterText.Localize("friend_desc_0058"),
                            string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("friend_desc_0011"), info.name),
                            Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"),
                            CommonButtonWidget.CommonButtonType.Normal,
                            Close,
                            Close
                        );
                    }, 
                    (e) =>
                    {
                        // A failed request closes the event without showing a modal.
                        Close();
                    });
                }
                else if (error == ErrorCode.Unknown)
                {
                    var controll = UIManager.instance.AddView("modalWindowS", "requestFriend") as ModalWindowSController;
                    // Both the OK action and the close action of this modal, like the one above,
                    // end the event through Close.
                    controll.SetMessageOKMode
                    (
                        Jalsato.Service.Noraneco.Master.MasterText.Localize("friend_desc_0060"),
                        Jalsato.Service.Noraneco.Master.MasterText.Localize("friend_desc_0010"),
                        Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"),
                        CommonButtonWidget.CommonButtonType.Normal,
                        Close,
                        Close
                    );
                }

            });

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
