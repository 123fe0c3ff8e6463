/*
 * Fills a large story part banner: it loads the banner image from the part's asset bundle and
 * writes the period text. Parts whose type matches one of the seven day event types show that
 * type's day label from 00:00 to 23:59; any other type shows the month, day, hour and minute
 * parsed from closeAt.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.Master;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIEventQuestBannerLarge : MonoBehaviour
    {
        public RectTransform rectTransform;
        public UIImage banner;
        public UIText period;
        public UIButton button;
        /// <summary>
        /// Maps type numbers 5 through 11 to day labels; it is built in Awake, so Init must not run
        /// before Awake.
        /// </summary>
        private Dictionary<int, string> dayOfWeekTable;

        private void Awake()
        {
            this.dayOfWeekTable = new Dictionary<int, string> { { 
                5,
                "月曜"
            }, { 
                6,
                "火曜"
            }, { 
                7,
                "水曜"
            }, { 
                8,
                "木曜"
            }, { 
                9,
                "金曜"
            }, { 
                10,
                "土曜"
            }, { 
                11,
                "日曜"
            } };
        }

        public void Init(StoryPart.Element masterStoryPart)
        {
            // Image name and bundle path both embed the part id, e.g. id 12 gives image
            // "banner_l_12" inside the bundle for "story_part_12".
            string imageName = string.Format("banner_l_{0:D}", masterStoryPart.id);
            string assetBundleName = UIUtility.GetStoryPartAssetBundlePath(string.Format("story_part_{0:D}", masterStoryPart.id));
            this.banner.imageName = imageName;
            this.banner.LoadAssetBundleImage(imageName, assetBundleName, null);
            // Each day branch looks the type up in dayOfWeekTable, so the StoryPartType day values
            // must be keys of that table or the indexer throws; the label fills both placeholders
            // of the format.
            if (masterStoryPart.type == (int)StoryPart.StoryPartType.MondayEvent)
            {
                string dayOfWeek = this.dayOfWeekTable[masterStoryPart.type];
                this.period.text = string.Format("{0}00:00〜{1}23:59", dayOfWeek, dayOfWeek);
            }
            else if (masterStoryPart.type == (int)StoryPart.StoryPartType.TuesdayEvent)
            {
                string dayOfWeek = this.dayOfWeekTable[masterStoryPart.type];
                this.period.text = string.Format("{0}00:00〜{1}23:59", dayOfWeek, dayOfWeek);
            }
            else if (masterStoryPart.type == (int)StoryPart.StoryPartType.WednesdayEvent)
            {
                string dayOfWeek = this.dayOfWeekTable[masterStoryPart.type];
                this.period.text = string.Format("{0}00:00〜{1}23:59", dayOfWeek, dayOfWeek);
            }
            else if (masterStoryPart.type == (int)StoryPart.StoryPartType.ThursdayEvent)
            {
                string dayOfWeek = this.dayOfWeekTable[masterStoryPart.type];
                this.period.text = string.Format("{0}00:00〜{1}23:59", dayOfWeek, dayOfWeek);
            }
            else if (masterStoryPart.type == (int)StoryPart.StoryPartType.FridayEvent)
            {
                string dayOfWeek = this.dayOfWeekTable[masterStoryPart.type];
                this.period.text = string.Format("{0}00:00〜{1}23:59", dayOfWeek, dayOfWeek);
            }
            else if (masterStoryPart.type == (int)StoryPart.StoryPartType.SaturdayEvent)
            {
                string dayOfWeek = this.dayOfWeekTable[masterStoryPart.type];
                this.period.text = string.Format("{0}00:00〜{1}23:59", dayOfWeek, dayOfWeek);
            }
            else if (masterStoryPart.type == (int)StoryPart.StoryPartType.SundayEvent)
            {
                string dayOfWeek = this.dayOfWeekTable[masterStoryPart.type];
                this.period.text = string.Format("{0}00:00〜{1}23:59", dayOfWeek, dayOfWeek);
            }
            else
            {
                // closeAt must parse with DateTime.Parse in the current culture or this throws
                // FormatException; no time zone conversion is applied here, and hour and minute
                // are zero-padded, e.g. 9:05 shows as 09:05.
                DateTime time = DateTime.Parse(masterStoryPart.closeAt);
                this.period.text = string.Format("{0}月{1}日{2:00}:{3:00}まで", new object[] { time.Month, time.Day, time.Hour, time.Minute });
            }
        }
    }
}
