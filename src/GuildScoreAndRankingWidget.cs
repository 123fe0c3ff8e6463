/*
 * Shows the player's guild battle score, ranking and rank icon, plus a member ranking list,
 * refreshing both from the server periodically. Init fills the guild info and sets ready. Update
 * accumulates frame time and calls GetGuildInfo once more than INTERVAL seconds have passed while
 * ready is true. GetGuildInfo clears ready for the duration of the request, so Update does not
 * start another one. The callback sets ready again and, on success, UpdateGuild refills both the
 * guild info and the member list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalsato.Service.Common;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    public class GuildScoreAndRankingWidget : Widget
    {
        #region Widget
        public UIButton listScrollViewItem;
        public RectTransform listContainer;
        public UIScrollView rankingList;

        // メンバーレートの項目
        public UIImage memberBgSelf;
        public UIImage memberBgOther;
        public UIText memberDifficultyValue;
        public UIText memberDifficultyLabel;
        public UIText memberPointPt;//!<個人ポイント
        public UIText memberPointValue;//!<個人ポイントの値
        public UIText memberName;
        public CommonIconWidget memberCharaIcon;
        public UIText memberRankNum;
        public RectTransform rankingListItem;
        public UIText rankingLabelValue;
        public RectTransform rankingLabel;

        // ギルドの情報
        public UIText guildPointPt;
        public UIText guildPointValue;
        //!<掲載期間中の自ギルドスコアのラベル
        public UIText guildScoreLabel;
        public UIText guildName;
        public UIText rankNum;
        public GuildRankIconWidget rankIcon;
        public RectTransform guildInfo;
        #endregion

        public UIScrollView scrollView;
        public UIGuildMemberList guildMemberList;
        public UIGuildMemberListNode guildMember;
        public UIText noScoreDescription;

        /// <summary>
        /// メンバーレートの項目をごそっと隠したり、しなかったりするCanvasGroup
        /// </summary>
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Holds the seconds since the last periodic refresh started; Update resets it only when it
        /// starts a refresh.
        /// </summary>
        private float time;
        private bool ready;
        private const float INTERVAL = 10.0f;

        public void Init(Guild guild)
        {
            SetGuildInfo(guild);

            guildMember.gameObject.SetActive(false);

            ready = true;
        }

        private void UpdateGuild(Guild guild, IList<Guild.Member> members)
        {
            SetGuildInfo(guild);
            SetGuildMember(members);
        }

        private void SetGuildInfo(Guild guild)
        {
            guildName.text = guild.name;
            guildPointValue.text = guild.guildBattleScore.ToString("N0");

            // A ranking of 0 or less shows a placeholder; any other value is printed with group
            // separators, for example 12345 as "12,345" in cultures that use commas.
            string rank = guild.guildBattleRanking <= 0 ? "-- " : guild.guildBattleRanking.ToString("N0");
            rankNum.text = string.Format(MasterText.Localize("guild_desc_0001"), rank);

            // The icon reflects last week's term and ranking, not the current ranking shown in
            // rankNum.
            rankIcon.InitializeByRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, guild.lastWeekRanking);
        }

        private void SetGuildMember(IList<Guild.Member> members)
        {
            noScoreDescription.gameObject.SetActive(members.Count <= 0);

            List<UIGuildMemberListData> dataList = new List<UIGuildMemberListData>();
            // Each member gets its 1-based position in the order received; three members become 1,
            // 2 and 3.
            int n = 1;
            foreach (Guild.Member member in members)
            {
                dataList.Add(new UIGuildMemberListData(n, member));
                ++n;
            }

            if (guildMemberList != null)
            {
                guildMemberList.InitializeWithInstantiate(dataList.ToArray(), guildMember, GuildMemberSortType.Ranking, SortOrder.Ascending);
            }

            // The template node is hidden again after the list clones it, so only the clones show.
            guildMember.gameObject.SetActive(false);
        }

        /// <summary>
        /// ギルド情報を取得
        /// </summary>
        public void GetGuildInfo(System.Action<ErrorCode> onFinish)
        {
            ready = false;

            GameDataManager.Instance.player.GetInGuildRanking(GameDataManager.Instance.player.guild.id, 0,
                (error, guild, members) =>
                {
                    // 閉じられていたら受け取る必要はありませんので終了
                    if (this == null)
                    {
                        return;
                    }

                    if (error == ErrorCode.Ok)
                    {
                        this.UpdateGuild(guild, members);
                    }

                    if (onFinish != null)
                    {
                        onFinish(error);
                    }

                    // ready is restored whatever the error, so a failed request does not stop
                    // later periodic refreshes.
                    ready = true;
                });
        }

        private void Update()
        {
            // A refresh needs strictly more than 10 seconds, and time is reset before this frame's
            // deltaTime is added.
            if ((time > INTERVAL) && ready)
            {
                this.GetGuildInfo(null);
                time = 0;
            }
            time += Time.deltaTime;
        }
    }
}
