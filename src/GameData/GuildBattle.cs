/*
 * Holds one guild's current guild battle state as plain values set through setters: term ids for
 * this week and last week, last week's reward id, open, close and ranking-close times, a story
 * episode id and the guild id. The two term getters turn their stored ids into master
 * GuildBattleTerm elements, and treat an id of zero or below as no term by returning null without
 * a lookup. The setters do no checks, so the caller decides what is filled and in what order.
 */
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ギルドバトル情報データクラス
    /// </summary>
    public class GuildBattle
    {
        /// <summary>
        /// Leaves every field at its default of 0, so both term getters return null until the
        /// matching setter gets a positive id.
        /// </summary>
        public GuildBattle()
        {
        }

        /// <summary>
        /// Current term id as a master key, read by GetMasterGuildBattleTerm.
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
            // The > 0 guard skips the master lookup for unset ids: an id of 0 returns null, while
            // an id of 3 returns whatever Master.GuildBattleTerm.Get(3) gives.
            return this.masterGuildBattleTermId > 0 ? Master.GuildBattleTerm.Get(this.masterGuildBattleTermId) : null;
        }

        /// <summary>
        /// Last week's term id, filled by SetLastWeekMasterGuildBattleTermId and read by
        /// GetLastWeekMasterGuildBattleTerm.
        /// </summary>
        public int lastWeekGuildBattleTermId { get; private set; }
        /// <summary>
        /// 先週のギルドバトル情報設定
        /// </summary>
        /// <param name="lastWeekMasterGuildBattleTermId">ギルドバトル情報設定</param>
        public void SetLastWeekMasterGuildBattleTermId(int lastWeekMasterGuildBattleTermId)
        {
            this.lastWeekGuildBattleTermId = lastWeekMasterGuildBattleTermId;
        }
        /// <summary>
        /// 先週のギルド情報
        /// </summary>
        /// <returns></returns>
        public Master.GuildBattleTerm.Element GetLastWeekMasterGuildBattleTerm()
        {
            // Uses the same positive-id guard as the current-term getter, applied to last week's
            // id.
            return this.lastWeekGuildBattleTermId > 0 ? Master.GuildBattleTerm.Get(this.lastWeekGuildBattleTermId) : null;
        }


        /// <summary>
        /// Kept only as a raw id; nothing in this class resolves it to a master record.
        /// </summary>
        public int lastWeekMasterGuildBattleRewardId { get; private set; }
        /// <summary>
        /// 先週のギルドランキング賞マスタID設定
        /// </summary>
        /// <param name="lastWeekMasterGuildBattleRewardId">ギルドバトル賞設定</param>
        public void SetLastWeekMasterGuildBattleRewardId(int lastWeekMasterGuildBattleRewardId)
        {
            this.lastWeekMasterGuildBattleRewardId = lastWeekMasterGuildBattleRewardId;
        }

        /// <summary>
        /// ギルドバトル開始日時
        /// </summary>
        public int openAt { get; private set; }

        /// <summary>
        /// ギルドバトル開始日時設定
        /// </summary>
        /// <param name="openAt">ギルドバトル開始日時</param>
        public void SetOpenAt(int openAt)
        {
            // Stored exactly as given; no method here compares it with closeAt or battleCloseAt.
            this.openAt = openAt;
        }

        /// <summary>
        /// ギルドバトル終了日時
        /// </summary>
        public int closeAt { get; private set; }

        /// <summary>
        /// ギルドバトル終了日時
        /// </summary>
        /// <param name="closeAt">ギルドバトル終了日時</param>
        public void SetCloseAt(int closeAt)
        {
            this.closeAt = closeAt;
        }

        /// <summary>
        /// ギルドバトルランキング終了日時
        /// </summary>
        public int battleCloseAt { get; private set; }

        /// <summary>
        /// ギルドバトルランキング終了日時
        /// </summary>
        /// <param name="battleCloseAt">ギルドバトルランキング終了日時</param>
        public void SetBattleCloseAt(int battleCloseAt)
        {
            // Kept separate from closeAt, so the ranking end and the battle end can differ.
            this.battleCloseAt = battleCloseAt;
        }

        /// <summary>
        /// ギルドバトルイベントストーリーエピソードマスタID
        /// </summary>
        public int masterStoryEpisodeId { get; private set; }

        /// <summary>
        /// ギルドバトルイベントストーリーエピソードマスタID設定
        /// </summary>
        /// <param name="masterStoryEpisodeId">ギルドバトルイベントストーリーエピソードマスタID</param>
        public void SetMasterStoryEpisodeId(int masterStoryEpisodeId)
        {
            // Stored as a raw id with no master lookup in this class.
            this.masterStoryEpisodeId = masterStoryEpisodeId;
        }

        /// <summary>
        /// ギルドID
        /// </summary>
        public int guildId { get; private set; }

        /// <summary>
        /// ギルドID設定
        /// </summary>
        /// <param name="guildId">ギルドID</param>
        public void SetGuildId(int guildId)
        {
            this.guildId = guildId;
        }

    }
}
