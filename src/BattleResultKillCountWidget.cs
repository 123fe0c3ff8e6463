/*
 * Shows the kill-count result. Initialize fills four tiers from masterData.border (kill
 * thresholds) and masterData.bonus (percent bonuses), grey-outs every tier, then hands
 * masterData.score to SetTotalKill. SetTotalKill tweens the shown count from 0 to the score over 2
 * s, while LitIcon, repeated every 0.2 s, lights the tiers in order. Both border and bonus need at
 * least four entries.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultKillCountWidget : Widget
	{
		public UIImage killWindow;
		public UIImage killAmountBg;
		public UIText killBonuses4;
		public UIImage killIcon4;
		public UIText killValue4;
		public UIText killBonuses3;
		public UIImage killIcon3;
		public UIText killValue3;
		public UIText killBonuses2;
		public UIImage killIcon2;
		public UIText killValue2;
		public UIText killBonuses1;
		public UIImage killIcon1;
		public UIText killValue1;
		public RectTransform kills;
		public UIText killValue;
		public RectTransform killTitle;

		private List<int> thresholdList;
		private int currentIndex;
		private int totalKillCount;

		public void Initialize(BattleScene.EvaluationData masterData)
		{
			// thresholdList is shared with LitIcon, which reads it by currentIndex.
			thresholdList = masterData.border;
			killValue1.text = string.Format ("{0}人", masterData.border [0]);
			killValue2.text = string.Format ("{0}人", masterData.border [1]);
			killValue3.text = string.Format ("{0}人", masterData.border [2]);
			killValue4.text = string.Format ("{0}人", masterData.border [3]);
			killBonuses1.text = string.Format ("+{0}%", masterData.bonus [0]);
			killBonuses2.text = string.Format ("+{0}%", masterData.bonus [1]);
			killBonuses3.text = string.Format ("+{0}%", masterData.bonus [2]);
			killBonuses4.text = string.Format ("+{0}%", masterData.bonus [3]);
			killValue.text = "0";

			killBonuses1.color = killIcon1.color = UIUtility.OpaqueDisabledColor;
			killBonuses2.color = killIcon2.color = UIUtility.OpaqueDisabledColor;
			killBonuses3.color = killIcon3.color = UIUtility.OpaqueDisabledColor;
			killBonuses4.color = killIcon4.color = UIUtility.OpaqueDisabledColor;

			SetTotalKill (masterData.score);
		}

		/// <summary>
		/// Lights tier currentIndex if the total meets its threshold; otherwise it stops. Example:
		/// thresholds 10, 20, 30, 40 and a total of 25. The first call lights tier 1, the second
		/// lights tier 2, and the third finds 30 &gt; 25 and cancels, so no later tier is lit even
		/// if its threshold is lower.
		/// </summary>
		private void LitIcon()
		{
			if (thresholdList [currentIndex] <= totalKillCount) {
				switch (currentIndex) {
				case 0: killBonuses1.color = killIcon1.color = UIUtility.EnabledColor;
					break;
				case 1: killBonuses2.color = killIcon2.color = UIUtility.EnabledColor;
					break;
				case 2: killBonuses3.color = killIcon3.color = UIUtility.EnabledColor;
					break;
				case 3: killBonuses4.color = killIcon4.color = UIUtility.EnabledColor;
					break;
				default:break;
				}
			} else {
				CancelInvoke ();
				return;
			}
			currentIndex++;
			// After the last threshold, the repeating call stops.
			if (currentIndex >= thresholdList.Count) {
				CancelInvoke ();
				return;
			}
		}
		private void setKillCount(float killCount)
		{
			// "f0" rounds the tweened float to a whole number for display.
			this.killValue.text = string.Format ("{0:f0}", killCount);
		}

		public void SetTotalKill(int killCount)
		{
			this.totalKillCount = killCount;
			LeanTween.value (this.gameObject, 0f, killCount, 2f).setOnUpdate (this.setKillCount);
			// Lighting runs on its own timer, not on the counter's value. Up to four tiers can
			// light within 0.8 s, while the number takes 2 s to reach the total.
			InvokeRepeating("LitIcon",0,0.2F);
		}
	}
}
