/*
 * A ticket's amenity label, validity and start/end dates, with day counts computed from JST date
 * strings.
 */
using Jalsato.Service.Noraneco.GameData;
using LitJson;
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
    public class Ticket
    {
        public Ticket()
        {
        }

        public string amenityLabel { get; set; }
        public int validDays { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public bool allowNextPurchase { get; set; }

        public int GetDays(int now)
        {
            var date = ServerTime.ToJstDateTime(now);
            // Adds one to the UIUtility.GetDaysChanged count between the start date and now's JST
            // date, so a result of 0 becomes day 1.
            return UIUtility.GetDaysChanged(ServerTime.JstToUnixTime(this.startDate), ServerTime.JstToUnixTime(date)) + 1;
        }

        public int GetTotal()
        {
			int start = ServerTime.JstToUnixTime (this.startDate);
			int end = ServerTime.JstToUnixTime (this.endDate);
			int days = UIUtility.GetDaysChanged (start, end) + 1;

			// Shows the computed count as a toast only when that debug flag is on.
			if (DebugSettingData.instance.guildChatDebugLogMode) 
			{
				Toast.SharedInstance ().PopupMessage (string.Format ("Total = {0}, start = {1}, end = {2}", days, this.startDate, this.endDate), null);
			}

			return days;
        }
    }
}
