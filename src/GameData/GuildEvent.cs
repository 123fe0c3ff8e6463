using System;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ギルドイベント情報 データクラス
    /// </summary>
    public class GuildEvent
    {
        /// <summary>
        /// type starts at 0, which is not a Type value, so GetMessage reaches its default branch
        /// until SetType is called.
        /// </summary>
        public GuildEvent()
        {
        }

        /// <summary>
        /// イベントタイプ定義
        /// </summary>
        public enum Type : int
        {
            /// <summary>
            /// ギルド新規作成
            /// </summary>
            GuildCreate = 201,
            /// <summary>
            /// ギルド新規加入
            /// </summary>
            GuildJoin = 202,
            /// <summary>
            /// ギルド脱退
            /// </summary>
            GuildLeave = 203,
            /// <summary>
            /// 権限変更
            /// </summary>
            GuildAuthorityChange = 204,
            /// <summary>
            /// ギルドメンバー削除
            /// </summary>
            GuildExpel = 205,
            /// <summary>
            /// ギルド情報編集
            /// </summary>
            GuildEdit = 206
        }

        /// <summary>
        /// イベントタイプ
        /// </summary>
        public int type { get; private set; }

        /// <summary>
        /// イベントタイプ設定
        /// </summary>
        /// <param name="type">イベントタイプ</param>
        public void SetType(int type)
        {
            // type is kept as an int, so values with no Type member are accepted here and handled
            // by GetMessage's default branch.
            this.type = type;
        }

        /// <summary>
        /// イベント発生日時
        /// </summary>
        public double time { get; private set; }
        /// <summary>
        /// イベント発生日時設定 
        /// </summary>
        /// <param name="time">イベント発生日時</param>
        public void SetTime(double time)
        {
            this.time = time;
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
        /// プレイヤ名
        /// </summary>
        public string playerName { get; private set; }

        /// <summary>
        /// プレイヤ名設定
        /// </summary>
        /// <param name="playerName">プレイヤ名</param>
        public void SetPlayerName(string playerName)
        {
            this.playerName = playerName;
        }

        /// <summary>
        /// 権限変更対象Player ID
        /// </summary>
        public int authorizedPlayerId { get; private set; }

        /// <summary>
        /// 権限変更者対象Player ID設定
        /// </summary>
        /// <param name="authorizedPlayerId">権限変更対象Player ID</param>
        public void SetAuthorizedPlayerId(int authorizedPlayerId)
        {
            this.authorizedPlayerId = authorizedPlayerId;
        }

        /// <summary>
        /// 権限変更対象名称
        /// </summary>
        public string authorizedPlayerName { get; private set; }

        /// <summary>
        /// 権限変更対象名称設定
        /// </summary>
        /// <param name="authorizedPlayerName">権限変更対象名称</param>
        public void SetAuthorizedPlayerName(string authorizedPlayerName)
        {
            this.authorizedPlayerName = authorizedPlayerName;
        }

        /// <summary>
        /// 追放対象Player ID
        /// </summary>
        public int expelleePlayerId { get; private set; }

        /// <summary>
        /// 追放対象Player ID設定
        /// </summary>
        /// <param name="expelleePlayerId">追放対象Player ID</param>
        public void SetExpelleePlayerId(int expelleePlayerId)
        {
            this.expelleePlayerId = expelleePlayerId;
        }

        /// <summary>
        /// 追放対象名称
        /// </summary>
        public string expelleePlayerName { get; private set; }

        /// <summary>
        /// 追放対象名称設定
        /// </summary>
        /// <param name="expelleePlayerName">追放対象名称</param>
        public void SetExpelleePlayerName(string expelleePlayerName)
        {
            this.expelleePlayerName = expelleePlayerName;
        }

        /// <summary>
        /// 権限
        /// </summary>
        public int role { get; private set; }

        /// <summary>
        /// 権限設定
        /// </summary>
        /// <param name="role">権限</param>
        public void SetRole(int role)
        {
            this.role = role;
        }

        public string GetMessage()
        {
            // The cast does not validate the value. Unknown numbers go to the default branch.
            switch ((Type)this.type)
            {
                case Type.GuildCreate:
                    // The arguments fill the localized format in order, e.g. {0} is the acting
                    // player's name.
                    return FormatMessage("systemlog_guild_created", new string[] { this.playerName });
                case Type.GuildJoin:
                    return FormatMessage("systemlog_guild_join", new string[] { this.playerName });
                case Type.GuildLeave:
                    return FormatMessage("systemlog_guild_leave", new string[] { this.playerName });
                case Type.GuildAuthorityChange:
                    // role is passed as its number, e.g. "2", not as a role name.
                    return FormatMessage("systemlog_guild_authority_change", new string[] { this.playerName, this.authorizedPlayerName, this.role.ToString() });
                case Type.GuildExpel:
                    return FormatMessage("systemlog_guild_expel", new string[] { this.playerName, this.expelleePlayerName });
                case Type.GuildEdit:
                    return FormatMessage("systemlog_guild_edited", new string[] { this.playerName });
                default:
                    // An unknown type logs an error and yields an empty message instead of
                    // throwing.
                    Debug.LogError("event type not found : " + this.type);
                    return string.Empty;
            }
        }

        private string FormatMessage(string formatKey, string[] args)
        {
            string format = MasterText.Localize(formatKey);
            // The string[] converts to the params object[], so each name becomes its own format
            // argument. A format that refers to an index beyond args throws FormatException.
            return string.Format(format, args);
        }
    }
}
