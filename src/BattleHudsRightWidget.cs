/*
 * Shows the right-hand battle HUD counters: SetKillCount writes a number to the kill label, Init
 * resets it to "0" and refreshes the clock, and UpdateTime rereads the shared battle time on each
 * call, so it must be called repeatedly for the clock to advance.
 */
using System;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BattleHudsRightWidget : Widget
	{
		public UIText weaponItemValue;
		public RectTransform weaponItem;

		public UIText commonItemValue;
		public RectTransform commonItem;

		public UIText scItemValue;
		public RectTransform scItem;

		public UIText kIllCountValue;
		public RectTransform battleKillCountCounter;

		public UIText timeValue;
		public UIButton pause;
		public RectTransform time;

		public GameObject pointObject;

		private const int REMAINING_TIME_DIGIT = 3;

		public void SetKillCount(int count)
		{
			kIllCountValue.text = count.ToString();
		}

		public void Init()
		{
			kIllCountValue.text = "0";
			this.UpdateTime();
		}

		public void SetPauseAction(Action action)
		{
			// A null action is ignored and any existing handler is kept; a non-null action
			// replaces onUpAction.
			if (action != null) {
				pause.onUpAction = action;
				pause.EnableMultipleClicks();
				pause.EnableDoubleClicks();
			}
		}

		public void UpdateTime()
		{
			int time = BattleScene.statistics.Time;
			// Negative time displays as 0.
			if (time < 0) {
				time = 0;
			}
			timeValue.text = UIUtility.GetTimeSimpleString(time);
		}
	}
}
