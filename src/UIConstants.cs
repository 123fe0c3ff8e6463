/*
 * Holds shared UI constants and small static helpers that turn guild and friend codes into
 * localized text and keep guild battle difficulty and reward receipt times in PlayerPrefs. The
 * reward check compares the server time against a result's distribution window and the last
 * receipt time saved by RecieveGuildReward, so the two methods must share the same prefs key and
 * time base.
 */
using UnityEngine;

using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// UIに関する定数/表示に関する小物クラスです。
    /// </summary>
    public static class UIConstants
    {
        #region common utility
        public static readonly float HEX_SIZE = 30.0f;
        public static readonly Vector3 CONQUEST_PORTAL_CHARACTER_OFFSET = new Vector3(-40.0f, -60.0f, -300.0f);
        public static readonly Vector3 CONQUEST_PORTAL_CHARACTER_SCALE = new Vector3(30.0f, 30.0f, 30.0f);
        public static readonly Vector3 CONQUEST_PORTAL_BOSS_SCALE = 0.1f * Vector3.one;
        public static readonly string CONQUEST_PORTAL_CHARACTER_PATH = "UIContainer/worldmap/worldMapWorldMap/HandlerWorldMap/worldMapCities/root3D";

        public static readonly float DEFALUT_SHOW_TIME = 3.0f;
        public static readonly float DEFALUT_FADE_TIME = 0.2f;
        public static readonly float DEFAULT_TEXT_TIME = 0.02f; // テキストの描画一文字毎のかかる時間

        public static readonly int IN_BATTLE_SERIF_WORD_COUNT = 16;

        public static readonly int WEEK = 7; // 1週間の範囲

        public static readonly float GUILD_HOME_FADE = 0.2f;
        #endregion
    }

    public class UIFilterMenuUtility
    {
    }

    public static class UIGuildUtility
    {
        public static System.Action onChangeGuildInfo;

        public static string GetStyleString(int playStyle)
        {
            // Codes 1, 2 and 3 each map to their own text key; any other code falls back to the
            // same text as 3.
            switch (playStyle)
            {
                case 3: return MasterText.Localize("guild_desc_0019");
                case 2: return MasterText.Localize("guild_desc_0018");
                case 1: return MasterText.Localize("guild_desc_0017");
                default: return MasterText.Localize("guild_desc_0019");
            }

        }

        public static string GetFriendStatusString(int friendStatus)
        {
            // Status 0 and any unknown status give an empty string, so callers can display the
            // result without a separate check.
            switch(friendStatus)
            {
                case 0: return string.Empty;   // なし
                case 1: return MasterText.Localize("friend_desc_0034");    // フレンド
                case 2: return MasterText.Localize("friend_desc_0035");    // 申請中
                case 3: return MasterText.Localize("friend_desc_0036");    // 承認待ち
                default: return string.Empty;
            }
        }
        public static string GetApproveString(GameData.Guild.JoinApproval guildApprove)
        {
            // Auto maps to one text and every other JoinApproval value maps to the other.
            return (guildApprove == GameData.Guild.JoinApproval.Auto) ? MasterText.Localize("guild_desc_0020") : MasterText.Localize("guild_desc_0021");
        }
        #region Private
        private static string PLAYER_PREFS_GUILD_BATTLE_DIFFICULTY = "GuildBattleDifficulty";
        #endregion Private

        public static int LoadDifficulty()
        {
            // Returns 1 when no difficulty has been saved yet.
            return PlayerPrefs.GetInt(UIGuildUtility.PLAYER_PREFS_GUILD_BATTLE_DIFFICULTY, 1);
        }

        public static void SaveDifficulty(int level)
        {
            PlayerPrefs.SetInt(UIGuildUtility.PLAYER_PREFS_GUILD_BATTLE_DIFFICULTY, level);
            PlayerPrefs.Save();
        }

        #region Private
        private static string PLAYER_PREFS_GUILD_REWARD_RECEIVE = "GuildRewardReceive";
        #endregion Private
        public static void RecieveGuildReward()
        {
            // Records the current server time as the moment of the last reward receipt;
            // CanRecevieGuildReward compares it against a result's opening time.
            PlayerPrefs.SetInt(UIGuildUtility.PLAYER_PREFS_GUILD_REWARD_RECEIVE, ServerTime.now);
            PlayerPrefs.Save();
        }
        public static bool CanRecevieGuildReward(GameData.GuildBattleResult guildBattleResult)
        {
            // ギルドバトルの順位報酬データがないので、false
            if (guildBattleResult == null)
            {
                return false;
            }
            int masterGuildBattleRewardId = guildBattleResult.masterGuildBattleRewardId;
            if (masterGuildBattleRewardId == 0)
            {
                // 順位報酬、ヘビーノラネコポイント報酬の類のデータがないので、false
                return false;
            }
            int rankingOpenAt = guildBattleResult.rankingOpenAt;    // 順位報酬(ヘビーノラネコポイント報酬の類)の配布 開始日時
            int rankingCloseAt = guildBattleResult.rankingCloseAt;  // 順位報酬(ヘビーノラネコポイント報酬の類)の配布終了日時
            int now = ServerTime.now;

            // A stored value of 0 means no receipt has been recorded.
            int historyRankingReceiveAt = PlayerPrefs.GetInt(UIGuildUtility.PLAYER_PREFS_GUILD_REWARD_RECEIVE, 0);
            // Both bounds are exclusive; for open 1000, close 2000 and now 1500, a stored receipt
            // at 900 gives true, while a receipt saved at 1500 gives false for the rest of that
            // window.
            if (rankingOpenAt < now && now < rankingCloseAt)
            {
                return (historyRankingReceiveAt < rankingOpenAt);
            }
            else
            {
                return false;
            }
        }

        public static string GetGuildBattleDifficultyText(int level)
        {
            // The level is zero-padded to three digits, so level 5 builds the key
            // guild_battle_difficulty_005.
            var key = string.Format("guild_battle_difficulty_{0:D3}", level);
            var text = MasterText.Localize(key);

            // A localized result that begins with the key itself is treated as having no entry and
            // becomes an empty string.
            if(text.StartsWith(key))
            {
                return string.Empty;
            }
            else
            {
                return text;
            }
        }
    }
}
