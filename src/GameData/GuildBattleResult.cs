/*
 * Carries a guild's guild battle ranking result: term ids for this week and last week, the guild
 * id and name, this week's and last week's ranking, the ranking open and close times, and a reward
 * id. Values come in through setters with no checks. The two term getters return master
 * GuildBattleTerm elements for positive ids and null for zero or negative ones, the same pattern
 * GuildBattle uses.
 */
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ギルドバトル情報データクラス
    /// </summary>
    public class GuildBattleResult
    {
        /// <summary>
        /// Does no setup, so ids, rankings and times start at 0 and guildName starts as null until
        /// its setter runs.
        /// </summary>
        public GuildBattleResult()
        {
        }

        /// <summary>
        /// This week's term id, read by GetMasterGuildBattleTerm.
        /// </summary>
        public int masterGuildBattleTermId { get; private set; }
        /// <summary>
        /// ギルドバトル情報設定
        /// </summary>
        /// <param name="masterGuildBattleTermId">ギルドバトル情報設定</param>
        public void SetMasterGuildBattleTermId(int masterGuildBattleTermId)
        {
            this.masterGuildBattleTermId = masterGuildBattleTermId;
        }

        /// <summary>
        /// ギルド情報
        /// </summary>
        /// <returns></returns>
        public Master.GuildBattleTerm.Element GetMasterGuildBattleTerm()
        {
            // Returns null without a lookup when the id is 0 or below. For example, a result never
            // given a term id yields null rather than a master element.
            return this.masterGuildBattleTermId > 0 ? Master.GuildBattleTerm.Get(this.masterGuildBattleTermId) : null;
        }

        /// <summary>
        /// Last week's term id, kept apart from the current one so both terms can be resolved at
        /// once.
        /// </summary>
        public int lastWeekMasterGuildBattleTermId { get; private set; }
        /// <summary>
        /// 先週のギルドバトル情報設定
        /// </summary>
        /// <param name="lastWeekMasterGuildBattleTermId">ギルドバトル情報設定</param>
        public void SetLastWeekMasterGuildBattleTermId(int lastWeekMasterGuildBattleTermId)
        {
            this.lastWeekMasterGuildBattleTermId = lastWeekMasterGuildBattleTermId;
        }
        /// <summary>
        /// 先週のギルド情報
        /// </summary>
        /// <returns></returns>
        public Master.GuildBattleTerm.Element GetLastWeekMasterGuildBattleTerm()
        {
            // Same positive-id guard as the current-term getter.
            return this.lastWeekMasterGuildBattleTermId > 0 ? Master.GuildBattleTerm.Get(this.lastWeekMasterGuildBattleTermId) : null;
        }

        /// <summary>
        /// Plain id copied from the caller; no guild lookup happens here.
        /// </summary>
        public int guildId { get; private set; }
        /// <summary>
        /// ギルドID設定
        /// </summary>
        /// <param name="guildId">ギルドID設定</param>
        public void SetGuildId(int guildId)
        {
            this.guildId = guildId;
        }

        /// <summary>
        /// Stays null until SetGuildName is called, so display code reading it early gets null.
        /// </summary>
        public string guildName { get; private set; }
        /// <summary>
        /// ギルド名称設定
        /// </summary>
        /// <param name="guildName">ギルド名称設定</param>
        public void SetGuildName(string guildName)
        {
            this.guildName = guildName;
        }


        /// <summary>
        /// ギルドランキング
        /// </summary>
        public int guildRanking { get; private set; }

        /// <summary>
        /// ギルドランキング設定
        /// </summary>
        /// <param name="guildRanking">ギルドランキング</param>
        public void SetGuildRanking(int guildRanking)
        {
            // Stored as given; nothing here checks that it is positive or that it matches
            // lastWeekGuildRanking.
            this.guildRanking = guildRanking;
        }

        /// <summary>
        /// 先週のギルドランキング
        /// </summary>
        public int lastWeekGuildRanking { get; private set; }

        /// <summary>
        /// 先週のギルドランキング設定
        /// </summary>
        /// <param name="lastWeekGuildRanking">ギルドランキング</param>
        public void SetLastWeekGuildRanking(int lastWeekGuildRanking)
        {
            // Set on its own, so this and the current ranking can come from different sources.
            this.lastWeekGuildRanking = lastWeekGuildRanking;
        }

        /// <summary>
        /// ギルドランキング開始日時
        /// </summary>
        public int rankingOpenAt { get; private set; }

        /// <summary>
        /// ギルドランキング開始日時設定
        /// </summary>
        /// <param name="rankingOpenAt">ギルドランキング開始日時</param>
        public void SetRankingOpenAt(int rankingOpenAt)
        {
            // The ranking window is held as two ints with no check that the open time comes before
            // the close time.
            this.rankingOpenAt = rankingOpenAt;
        }

        /// <summary>
        /// ギルドランキング終了日時
        /// </summary>
        public int rankingCloseAt { get; private set; }

        /// <summary>
        /// ギルドランキング終了日時
        /// </summary>
        /// <param name="rankingCloseAt">ギルドランキング終了日時</param>
        public void SetRankingCloseAt(int rankingCloseAt)
        {
            // Set separately from rankingOpenAt.
            this.rankingCloseAt = rankingCloseAt;
        }


        /// <summary>
        /// Raw reward master id; this class has no getter that resolves it.
        /// </summary>
        public int masterGuildBattleRewardId { get; private set; }
        /// <summary>
        /// ギルドランキング賞マスタID設定
        /// </summary>
        /// <param name="masterGuildBattleRewardId">ギルドバトル賞設定</param>
        public void SetMasterGuildBattleRewardId(int masterGuildBattleRewardId)
        {
            this.masterGuildBattleRewardId = masterGuildBattleRewardId;
        }
    }
}
