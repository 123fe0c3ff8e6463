/*
 * Shows the detail view of one event story part. Init loads its banner with a loading indicator,
 * wires the detail button, and writes the localised description and a period label. Weekday events
 * get a text built from their day of week. Other events get either their end date or a no-period
 * text, depending on how far away the close time is. OpenEventDetail opens a modal web view for
 * the part remembered by Init, so Init must run first.
 */
using System;
using UnityEngine;
using GameData = Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine.UI;
namespace Jalsato.Service.Noraneco
{
	public class EventQuestViewWidget : Widget
	{
		public UIImage questBg;
		public CommonButtonWidget openDetail;
		public UIText periodValue;
		public UIText periodLabel;
		public RectTransform period;
		public UIText descriptioin;
		public UIImage banner;
		
		private int masterStoryPartId;
		public UIImage loading;

		public void Init(int masterStoryPartId)
		{
			this.masterStoryPartId = masterStoryPartId;
			// The part ID is expected to exist in master data, since the record is used without a
			// null check.
			var masterStoryPart = Master.StoryPart.Get(masterStoryPartId);
			var imageName = string.Format("detail_banner_story_part_{0:D}", (int)masterStoryPart.id);
			var assetName = UIUtility.GetStoryPartAssetBundlePath(string.Format("story_part_{0:D}", masterStoryPart.id));
			banner.imageName = imageName;
			banner.LoadAssetBundleImageWithLoading(imageName, assetName,loading != null ? loading : null);

			openDetail.button.onUpAction = () => { OpenEventDetail(); };
			descriptioin.text = Master.MasterText.Localize(masterStoryPart.description);

			if (masterStoryPart.type == (int)Master.StoryPart.StoryPartType.MondayEvent
				|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.TuesdayEvent
				|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.WednesdayEvent
				|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.ThursdayEvent
				|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.FridayEvent
				|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.SaturdayEvent
				|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.SundayEvent)
			{
				// Monday is only a starting value: the switch covers all seven weekday types
				// accepted by the check above, so one of its cases always replaces it.
				var dayOfWeek = DayOfWeek.Monday;
				switch ((Master.StoryPart.StoryPartType)masterStoryPart.type)
				{
				case Master.StoryPart.StoryPartType.MondayEvent: dayOfWeek = DayOfWeek.Monday; break;
				case Master.StoryPart.StoryPartType.TuesdayEvent: dayOfWeek = DayOfWeek.Tuesday; break;
				case Master.StoryPart.StoryPartType.WednesdayEvent: dayOfWeek = DayOfWeek.Wednesday; break;
				case Master.StoryPart.StoryPartType.ThursdayEvent: dayOfWeek = DayOfWeek.Thursday; break;
				case Master.StoryPart.StoryPartType.FridayEvent: dayOfWeek = DayOfWeek.Friday; break;
				case Master.StoryPart.StoryPartType.SaturdayEvent: dayOfWeek = DayOfWeek.Saturday; break;
				case Master.StoryPart.StoryPartType.SundayEvent: dayOfWeek = DayOfWeek.Sunday; break;
				}

				var dayOfWeekString = UIUtility.GetDayOfWeekString(dayOfWeek);
				{
					var format = Master.MasterText.Localize("ui_daily_quest_time_left");
					// The localised format receives the same day string as both of its first two
					// arguments.
					periodValue.text = string.Format(format, dayOfWeekString, dayOfWeekString);
				}
			}
			else
			{
				var endAt = ServerTime.UtcToJstDateTime(masterStoryPart.closeAt);
				var current = ServerTime.ToJstDateTime(ServerTime.now);
				// TotalDays includes fractions, so a close time 59.5 days away still shows the end
				// date, while 60 days or more reads as having no period.
				if((endAt - current).TotalDays < 60)  // 60日以内は期間を表示
				{
					var format = Master.MasterText.Localize("ui_event_period_format");
					periodValue.text = string.Format(format, UIUtility.GetDateString2(endAt));
				}
				else  // それ以外は常設扱い
				{
					periodValue.text = Master.MasterText.Localize("ui_event_no_period");
				}
			}
		}

		public void OpenEventDetail()
		{
			var dialog = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			dialog.GetComponent<Canvas>().sortingOrder = 9011;
			dialog.SetWebViewMode("イベント詳細", UIUtility.GetEventInformationWebURL(masterStoryPartId, NoranecoMain.Instance.UserId), null);
		}
	}
}
