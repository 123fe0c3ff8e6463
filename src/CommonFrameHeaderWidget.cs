/*
 * Drives the top frame of the screen. Awake wraps the message rect, its text, the time-left text
 * and the item thumbnail in a UIBoostTime, and Update passes it ServerTime.now each frame.
 * ShowMessage forwards to that same object and is guarded against calls made before Awake. The
 * remaining methods place the player rank and play the show and hide animator states.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonFrameHeaderWidget : Widget
	{
		public UIText timeLeft;

		public UIText messageValue;

		public UIImage itemThumbnail;

		public RectTransform message;

		public UIButton goShop;

		public UIText hcNum;

		public RectTransform hc;

		public UIText scNum;

		public RectTransform sc;

		public RectTransform scHc;

		public UIText playerRankLabel;

		public UIGauge expGauge;

		public UIText playerName;

		public UIText playerRankNum;

		public RectTransform playerRank;

		public UIText menuButtonLabel;

		public UIText batchNum;

		public RectTransform menuButton;

		public UIText backButtonLabel;

		public RectTransform backButton;

		private const int BATCH_MAX = 99;

		public UIButton openMenu;

		public UIButton goBack;

		public RectTransform batchRect;

		private UIBoostTime boostTime;

		/// <summary>
		/// Plays ShowStart on layer 0 from time 0, restarting it even when it is already playing.
		/// </summary>
		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart", 0, 0f);
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart", 0, 0f);
		}

		private void Awake()
		{
			boostTime = new UIBoostTime(message, messageValue, timeLeft, itemThumbnail);
		}

		/// <summary>
		/// UpdateBoostTime has no null check and relies on Awake having created boostTime before
		/// the first Update.
		/// </summary>
		private void Update()
		{
			int now = ServerTime.now;
			UpdateBoostTime(now);
		}

		public void ShowMessage(bool flag)
		{
			if (boostTime != null)
			{
				boostTime.ShowMessage(flag);
			}
		}

		private void UpdateBoostTime(int now)
		{
			boostTime.Update(now);
		}

		public void SetBatchNum(int num)
		{
			batchRect.gameObject.SetActive(false);
		}

		/// <summary>
		/// With showBack the rank sits at x -557, otherwise 160 units further left at x -717; y
		/// stays 488.
		/// </summary>
		public void SetPlayerRankPos(bool showBack)
		{
			if (showBack)
			{
				playerRank.anchoredPosition = new Vector2(-557f, 488f);
			}
			else
			{
				playerRank.anchoredPosition = new Vector2(-717f, 488f);
			}
		}
	}
}
