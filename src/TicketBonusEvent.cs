/*
 * Opens the medium modal in its receive mode for the given ticket bonus data. The modal gets
 * SetFinish as its callback, so the event ends when the modal reports completion.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;


namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// チケットボーナス受け取り.
    /// </summary>
    public class TicketBonusEvent : UIEvent
    {
        private LoginBonus.TicketBonusData ticketData;

        public TicketBonusEvent(int sceneBitFlag, LoginBonus.TicketBonusData data)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.ticketData = data;
        }

        public override void Execute()
        {
            ModalWindowMController modalWindowMController = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            modalWindowMController.SetHcBoxReceiveMode(this.ticketData,SetFinish);

        }
    }
}
