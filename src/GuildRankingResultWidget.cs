/*
 * Fills a guild battle result panel from one GuildBattleResult. Init sets the guild name and turns
 * on a particle effect when the rank improved. It then looks up the reward master row by the
 * result's reward id and hands it to the rank icon, the rank display and up to three reward slots.
 * SetRanking and SetRewards set every element they own on each call, so the same panel can be
 * refilled. The entry and exit animations use the Animator cached in Awake, so Awake must have run
 * before either is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class GuildRankingResultWidget : Widget
    {
        #region Widget
        public UIImage bg;
        public RectTransform rewardItem3;
        public RectTransform rewardItem2;
        public UIText itemNameAndNum;
        public CommonIconWidget rewardIcon;
        public RectTransform rewardItem1;
        public UIImage line;
        public UIText description;
        public UIText rankNumLabel;
        public UIText rankNumDigit10000;
        public UIText rankNumDigit1000;
        public UIText rankNumDigit100;
        public UIText rankNumDigit10;
        public UIText rankNumDigit1;
        public UIImage rankNum3;
        public UIImage rankNum2;
        public UIImage rankNum1;
        public RectTransform rankNum;
        public GuildRankIconWidget rankIcon;
        public UIText guildName;
        #endregion

        /// <summary>
        /// Cached once in Awake; both animation methods depend on it being set.
        /// </summary>
        private Animator animator;

        public RawImage particleRankEffect;

        public CommonIconWidget rewardIcon1;
        public CommonIconWidget rewardIcon2;
        public CommonIconWidget rewardIcon3;

        public UIText rewardText1;
        public UIText rewardText2;
        public UIText rewardText3;

        private void Awake()
        {
            this.animator = GetComponent<Animator>();
        }

        public void OnEntryAnimation()
        {
            // Plays state "ShowStart" on layer 0 from normalized time 0, so calling it again
            // restarts the animation from the beginning rather than continuing it.
            animator.Play("ShowStart", 0, 0f);
        }

        public void OnExitAnimation()
        {
            animator.Play("HideStart", 0, 0f);
        }

        /// <summary>
        /// 順位が上昇した場合にエフェクトが発動します
        /// </summary>
        public void Init(Jalsato.Service.Noraneco.GameData.GuildBattleResult guildBattleResult)
        {
            // A smaller ranking number is a better place, so the effect shows only on a strict
            // improvement: 5 after last week's 8 shows it, while 8 after 8 or 9 after 8 hides it.
            particleRankEffect.gameObject.SetActive(guildBattleResult.guildRanking < guildBattleResult.lastWeekGuildRanking);

            guildName.text = guildBattleResult.guildName;

            // The reward row is used twice: its term id drives the rank icon, and its three
            // category/quantity/id triples drive the reward slots.
            GuildBattleReward.Element reward = GuildBattleReward.Get(guildBattleResult.masterGuildBattleRewardId);

            rankIcon.InitializeByRanking(reward.masterGuildBattleTermId, guildBattleResult.guildRanking);

            SetRanking(guildBattleResult.guildRanking);
            SetRewards(reward);
        }

        /// <summary>
        /// Ranks 1 to 3 use dedicated images, and any other rank prints its number in one of five
        /// text fields chosen by digit count. For example, 42 goes to rankNumDigit10 and 1234 goes
        /// to rankNumDigit1000.
        /// </summary>
        private void SetRanking(int ranking)
        {
            // All eight elements are hidden first, so exactly one is active after the call even
            // when a reused widget previously showed another rank.
            rankNum1.gameObject.SetActive(false);
            rankNum2.gameObject.SetActive(false);
            rankNum3.gameObject.SetActive(false);
            rankNumDigit1.gameObject.SetActive(false);
            rankNumDigit10.gameObject.SetActive(false);
            rankNumDigit100.gameObject.SetActive(false);
            rankNumDigit1000.gameObject.SetActive(false);
            rankNumDigit10000.gameObject.SetActive(false);

            if (ranking == 1)
            {
                rankNum1.gameObject.SetActive(true);
            }
            else if (ranking == 2)
            {
                rankNum2.gameObject.SetActive(true);
            }
            else if (ranking == 3)
            {
                rankNum3.gameObject.SetActive(true);
            }
            else if (4 <= ranking && ranking <= 9)
            {
                rankNumDigit1.gameObject.SetActive(true);
                rankNumDigit1.text = ranking.ToString();
            }
            else if (10 <= ranking && ranking <= 99)
            {
                rankNumDigit10.gameObject.SetActive(true);
                rankNumDigit10.text = ranking.ToString();
            }
            else if (100 <= ranking && ranking <= 999)
            {
                rankNumDigit100.gameObject.SetActive(true);
                rankNumDigit100.text = ranking.ToString();
            }
            else if (1000 <= ranking && ranking <= 9999)
            {
                rankNumDigit1000.gameObject.SetActive(true);
                rankNumDigit1000.text = ranking.ToString(); ;
            }
            else
            {
                // Every value not matched above lands here, which includes 10000 and above but
                // also 0 and negative rankings.
                rankNumDigit10000.gameObject.SetActive(true);
                rankNumDigit10000.text = ranking.ToString(); ;
            }
        }

        /// <summary>
        /// Each reward slot is shown or hidden on every call, so a reused instance shows exactly
        /// the slots of the latest reward.
        /// </summary>
        private void SetRewards(GuildBattleReward.Element reward)
        {
            rewardItem1.gameObject.SetActive(reward.category1 != GuildBattleReward.Category.None);
            rewardItem2.gameObject.SetActive(reward.category2 != GuildBattleReward.Category.None);
            rewardItem3.gameObject.SetActive(reward.category3 != GuildBattleReward.Category.None);

            // SetReward is called for every slot, including empty ones; a None category matches no
            // case, so that slot's icon and text keep their old contents while the slot stays
            // hidden.
            SetReward(rewardIcon1, rewardText1, reward.category1, reward.quantity1, reward.rewardId1);
            SetReward(rewardIcon2, rewardText2, reward.category2, reward.quantity2, reward.rewardId2);
            SetReward(rewardIcon3, rewardText3, reward.category3, reward.quantity3, reward.rewardId3);
        }

        /// <summary>
        /// Currency categories pass the quantity to the icon, while item and weapon categories pass
        /// the reward id instead. Every handled case hides the icon's own number label. Every
        /// handled case also fills the shared "guild_reward_desc_0001" format, with the localized
        /// name as argument 0 and the quantity as argument 1.
        /// </summary>
        private void SetReward(CommonIconWidget icon, UIText desc, GuildBattleReward.Category category, int quantity, int rewardId)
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
                // Material and Item share one path, so both are looked up in the Item master
                // table.
                case GuildBattleReward.Category.Material:
                case GuildBattleReward.Category.Item:
                    icon.InitializeItemMode(rewardId);
                    icon.HideNumberLabel();
                    Item.Element itemData = Item.Get(rewardId);
                    // The master row's name is a localization key, so it is passed through
                    // MasterText.Localize rather than shown directly.
                    desc.text = string.Format(MasterText.Localize("guild_reward_desc_0001"), MasterText.Localize(itemData.name), quantity);
                    break;
                case GuildBattleReward.Category.Weapon:
                    icon.InitializeWeaponMode(rewardId);
                    icon.HideNumberLabel();
                    Master.Weapon.Element weaponData = Master.Weapon.Get(rewardId);
                    desc.text = string.Format(MasterText.Localize("guild_reward_desc_0001"), MasterText.Localize(weaponData.name), quantity);
                    break;
            }
        }

    }
}
