/*
 * Shows either the restart button or a countdown to when restarting is allowed, depending on
 * expedition.CanRestart. UpdateRestartTime recomputes from server time on each call, so it has to
 * be called again for the countdown to advance.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionMapBottomRightWidget : Widget
	{
		public CommonButtonWidget restart;
		public UIText restartLeftValue;
		public RectTransform restartTimeLeft;
		
		/// <summary>
		/// データセット
		/// </summary>
		public void Init ()
		{
			UpdateRestartTime ();
		}
		
		/// <summary>
		/// リスタートまでの時間表示更新
		/// </summary>
		public void UpdateRestartTime ()
		{
			Expedition expedition	= GameDataManager.Instance.player.expedition;
			bool canRestart			= expedition.CanRestart ();
			
			if (canRestart) {
				// リスタート可能
				restartTimeLeft.gameObject.SetActive (false);
				restart.gameObject.SetActive (true);
			} else {
				// リスタート時間待ち
				restartTimeLeft.gameObject.SetActive (true);
				restart.gameObject.SetActive (false);
				// Both timestamps go through ServerTime.ToUtcDateTime before subtracting. A
				// remainder of 1h 05m 30s is shown as "01:05" inside the localized format.
				DateTime restartTime	= ServerTime.ToUtcDateTime (expedition.canRestartAt);
				TimeSpan restartLeft	= (restartTime - ServerTime.ToUtcDateTime (ServerTime.now));
				
				if (restartLeft.TotalSeconds > 0.0f) {
					string textForamt		= MasterText.Localize ("ui_expedition_restart_time_left_format");
					string timeText			= string.Format ("{0:00}:{1:00}", restartLeft.Hours, restartLeft.Minutes);
					restartLeftValue.text	= string.Format (textForamt, timeText);
				} else {
					// While restart is still refused but the remainder is zero or negative, the
					// countdown reads "00:00".
					string textForamt		= MasterText.Localize ("ui_expedition_restart_time_left_format");
					string timeText			= string.Format ("{0:00}:{1:00}", 0, 0);
					restartLeftValue.text	= string.Format (textForamt, timeText);
				}
			}
		}
	}
}
