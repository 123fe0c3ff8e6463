/*
 * Shows whether the expedition can be restarted and, if not, how long is left, refreshing about
 * once a second. Init draws it once, and Update then calls UpdateRestartTime whenever more than a
 * second of real time has passed since the last refresh.
 */
using Jalsato.Service.Common;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSExpeditionRestartTimeLeftWidget : Widget
	{
		public CommonButtonWidget ok;
		public UIImage footerLine;
		public UIText timeCountValue;
		public RectTransform timeCount;
		public UIText description;

		private const float updateInverval = 1.0f;
		public CommonButtonWidget restart;
		public CommonButtonWidget cancel;
		public UIText restartTimeValue;

		private float prevTime = 0.0f;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init()
		{
			UpdateRestartTime ();
		}

		void Update()
		{
			// realtimeSinceStartup ignores time scale, so the countdown keeps refreshing while the
			// game is paused or slowed.
			float currentTime = Time.realtimeSinceStartup;
			if( currentTime - prevTime > updateInverval )
			{
				prevTime = currentTime;
				UpdateRestartTime();
			}
		}

		void UpdateRestartTime()
		{
			GameData.Expedition expedition = GameDataManager.Instance.player.expedition;

			bool canRestart = GameDataManager.Instance.player.expedition.CanRestart ();
			if(canRestart)
			{
				Vector2 textPos = this.description.rectTransform.anchoredPosition;
				textPos.y = 0;
				this.description.rectTransform.anchoredPosition = textPos;
				this.timeCount.gameObject.SetActive(false);
				this.restart.Enable(false);
			}
			else
			{
				var restartAt = ServerTime.ToUtcDateTime(expedition.canRestartAt);
				var left = restartAt - ServerTime.ToUtcDateTime(ServerTime.now);
				if (left.TotalSeconds > 0) {	
					string orgTimeLeft = MasterText.Localize("ui_expedition_restart_time_left_format");
					// Only the hours and minutes parts are shown, so 1 hour 5 minutes 40 seconds
					// reads 01:05. A time already passed shows 00:00.
					string timeLeft = string.Format("{0:00}:{1:00}", left.Hours, left.Minutes);
					this.restartTimeValue.text = string.Format(orgTimeLeft, timeLeft);
				} else {
					string orgTimeLeft = MasterText.Localize("ui_expedition_restart_time_left_format");
					string timeLeft = string.Format("{0:00}:{1:00}", 0, 0);
					this.restartTimeValue.text = string.Format(orgTimeLeft, timeLeft);
				}
				Vector2 textPos = this.description.rectTransform.anchoredPosition;
				textPos.y = 67;
				this.description.rectTransform.anchoredPosition = textPos;
				this.timeCount.gameObject.SetActive(true);
				this.restart.Disable(false);
			}
		}
	}
}
