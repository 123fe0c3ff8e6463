/*
 * Fills one event list entry for a story part ID. It loads that part's banner from its asset
 * bundle and resets the status icons so only the new icon shows. It then writes a remaining-time
 * label from the part's close time, measured against server UTC time. Weekday events count down in
 * hours or minutes, other events in days, hours or minutes.
 */
using UnityEngine;
using GameData = Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine.UI;
namespace Jalsato.Service.Noraneco
{
	public class EventQuestListItemWidget : Widget
	{
		public UIImage banner;
		public UIText timeLeft;
		public UIImage completeIcon;
		public UIImage clearIcon;
		public UIImage newIcon;
		public UIButton button;

		public int masterStoryPartId { get; private set; }

		public void Init(int masterStoryPartId)
		{
			this.masterStoryPartId = masterStoryPartId;
			// The {0:D} format writes the ID as a plain integer, so ID 1203 gives banner_s_1203
			// and the bundle name story_part_1203.
			var imageName = string.Format("banner_s_{0:D}", masterStoryPartId);
			var assetName = UIUtility.GetStoryPartAssetBundlePath(string.Format("story_part_{0:D}", masterStoryPartId));
			banner.imageName = imageName;
			banner.LoadAssetBundleImage(imageName, assetName, null);

			newIcon.enabled = true;
			clearIcon.enabled = false;
			completeIcon.enabled = false;

			var masterStoryPart = Jalsato.Service.Noraneco.Master.StoryPart.Get(masterStoryPartId);
			if (masterStoryPart != null)
			{
				var current_time = ServerTime.ToUtcDateTime();
				var end_time = ServerTime.UtcToUtcDateTime(masterStoryPart.closeAt);

				var timeSpan = end_time - current_time;

				if (masterStoryPart.type == (int)Master.StoryPart.StoryPartType.MondayEvent
					|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.TuesdayEvent
					|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.WednesdayEvent
					|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.ThursdayEvent
					|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.FridayEvent
					|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.SaturdayEvent
					|| masterStoryPart.type == (int)Master.StoryPart.StoryPartType.SundayEvent)
				{
					// Only the first non-zero unit in the chain is shown, read from the TimeSpan
					// component fields: a span of 5 h 20 m reads as 5 hours, and 0 h 40 m reads as
					// 40 minutes. If the span is under a minute or already past, no branch runs
					// and the label keeps its previous text.
					if(timeSpan.Hours > 0)
					{
						this.timeLeft.text = string.Format("あと{0}時間", timeSpan.Hours);
					}
					else if(timeSpan.Minutes > 0)
					{
						this.timeLeft.text = string.Format("あと{0}分", timeSpan.Minutes);
					}
				}
				else
				{
					if (timeSpan.Days > 0)
					{
						this.timeLeft.text = string.Format("あと{0}日", timeSpan.Days);
					}
					else if(timeSpan.Hours > 0)
					{
						this.timeLeft.text = string.Format("あと{0}時間", timeSpan.Hours);
					}
					else if(timeSpan.Minutes > 0)
					{
						this.timeLeft.text = string.Format("あと{0}分", timeSpan.Minutes);
					}
				}
			}
			else
			{
				// With no master record the label is cleared, while the icons stay in their reset
				// state.
				this.timeLeft.text = string.Empty;
			}
		}
	}
}
