// Stand-in for the platform SDK's Payment class: device id, ticket status and the purchase-alert setting.
using System;
using System.Collections.Generic;

namespace JalsatoGameLib
{
    public static class Payment
    {
        public static string getUUID() { return GameLibSettings.DeviceId; }

        /// <summary>The tickets this account holds (none unless a test completed a ticket purchase).</summary>
        public static void queryTicketStatus(Action<List<Ticket>> callback, Action<int, string> errorCallback)
        {
            callback(new List<Ticket>(Billing.Tickets));
        }

        public static void updatePurchaseAlertSetting(PurchaseAlertSetting setting, Action callback, Action<int, string> errorCallback)
        {
            Billing.AlertSetting.AlertPurchase = setting.AlertPurchase;
            callback();
        }
    }
}
