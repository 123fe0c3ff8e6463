/*
 * Shows time left until the expedition's expireAt, counted in seconds against ServerTime.now,
 * after a fixed label. At one day or more, a day count comes before hh:mm; 93,780 seconds gives
 * 1日02:03. After expiry it shows 00:00 in the negative colour.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    public class ExpeditionMapTopRightWidget : Widget
    {
		public UIText hintLabel;
		public UIButton hint;
		public UIText timeLeftValue;
		public RectTransform timeLeft;
		
		public void Init ()
		{
			UpdateTimeLeft ();
		}
		
		public void UpdateTimeLeft ()
		{
			int expireAt	= GameDataManager.Instance.player.expedition.expireAt;
			
			timeLeftValue.text = "遠征終了まで残り";

			// Only Days, Hours and Minutes are shown; seconds are dropped.
			if (expireAt > ServerTime.now) {
				System.TimeSpan temp = System.TimeSpan.FromSeconds (expireAt - ServerTime.now);

				if (temp.Days > 0) {
					timeLeftValue.text += string.Format ("{0}日", temp.Days);
				}

				timeLeftValue.text += string.Format ("{0:00}:{1:00}", temp.Hours, temp.Minutes);
			} else {
				timeLeftValue.text += string.Format ("{0:00}:{1:00}", 0, 0);
				// The colour tag wraps the whole text, label included.
				timeLeftValue.text = UIUtility.AddColorTag (timeLeftValue.text, UIUtility.NegativeColor);
			}
		}
    }
}
