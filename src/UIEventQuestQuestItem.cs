/*
 * Shows one story part as a tappable list entry with its banner and a time-left label. Init stores
 * the id, loads the banner from the part's bundle, routes taps to the caller with that id and
 * fills the label once. UpdateTimeLeft re-reads the master record and server time on every call,
 * so calling it again refreshes the label. Types 5 through 11, the same numbers keyed as day
 * labels in UIEventQuestBannerLarge, count down to the next midnight of ServerTime.ToJstDateTime's
 * time; other types count down to closeAt in UTC, and closed parts are grayed out.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.Master;
    using System;
    using UnityEngine;

    public class UIEventQuestQuestItem : MonoBehaviour
    {
        public UIImage banner;
        public UIText timeLeft;
        public UIImage timeLeftBg;
        public UIButton button;
        public UIImage loading;

        public int masterStoryPartId { get; private set; }

        public void Init(int masterStoryPartId, Action<int> onTapAction)
        {
            this.masterStoryPartId = masterStoryPartId;
            // Example: id 12 loads "list_banner_story_part_12" from the bundle for
            // "story_part_12".
            string imageName = string.Format("list_banner_story_part_{0:D}", masterStoryPartId);
            string assetBundleName = UIUtility.GetStoryPartAssetBundlePath(string.Format("story_part_{0:D}", masterStoryPartId));
            this.banner.imageName = imageName;
            this.banner.LoadAssetBundleImageWithLoading(imageName, assetBundleName, (this.loading != null) ? this.loading : null);
            // The handler reads the property when tapped and each Init replaces it, so a reused
            // item reports its newest id.
            this.button.onUpAction = () => onTapAction(this.masterStoryPartId);
            this.UpdateTimeLeft();
        }

        public void UpdateTimeLeft()
        {
            Jalsato.Service.Noraneco.Master.StoryPart.Element element = Jalsato.Service.Noraneco.Master.StoryPart.Get(this.masterStoryPartId);
            // A missing master record clears the text but leaves banner color and background as
            // they were.
            if (element != null)
            {
                if (EventQuestController.IsOpen(element, ServerTime.now))
                {
                    // The localized format receives two arguments, the count and a localized unit
                    // name.
                    string format = MasterText.Localize("event_quest_time_left_format");
                    // Open parts get a white banner, undoing the gray a previous closed state may
                    // have left on a reused item.
                    this.banner.color = Color.white;
                    // Types 5 to 11 share one calculation, time to the next midnight: at 21:30 the
                    // span is 2h30m and only the hours show as 2; at 23:40 Hours is 0 and 20
                    // minutes show. With under a minute left neither branch runs and the previous
                    // text stays; timeLeftBg is not changed in these branches.
                    if (element.type == 5)
                    {
                        DateTime now = ServerTime.ToJstDateTime(ServerTime.now);
                        // Midnight of today plus one day; AddDays also rolls over month and year
                        // ends.
                        DateTime time2 = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0).AddDays(1.0);
                        TimeSpan span = time2 - now;
                        if (span.Hours > 0)
                        {
                            this.timeLeft.text = string.Format(format, span.Hours, MasterText.Localize("time_display_hour"));
                        }
                        else if (span.Minutes > 0)
                        {
                            this.timeLeft.text = string.Format(format, span.Minutes, MasterText.Localize("time_display_minute"));
                        }
                    }
                    else if (element.type == 6)
                    {
                        DateTime time3 = ServerTime.ToJstDateTime(ServerTime.now);
                        DateTime time4 = new DateTime(time3.Year, time3.Month, time3.Day, 0, 0, 0, 0).AddDays(1.0);
                        TimeSpan span2 = time4 - time3;
                        if (span2.Hours > 0)
                        {
                            this.timeLeft.text = string.Format(format, span2.Hours, MasterText.Localize("time_display_hour"));
                        }
                        else if (span2.Minutes > 0)
                        {
                            this.timeLeft.text = string.Format(format, span2.Minutes, MasterText.Localize("time_display_minute"));
                        }
                    }
                    else if (element.type == 7)
                    {
                        DateTime time5 = ServerTime.ToJstDateTime(ServerTime.now);
                        DateTime time6 = new DateTime(time5.Year, time5.Month, time5.Day, 0, 0, 0, 0).AddDays(1.0);
                        TimeSpan span3 = time6 - time5;
                        if (span3.Hours > 0)
                        {
                            this.timeLeft.text = string.Format(format, span3.Hours, MasterText.Localize("time_display_hour"));
                        }
                        else if (span3.Minutes > 0)
                        {
                            this.timeLeft.text = string.Format(format, span3.Minutes, MasterText.Localize("time_display_minute"));
                        }
                    }
                    else if (element.type == 8)
                    {
                        DateTime time7 = ServerTime.ToJstDateTime(ServerTime.now);
                        DateTime time8 = new DateTime(time7.Year, time7.Month, time7.Day, 0, 0, 0, 0).AddDays(1.0);
                        TimeSpan span4 = time8 - time7;
                        if (span4.Hours > 0)
                        {
                            this.timeLeft.text = string.Format(format, span4.Hours, MasterText.Localize("time_display_hour"));
                        }
                        else if (span4.Minutes > 0)
                        {
                            this.timeLeft.text = string.Format(format, span4.Minutes, MasterText.Localize("time_display_minute"));
                        }
                    }
                    else if (element.type == 9)
                    {
                        DateTime time9 = ServerTime.ToJstDateTime(ServerTime.now);
                        DateTime time10 = new DateTime(time9.Year, time9.Month, time9.Day, 0, 0, 0, 0).AddDays(1.0);
                        TimeSpan span5 = time10 - time9;
                        if (span5.Hours > 0)
                        {
                            this.timeLeft.text = string.Format(format, span5.Hours, MasterText.Localize("time_display_hour"));
                        }
                        else if (span5.Minutes > 0)
                        {
                            this.timeLeft.text = string.Format(format, span5.Minutes, MasterText.Localize("time_display_minute"));
                        }
                    }
                    else if (element.type == 10)
                    {
                        DateTime time11 = ServerTime.ToJstDateTime(ServerTime.now);
                        DateTime time12 = new DateTime(time11.Year, time11.Month, time11.Day, 0, 0, 0, 0).AddDays(1.0);
                        TimeSpan span6 = time12 - time11;
                        if (span6.Hours > 0)
                        {
                            this.timeLeft.text = string.Format(format, span6.Hours, MasterText.Localize("time_display_hour"));
                        }
                        else if (span6.Minutes > 0)
                        {
                            this.timeLeft.text = string.Format(format, span6.Minutes, MasterText.Localize("time_display_minute"));
                        }
                    }
                    else if (element.type == 11)
                    {
                        DateTime time13 = ServerTime.ToJstDateTime(ServerTime.now);
                        DateTime time14 = new DateTime(time13.Year, time13.Month, time13.Day, 0, 0, 0, 0).AddDays(1.0);
                        TimeSpan span7 = time14 - time13;
                        if (span7.Hours > 0)
                        {
                            this.timeLeft.text = string.Format(format, span7.Hours, MasterText.Localize("time_display_hour"));
                        }
                        else if (span7.Minutes > 0)
                        {
                            this.timeLeft.text = string.Format(format, span7.Minutes, MasterText.Localize("time_display_minute"));
                        }
                    }
                    else
                    {
                        // Other types measure the span to closeAt, both times taken in UTC by
                        // ServerTime.
                        DateTime time15 = ServerTime.ToUtcDateTime();
                        DateTime time16 = ServerTime.UtcToUtcDateTime(element.closeAt);
                        TimeSpan span8 = time16 - time15;
                        // Under 60 days the largest nonzero unit is shown, truncated: 3 days 5
                        // hours shows 3 days, 4 hours 50 minutes shows 4 hours. At 60 days or more
                        // the label is cleared and its background hidden.
                        if (span8.TotalDays < 60.0)
                        {
                            if (span8.Days > 0)
                            {
                                this.timeLeft.text = string.Format(format, span8.Days, MasterText.Localize("time_display_day"));
                            }
                            else if (span8.Hours > 0)
                            {
                                this.timeLeft.text = string.Format(format, span8.Hours, MasterText.Localize("time_display_hour"));
                            }
                            else if (span8.Minutes > 0)
                            {
                                this.timeLeft.text = string.Format(format, span8.Minutes, MasterText.Localize("time_display_minute"));
                            }
                            // The background is shown even when no unit branch wrote text, e.g.
                            // with under a minute left.
                            this.timeLeftBg.enabled = true;
                        }
                        else
                        {
                            this.timeLeft.text = string.Empty;
                            this.timeLeftBg.enabled = false;
                        }
                    }
                }
                else
                {
                    // Closed parts get the gray banner color and keep their background as it was.
                    this.timeLeft.text = MasterText.Localize("event_quest_time_left_over");
                    this.banner.color = UIUtility.GrayoutColor;
                }
            }
            else
            {
                this.timeLeft.text = string.Empty;
            }
        }
    }
}
