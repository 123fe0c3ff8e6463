using System;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ギルドチャット情報 データクラス
    /// </summary>
    public class GuildChat
    {
        /// <summary>
        /// category starts as 0, which names no Category member, because Category begins at 1.
        /// messageType starts as 0, which is Systemlog.
        /// </summary>
        public GuildChat()
        {
        }

        /// <summary>
        /// ギルドチャットカテゴリ 定義
        /// </summary>
        public enum Category : int
        {
            /// <summary>
            /// システムログ
            /// </summary>
            Systemlog = 1,
            /// <summary>
            /// 会話
            /// </summary>
            Conversation = 2,
            /// <summary>
            /// ワールドログ
            /// </summary>
            Worldlog = 3
        }

        /// <summary>
        /// メッセージタイプ 定義
        /// </summary>
        public enum MessageType : int
        {
            /// <summary>
            /// システムログ
            /// </summary>
            Systemlog = 0,
            /// <summary>
            /// テキスト
            /// </summary>
            Text = 1,
            /// <summary>
            /// スタンプ
            /// </summary>
            Stamp = 2
        }

        /// <summary>
        /// ギルドチャットカテゴリー 
        /// </summary>
        public Category category { get; private set; }

        /// <summary>
        /// ギルドチャットカテゴリ―設定
        /// </summary>
        /// <param name="category">カテゴリ―</param>
        public void SetCategory(Category category)
        {
            this.category = category;
        }

        /// <summary>
        /// ギルドチャット送信日時
        /// </summary>
        public double time { get; private set; }
        /// <summary>
        /// ギルドチャット送信日時設定 
        /// </summary>
        /// <param name="time">ギルドチャット送信日時</param>
        public void SetTime(double time)
        {
            // time is a double here, unlike the int timestamps in the other guild classes.
            this.time = time;
        }

        /// <summary>
        /// メッセージタイプ
        /// </summary>
        public MessageType messageType { get; private set; }

        /// <summary>
        /// メッセージタイプ設定
        /// </summary>
        /// <param name="messageType">メッセージタイプ</param>
        public void SetMessageType(MessageType messageType)
        {
            this.messageType = messageType;
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string message { get; private set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void SetMessage(string message)
        {
            this.message = message;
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
            // An ID of 0 or below, such as on a system log entry with no sender, returns null
            // without a lookup.
            return this.masterObjectId > 0 ? Master.Object.Get(this.masterObjectId) : null;
        }
    }
}
