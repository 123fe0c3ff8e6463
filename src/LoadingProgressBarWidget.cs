/*
 * Shows a loading gauge whose displayed percent creeps toward a target. Callers raise the target
 * with Set or AddValue, and Update adds addPercent to the shown value every interval seconds of
 * real time, never going past the target. Once a target of 100 or more is requested, the step
 * grows and the interval shrinks so the bar finishes quickly; IsFinish reports when 100 is on
 * screen.
 */
using Jalsato.Service.Common;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class LoadingProgressBarWidget : Widget
	{
		public RectTransform circle;
		public UIImage gaugeBar;
		public UIGauge gauge;
		public UIText percent; // パーセンテージの表示
		public UIText title; // タイトル表示
		public LoadingSpinnerWidget spinnerWidget;

		private int targetPercent; // 進捗
		private int currentPercent; // 表示されているパーセンテージ
		private float beginTime; // 更新が行われた時間
		private float interval;

		private int addPercent;
		private const float UPDATE_INTERVAL = 0.5f;
		private const float UPDATE_INTERVAL_FINAL = 0.0002f;
		/// <summary>
		/// Step size in final mode; with a target of 100, the display goes from 40 to 77 and then
		/// to 100, because each step is capped at the target.
		/// </summary>
		private const int EXTRA_ADD_FINAL = 37;
		private string nowLoadingText;
		private string downloadingText;

		private string currentTitleText;
		private int currentProgress;
		private int maxProgress;

		private void Awake()
		{
			gauge.minValue = 0;
			gauge.maxValue = 100;
			gauge.value = 0;
			gauge.interactable = false;

			percent.text = "0%";
			nowLoadingText = MasterText.Localize("loading_text_001");
			downloadingText = MasterText.Localize("loading_text_002");
			title.text = nowLoadingText;
			currentTitleText = nowLoadingText;

			targetPercent = 0;
			currentPercent = 0;
			interval = UPDATE_INTERVAL;
			addPercent = 1;
		}

		public void AddValue(int add)
		{
			var source = targetPercent;

			source += add;

			Set(source);
		}

		public void Set(int percent)
		{
			// Checked before clamping, so Set(150) also switches to fast final mode and then
			// targets 100.
			if (100 <= percent)
			{
				interval = UPDATE_INTERVAL_FINAL;
				addPercent = EXTRA_ADD_FINAL;
			}

			percent = percent < 0 ? 0 : percent;
			percent = percent > 100 ? 100 : percent;
			// The target only rises: with a target of 60, Set(40) leaves it at 60.
			percent = percent > targetPercent ? percent : targetPercent;

			SetTargetPercent(percent);
		}

		private void SetTargetPercent(int percent)
		{
			this.targetPercent = percent;
		}

		public bool IsFinish()
		{
			return 100 <= currentPercent;
		}

		private void SetCurrentPercent(int percent)
		{
			this.currentPercent = percent < targetPercent ? percent : targetPercent;
			gauge.value = currentPercent;
			this.percent.text = string.Format("{0}%", currentPercent);
		}

		public void ChangeTitleText(string text)
		{
			title.text = text;
		}

		public void Init(bool setDefaultText = true)
		{
			gauge.minValue = 0;
			gauge.maxValue = 100;
			gauge.value = 0;
			percent.text = "0%";

			targetPercent = 0;
			currentPercent = 0;
			addPercent = 1;

			if (setDefaultText)
			{
				title.text = nowLoadingText;
			}
			else
			{
				title.text = downloadingText;
			}

			// Stored so SetProgress rebuilds the title without stacking counters; ChangeTitleText
			// does not update it, so the next SetProgress brings this text back.
			currentTitleText = title.text;
			maxProgress = 0;
			currentProgress = 0;

			spinnerWidget.OnEntryAnimation();
		}

		public void SetProgress(int current, int max)
		{
			maxProgress = max;
			currentProgress = current;

			// For example, current 3 and max 10 give the stored title followed by " 3/10".
			title.text = currentTitleText + " " + currentProgress.ToString() + "/" + maxProgress.ToString();
		}

		private void Update()
		{
			// Uses unscaled real time, so the gauge keeps moving when Time.timeScale is 0.
			var nowTime = Time.realtimeSinceStartup;

			if (beginTime + interval < nowTime)
			{
				UpdateGauge();
				beginTime = nowTime;
			}
		}

		private void UpdateGauge()
		{
			SetCurrentPercent(currentPercent + addPercent);
		}
	}
}
