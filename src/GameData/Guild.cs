using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ギルド情報データクラス
    /// </summary>
    public class Guild
    {
        /// <summary>
        /// ギルドID
        /// </summary>
        public int id { get; private set; }

        /// <summary>
        /// ギルド名
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// ギルド紹介文
        /// </summary>
        public string comment { get; private set; }

        /// <summary>
        /// プレイスタイル
        /// </summary>
        public int playStyle { get; private set; }

        /// <summary>
        /// 承認メソッド
        /// </summary>
        public JoinApproval joinApproval { get; private set; }

        /// <summary>
        /// 現在のギルドメンバー数
        /// </summary>
        public int memberCount { get; private set; }

        /// <summary>
        /// ギルド作成者プレイヤ情報
        /// </summary>
        private Guild.Member owner;

        /// <summary>
        /// ギルドメンバープレイヤ情報リスト
        /// </summary>
        public IList<Guild.Member> members { get; private set; }

        /// <summary>
        /// 承認メソッド 定義
        /// </summary>
        public enum JoinApproval : int
        {
            /// <summary>
            /// These values are also used in localization keys, e.g. Manual builds
            /// "guild_join_approval_2".
            /// </summary>
            None = 0,
            Auto = 1,
            Manual = 2
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Guild()
        {
            // members is created here and only ever cleared in place, so it is never null.
            this.members = new List<Guild.Member>();
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            // Clear resets identity, settings and members, but not guildBattleScore,
            // guildBattleRanking or lastWeekRanking.
            this.SetId(0);
            this.SetName(string.Empty);
            this.SetComment(string.Empty);
            this.SetPlayStyle(0);
            this.SetJoinApproval(Guild.JoinApproval.None);
            this.SetMemberCount(0);
            // After this, GetOwner returns null.
            this.SetOwner(null);
            // The list is emptied in place, so anyone holding the members reference sees it empty
            // too.
            this.members.Clear();
        }

        /// <summary>
        /// ギルドID設定
        /// </summary>
        /// <param name="id">ギルドID</param>
        public void SetId(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// ギルド名設定
        /// </summary>
        /// <param name="name">ギルド名</param>
        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// ギルド紹介文設定
        /// </summary>
        /// <param name="comment">ギルド紹介文</param>
        public void SetComment(string comment)
        {
            this.comment = comment;
        }

        /// <summary>
        /// プレイスタイル設定
        /// </summary>
        /// <param name="playStyle">プレイスタイル</param>
        public void SetPlayStyle(int playStyle)
        {
            this.playStyle = playStyle;
        }

        /// <summary>
        /// 承認メソッド設定
        /// </summary>
        /// <param name="joinApproval">承認メソッド</param>
        public void SetJoinApproval(Guild.JoinApproval joinApproval)
        {
            this.joinApproval = joinApproval;
        }

        /// <summary>
        /// ギルドメンバー数設定
        /// </summary>
        /// <param name="memberCount">ギルドメンバー数</param>
        public void SetMemberCount(int memberCount)
        {
            this.memberCount = memberCount;
        }

        /// <summary>
        /// ギルド作成者設定
        /// </summary>
        /// <param name="owner">ギルド作成者プレイヤ情報</param>
        public void SetOwner(Guild.Member owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// ギルドバトルスコア
        /// </summary>
        public int guildBattleScore { get; private set; }

        /// <summary>
        /// ギルドバトルスコア設定 
        /// </summary>
        /// <param name="guildBattleScore">ギルドバトルスコア</param>
        public void SetGuildBattleScore(int guildBattleScore)
        {
            this.guildBattleScore = guildBattleScore;
        }

        /// <summary>
        /// ギルドバトルランキング
        /// </summary>
        public int guildBattleRanking { get; private set; }

        /// <summary>
        /// ギルドバトルランキング設定
        /// </summary>
        /// <param name="guildBattleRanking">ギルドバトルランキング</param>
        public void SetGuildBattleRanking(int guildBattleRanking)
        {
            this.guildBattleRanking = guildBattleRanking;
        }

        /// <summary>
        /// 先週のギルドバトルランキング
        /// </summary>
        public int lastWeekRanking { get; private set; }

        /// <summary>
        /// 先週のギルドバトルランキング設定
        /// </summary>
        /// <param name="lastWeekRanking">先週のギルドバトルランキング</param>
        public void SetLastWeekRanking(int lastWeekRanking)
        {
            this.lastWeekRanking = lastWeekRanking;
        }

        /// <summary>
        /// Example: type "guild_play_style_" with value 3 gives the key "guild_play_style_3". If
        /// Localize returns the key itself, that is taken as no text, and "3" is shown instead.
        /// </summary>
        private string GetText(string type, int value)
        {
            string key = type + value;
            string text = MasterText.Localize(key);
            return (text == key) ? value.ToString() : text;
        }

        public string GetPlayStyleText()
        {
            return GetText("guild_play_style_", this.playStyle);
        }

        public string GetJoinApprovalText()
        {
            return GetText("guild_join_approval_", (int)this.joinApproval);
        }

        /// <summary>
        /// This is a linear search that returns the first match, or null. The owner is found only
        /// if it is also in members.
        /// </summary>
        public Guild.Member GetMember(int playerId)
        {
            foreach (var member in this.members)
            {
                if (member.playerId == playerId) return member;
            }
            return null;
        }

        public Guild.Member GetOwner()
        {
            return this.owner;
        }

        /// <summary>
        /// ギルドメンバープレイヤ情報
        /// </summary>
        public class Member
        {
            /// <summary>
            /// 権限 定義
            /// </summary>
            public enum Role : int
            {
                /// <summary>
                /// SetRole(int) casts without checking, so values outside 0 to 2 are stored as they
                /// are.
                /// </summary>
                None = 0,
                Owner = 1,
                Member = 2
            }

            /// <summary>
            /// プレイヤID
            /// </summary>
            public int playerId { get; private set; }

            /// <summary>
            /// プレイヤID設定
            /// </summary>
            /// <param name="playerId">プレイヤID</param>
            public void SetPlayerId(int playerId)
            {
                this.playerId = playerId;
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

            /// <summary>
            /// プレイヤ名
            /// </summary>
            public string name { get; private set; }

            /// <summary>
            /// プレイヤ名設定
            /// </summary>
            /// <param name="name">プレイヤ名</param>
            public void SetName(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// ランク
            /// </summary>
            public int rank { get; private set; }

            /// <summary>
            /// ランク設定
            /// </summary>
            /// <param name="rank">ランク</param>
            public void SetRank(int rank)
            {
                this.rank = rank;
            }

            /// <summary>
            /// 権限
            /// </summary>
            public Role role { get; private set; }

            /// <summary>
            /// 権限設定
            /// </summary>
            /// <param name="role">権限</param>
            public void SetRole(Role role)
            {
                this.role = role;
            }

            /// <summary>
            /// 権限設定
            /// </summary>
            /// <param name="role">権限</param>
            public void SetRole(int role)
            {
                this.role = (Role)role;
            }

            /// <summary>
            /// 最終アクセス日時
            /// </summary>
            public int lastAccessedAt { get; private set; }

            /// <summary>
            /// 最終アクセス日時設定
            /// </summary>
            /// <param name="lastAccessedAt">最終アクセス日時</param>
            public void SetLastAccessedAt(int lastAccessedAt)
            {
                this.lastAccessedAt = lastAccessedAt;
            }

            /// <summary>
            /// マスタモンスターID
            /// </summary>
            public int masterObjectId { get; private set; }

            /// <summary>
            /// マスタモンスターID設定
            /// </summary>
            /// <param name="masterObjectId">マスタモンスターID</param>
            public void SetMasterObjectId(int masterObjectId)
            {
                this.masterObjectId = masterObjectId;
            }

            /// <summary>
            /// マスタモンスター
            /// </summary>
            public Master.Object.Element GetMasterObject()
            {
                // An ID of 0 or below means none, and null is returned without a master lookup.
                return this.masterObjectId > 0 ? Master.Object.Get(this.masterObjectId) : null;
            }

            /// <summary>
            /// マスタ武器ID
            /// </summary>
            public int masterWeaponId { get; private set; }

            /// <summary>
            /// マスタ武器ID設定
            /// </summary>
            /// <param name="masterWeaponId">マスタ武器I</param>
            public void SetMasterWeaponId(int masterWeaponId)
            {
                this.masterWeaponId = masterWeaponId;
            }

            /// <summary>
            /// マスタ武器
            /// </summary>
            public Master.Weapon.Element GetMasterWeapon()
            {
                // An ID of 0 or below means no weapon, and the master table is not queried.
                return this.masterWeaponId > 0 ? Master.Weapon.Get(this.masterWeaponId) : null;
            }

            /// <summary>
            /// ギルドバトルスコア
            /// </summary>
            public int guildBattleScore { get; private set; }

            /// <summary>
            /// ギルドバトルスコア設定 
            /// </summary>
            /// <param name="guildBattleScore">ギルドバトルスコア</param>
            public void SetGuildBattleScore(int guildBattleScore)
            {
                this.guildBattleScore = guildBattleScore;
            }

            /// <summary>
            /// ギルドバトルレベル 
            /// </summary>
            public int guildBattleLevel { get; private set; }

            /// <summary>
            /// ギルドバトルレベル設定 
            /// </summary>
            /// <param name="guildBattleLevel">ギルドバトルレベル</param>
            public void SetGuildBattleLevel(int guildBattleLevel)
            {
                this.guildBattleLevel = guildBattleLevel;
            }

            /// <summary>
            /// コメント 
            /// </summary>
            public string comment { get; private set; }

            /// <summary>
            /// コメント設定 
            /// </summary>
            /// <param name="comment">コメント</param>
            public void SetComment(string comment)
            {
                this.comment = comment;
            }

            /// <summary>
            /// フレンド状態
            /// </summary>
            public FriendStatus friendStatus { get; private set; }
            /// <summary>
            /// フレンド状態設定
            /// </summary>
            /// <param name="friendStatus">フレンド状態</param>
            public void SetFriendStatus(FriendStatus friendStatus)
            {
                this.friendStatus = friendStatus;
            }
        }
    }
}
