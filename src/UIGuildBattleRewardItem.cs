/*
 * Shows one guild-battle reward band: a rank label for startRank..endRank and up to three reward
 * slots. Init first sets the rank icon from the term id and start rank. SetupRank then leaves
 * exactly one of six rank labels visible. SetupRewards hides the slots that have no reward, and
 * SetupReward fills each slot's icon and localized description by reward category.
 */
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildBattleRewardItem : MonoBehaviour
	{
		public UIImage rank1;
		public UIImage rank2;
		public UIImage rank3;
		public UIText rankNum1;
		public UIText rankNum10;
		public UIText rankNumAll;
		public GuildRankIconWidget guildRankIconWidget;
		
		public RectTransform rewardItem1;
		public RectTransform rewardItem2;
		public RectTransform rewardItem3;
		public CommonIconWidget rewardIcon1;
		public CommonIconWidget rewardIcon2;
		public CommonIconWidget rewardIcon3;
		public UIText rewardText1;
		public UIText rewardText2;
		public UIText rewardText3;

		public void Init(GuildBattleReward.Element reward)
		{
			guildRankIconWidget.InitializeByRanking(reward.masterGuildBattleTermId, reward.startRank);
			SetupRank(reward.startRank, reward.endRank);
			SetupRewards(reward);
		}

		private void SetupRank(int start, int end)
		{
			// All six labels are hidden first so only the branch taken below turns one back on;
			// without this, a reused item would keep a label from its previous band.
			rank1.gameObject.SetActive(false);
			rank2.gameObject.SetActive(false);
			rank3.gameObject.SetActive(false);
			rankNum1.gameObject.SetActive(false);
			rankNum10.gameObject.SetActive(false);
			rankNumAll.gameObject.SetActive(false);
			
			// Single-rank bands for ranks 1, 2 and 3 use dedicated images instead of text.
			if (start == 1 && end == 1)
			{
				rank1.gameObject.SetActive(true);
			}
			else if (start == 2 && end == 2)
			{
				rank2.gameObject.SetActive(true);
			}
			else if (start == 3 && end == 3)
			{
				rank3.gameObject.SetActive(true);
			}
			else if (start == end)
			{
				// Other single ranks pick a label by digit count: rank 7 goes to rankNum1 as "7",
				// rank 15 to rankNum10 as "15". start and end both 0 also land here and show "0".
				if (start.ToString().Length == 1)
				{
					rankNum1.gameObject.SetActive(true);
					rankNum1.text = start.ToString();
				}
				else
				{
					rankNum10.gameObject.SetActive(true);
					rankNum10.text = start.ToString();
				}
			}
			else if (end != 0)
			{
				// A closed range shows both ends, e.g. start 4 and end 10 give "4〜10".
				rankNumAll.gameObject.SetActive(true);
				rankNumAll.text = string.Format("{0}〜{1}", start, end);
			}
			else
			{
				// An end of 0 marks an open band, e.g. start 101 and end 0 give "101〜".
				rankNumAll.gameObject.SetActive(true);
				rankNumAll.text = string.Format("{0}〜", start);
			}
		}
		
		private void SetupRewards(GuildBattleReward.Element reward)
		{
			// All slots are shown first and then hidden where the band has no reward, so a reused
			// item shows every slot that this band fills.
			rewardItem1.gameObject.SetActive(true);
			rewardItem2.gameObject.SetActive(true);
			rewardItem3.gameObject.SetActive(true);
			
			if (reward.category1 == GuildBattleReward.Category.None)
			{
				rewardItem1.gameObject.SetActive(false);
			}
			
			if (reward.category2 == GuildBattleReward.Category.None)
			{
				rewardItem2.gameObject.SetActive(false);
			}
			
			if (reward.category3 == GuildBattleReward.Category.None)
			{
				rewardItem3.gameObject.SetActive(false);
			}
			
			// SetupReward runs for hidden slots too; its switch has no None case, so such a slot's
			// icon and text are left untouched.
			SetupReward(rewardIcon1, rewardText1, reward.category1, reward.quantity1, reward.rewardId1);
			SetupReward(rewardIcon2, rewardText2, reward.category2, reward.quantity2, reward.rewardId2);
			SetupReward(rewardIcon3, rewardText3, reward.category3, reward.quantity3, reward.rewardId3);
		}

		/// <summary>
		/// Each case sets the icon mode and hides the icon's own number label, since the quantity
		/// appears in the description instead. The description fills one localized format with the
		/// reward name and quantity. A category without a case leaves the slot as it was.
		/// </summary>
		private void SetupReward(CommonIconWidget icon, UIText desc, GuildBattleReward.Category category, int quantity, int rewardId)
		{
			switch (category)
			{
				case GuildBattleReward.Category.Sc:
					icon.InitializeSCMode(quantity);
					icon.HideNumberLabel();
                    desc.text = string.Format(MasterText.Localize("guild_reward_desc_0001"), MasterText.Localize("sc_name"), quantity);
					break;
				
				case GuildBattleReward.Category.Hc:
					icon.InitializeHCMode(quantity);
					icon.HideNumberLabel();
                    desc.text = string.Format(MasterText.Localize("guild_reward_desc_0001"), MasterText.Localize("hc_name"), quantity);
					break;
				
				case GuildBattleReward.Category.Gc:
					icon.InitializeGCMode(quantity);
					icon.HideNumberLabel();
                    desc.text = string.Format(MasterText.Localize("guild_reward_desc_0001"), MasterText.Localize("gc_name"), quantity);
					break;
				
				// Item and Material share one path: both use rewardId as an Item master id for the
				// icon and the name.
				case GuildBattleReward.Category.Item:
				case GuildBattleReward.Category.Material:
					icon.InitializeItemMode(rewardId);
					icon.HideNumberLabel();
					var item = Item.Get(rewardId);
                    // The master name is passed through Localize, so it is used as a text key
                    // rather than shown directly.
                    desc.text = string.Format(MasterText.Localize("guild_reward_desc_0001"), MasterText.Localize(item.name), quantity);
					break;
				
				case GuildBattleReward.Category.Weapon:
					icon.InitializeWeaponMode(rewardId);
					icon.HideNumberLabel();
					var weapon = Weapon.Get(rewardId);
                    desc.text = string.Format(MasterText.Localize("guild_reward_desc_0001"), MasterText.Localize(weapon.name), quantity);
					break;
			}
		}
	}
}
