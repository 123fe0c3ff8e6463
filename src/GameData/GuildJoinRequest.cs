using System;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ギルド参加登録待ちリスト 参加したいギルドのデータクラス
    /// </summary>
    public class GuildJoinRequest
    {
        /// <summary>
        /// All fields start at 0 or null until their setters run.
        /// </summary>
        public GuildJoinRequest()
        {
        }

        /// <summary>
        /// ギルド参加登録待ちID
        /// </summary>
        public int id { get; private set; }

        /// <summary>
        /// ギルド参加登録待ちID設定
        /// </summary>
        /// <param name="id">ギルド参加登録待ちID</param>
        public void SetId(int id)
        {
            this.id = id;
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
        /// プレイヤコメント
        /// </summary>
        public string comment { get; private set; }

        /// <summary>
        /// プレイヤコメント設定
        /// </summary>
        /// <param name="comment">プレイヤコメント</param>
        public void SetComment(string comment)
        {
            this.comment = comment;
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
            // An ID of 0 or below returns null without a master lookup.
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
        /// 作成日時
        /// </summary>
        public int createdAt { get; private set; }

        /// <summary>
        /// 作成日時設定
        /// </summary>
        /// <param name="createdAt">作成日時</param>
        public void SetCreatedAt(int createdAt)
        {
            this.createdAt = createdAt;
        }
    }
}
