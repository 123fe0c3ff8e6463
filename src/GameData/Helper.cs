using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ヘルパー クラス.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Helper()
        {
            // character and guild are created up front, so they are never null on a new Helper.
            this.character = new Character();
            // Inside Helper, Guild resolves to the nested Helper.Guild, which holds only id and
            // name, not the full GameData.Guild.
            this.guild = new Guild();
        }

        /// <summary>
        /// プレイヤID.
        /// </summary>
        public int playerId { get; private set; }

        /// <summary>
        /// ランク.
        /// </summary>
        public int rank { get; private set; }

        /// <summary>
        /// プレイヤ名.
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// コメント.
        /// </summary>
        public string comment { get; private set; }

        /// <summary>
        /// 最終アクセス日時.
        /// </summary>
        public int lastAccessedAt { get; private set; }

        /// <summary>
        /// フレンドフラグ.
        /// </summary>
        public bool isFriend { get; private set; }

        /// <summary>
        /// キャラクター.
        /// </summary>
        public Character character { get; private set; }

        /// <summary>
        /// ギルド.
        /// </summary>
        public Guild guild { get; private set; }

        /// <summary>
        /// プレイヤID設定.
        /// </summary>
        /// <param name="playerId">プレイヤID.</param>
        public void SetPlayerId(int playerId)
        {
            this.playerId = playerId;
        }

        /// <summary>
        /// ランク設定.
        /// </summary>
        /// <param name="rank">ランク.</param>
        public void SetRank(int rank)
        {
            this.rank = rank;
        }

        /// <summary>
        /// プレイヤ名設定.
        /// </summary>
        /// <param name="name">プレイヤ名.</param>
        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// コメント設定.
        /// </summary>
        /// <param name="comment">コメント.</param>
        public void SetComment(string comment)
        {
            this.comment = comment;
        }

        /// <summary>
        /// 最終アクセス日時設定.
        /// </summary>
        /// <param name="lastAccessedAt">最終アクセス日時.</param>
        public void SetLastAccessedAt(int lastAccessedAt)
        {
            this.lastAccessedAt = lastAccessedAt;
        }

        /// <summary>
        /// フレンドフラグ設定.
        /// </summary>
        /// <param name="isFriend">フレンドフラグ.</param>
        public void SetIsFriend(bool isFriend)
        {
            // This is a plain flag, unlike the FriendStatus used in Guild.Member and
            // GuildJoinRequest.
            this.isFriend = isFriend;
        }

        /// <summary>
        /// ギルド.
        /// </summary>
        public class Guild
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            public Guild()
            {
            }

            /// <summary>
            /// ギルドID.
            /// </summary>
            public int id { get; private set; }

            /// <summary>
            /// ギルド名.
            /// </summary>
            public string name { get; private set; }

            /// <summary>
            /// ギルドID設定.
            /// </summary>
            /// <param name="id">ギルドID.</param>
            public void SetId(int id)
            {
                this.id = id;
            }

            /// <summary>
            /// ギルド名設定.
            /// </summary>
            /// <param name="name">ギルド名.</param>
            public void SetName(string name)
            {
                this.name = name;
            }
        }
    }
}
