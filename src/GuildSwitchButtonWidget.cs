/*
 * Two-tab toggle between a top 50 ranking and a ranking around the player. Init shows both tabs
 * for guild members, but shows only the top 50 marker for non-members, moved to the lower slot.
 * For members it then highlights the requested tab. A tab press highlights its tab and then calls
 * the matching callback passed to Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GuildSwitchButtonWidget : Widget
    {
		public UIText onTop50Label;
		public UIImage onTop50;
		public UIText switchTop50Label;
		public UIButton switchTop50;
		public UIText onMyGuildLabel;
		public UIImage onMyGuild;
		public UIText switchMyGuildLabel;
		public UIButton switchMyGuild;
		public UIFriendTab top50Tab;
		public UIFriendTab nearTab;

		/// <summary>
		/// Callbacks supplied by Init and invoked after the tab highlight changes; either may be
		/// null.
		/// </summary>
		Action onSwitchTop50;
		Action onSwitchAround;
		public GuildSwitchButtonWidget()
		{ }
		public void Init(GuildRankingController.RankingType type, Action onSwitchTop50, Action onSwitchAround)
		{
			var flag = GameDataManager.Instance.player.IsMemberOfGuild();

			SetLayout(flag);
			// Non-members are forced to Top50 here, though the initial highlight below is applied
			// only to members.
			type = flag ? type : GuildRankingController.RankingType.Top50;
			this.onSwitchTop50 = onSwitchTop50;
			this.onSwitchAround = onSwitchAround;

			// Both tabs route their presses to OnTop50 and OnNear.
			this.top50Tab.Init(0, OnTop50);
			this.nearTab.Init(0, OnNear);

			if(flag)
			{
				if(type == GuildRankingController.RankingType.Top50)
				{
					SwitchTop50();
				}
				else
				{
					SwitchNear();
				}
			}
		}

		void SetLayout(bool isJoin)
		{
			if(isJoin)
			{
				this.onTop50.gameObject.SetActive(true);
				this.switchTop50.gameObject.SetActive(true);
				this.onMyGuild.gameObject.SetActive(true);
				this.switchMyGuild.gameObject.SetActive(true);
				// The member layout places the top 50 controls at y 183 and the guild controls at
				// y 274.
				this.onTop50.rectTransform.anchoredPosition = new Vector2(634f, 183f);
				this.switchTop50.GetComponent<RectTransform>().anchoredPosition = new Vector2(621f, 183f);
				this.onMyGuild.rectTransform.anchoredPosition = new Vector2(634f, 274f);
				this.switchMyGuild.GetComponent<RectTransform>().anchoredPosition = new Vector2(621f, 274f);

			}
			else
			{
				this.onTop50.gameObject.SetActive(true);
				this.switchTop50.gameObject.SetActive(false);
				this.onMyGuild.gameObject.SetActive(false);
				this.switchMyGuild.gameObject.SetActive(false);
				// Without a guild, the lone top 50 marker takes the y 274 position.
				this.onTop50.rectTransform.anchoredPosition = new Vector2(634f, 274f);
				this.switchTop50.GetComponent<RectTransform>().anchoredPosition = new Vector2(621f, 274f);
			}
		}
		/// <summary>
		/// Highlights the tab first and then notifies the owner.
		/// </summary>
		void OnTop50()
		{
			SwitchTop50();
			if(onSwitchTop50 != null)
			{
				onSwitchTop50();
			}
		}
		void SwitchTop50()
		{
			top50Tab.Switch(true);
			nearTab.Switch(false);
		}

		void OnNear()
		{
			SwitchNear();
			if(onSwitchAround != null)
			{
				onSwitchAround();
			}

		}
		void SwitchNear()
		{
			top50Tab.Switch(false);
			nearTab.Switch(true);
		}
    }
}
