/*
 * Shows the guild battle period, from the player's open time to the battle close time, and two
 * buttons that switch between the latest ranking and last week's. Init sets the starting state
 * without calling back; a press updates the buttons and then calls the matching action.
 */
using Jalsato.Service.Common;
using System;
using System.Collections;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class GuildDateWidget : Widget
	{
		public UIText scheduleValue;

		public RectTransform schedule;

		public CommonButtonWidget lastTime;

		public CommonButtonWidget latest;

		private Action onSwitchLatest;

		private Action onSwitchLastWeek;

		public void Init(GuildRankingController.RankingPeriod period, Action onSwitchLatest, Action onSwitchLastWeek)
		{
			string dateString = UIUtility.GetDateString(GameDataManager.Instance.player.guildBattle.openAt, "M月d日 H:mm");
			string dateString2 = UIUtility.GetDateString(GameDataManager.Instance.player.guildBattle.battleCloseAt, "M月d日 H:mm");
			scheduleValue.text = $"{dateString}〜{dateString2}";
			this.onSwitchLatest = onSwitchLatest;
			this.onSwitchLastWeek = onSwitchLastWeek;
			if (period == GuildRankingController.RankingPeriod.Latest)
			{
				SwitchLatest();
			}
			else
			{
				SwitchLastWeek();
			}
			lastTime.button.onUpAction = OnLastWeek;
			latest.button.onUpAction = OnLatest;
		}

		private void OnLatest()
		{
			SwitchLatest();
			if (onSwitchLatest != null)
			{
				onSwitchLatest();
			}
		}

		private void OnLastWeek()
		{
			SwitchLastWeek();
			if (onSwitchLastWeek != null)
			{
				onSwitchLastWeek();
			}
		}

		private void SwitchLatest()
		{
			StartCoroutine(CoroutineSwitch(true));
		}

		private void SwitchLastWeek()
		{
			StartCoroutine(CoroutineSwitch(false));
		}

		private IEnumerator CoroutineSwitch(bool isLatest)
		{
			// The button state changes after 0.2 s; the button for the view now shown is disabled
			// and the other is enabled.
			yield return new WaitForSeconds(0.2f);
			// Unity reports a destroyed component as null, so this check skips the update if the
			// widget was destroyed during the wait.
			if (!(this == null))
			{
				if (isLatest)
				{
					lastTime.Enable(true);
					latest.Disable(true);
				}
				else
				{
					lastTime.Disable(true);
					latest.Enable(true);
				}
			}
		}
	}
}
