/*
 * Holds shared settings as literals: a ScriptableObject with a list of prefixes, and a class of
 * constants for cache and timing values, map size, limits, key strings, addresses and screen
 * names. Almost all are const, so their values are copied into the code that uses them at compile
 * time; LOCAL_MASTER_TEXT, USE_RTS_CONNECTION and CachedPlayerId are read at run time instead, and
 * CachedPlayerId alone can be changed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// InspectorからIgnoreAllの保存先を指定できるようにするためのScriptableObject。
    /// セキュリティ起因
    /// </summary>
    public class IgnoreAllDownloadList : ScriptableObject
    {
        /// <summary>
        /// A public field, so Unity serializes it and the Inspector can edit the entries stored in
        /// the asset.
        /// </summary>
        public List<string> Prefixes;
    }

    /// <summary>
    /// 定数定義クラス
    /// </summary>
    public class NoranecoConstants
    {
        // アセットキャッシュ保存先ディレクトリ
        public const string CACHE_IMG_DIR = "ImagesCache";

        // 画像アセットキャッシュ保持期間(s)
        public const int CACHE_IMG_TTL = 259200; // 3 days

        // 取得するFBプロフィール画像のURL
        public const string FB_PROFILE_PIC_URL = "https://graph.facebook.com/#id/picture";

        // FB ID取得のリクエストタイムアウト(s)
        public const float FB_ID_REQUEST_TIMEOUT = 5f;

        // ランダムプレイヤーidを作るための乱数値
        public static int CachedPlayerId = int.MaxValue;

        // ストアURL
        public const string STORE_URL   = "market://details?id=com.example.game";

        // ストア評価URL
        public const string STORE_REVIEW_URL = "market://details?id=com.example.game";

        // メンテナンス情報ポーリング時間間隔(s)
        public const int MAINTENANCE_POLLING_DURATION_IN_SEC = 60;

        // 10分間操作がないと強制サーバ切断
        public const int NO_USER_TOUCH_SECONDS_TO_DISCONNECT = 600;
   
        // マップサイズ数
        public const int MAP_WIDTH  = 44;
        /// <summary>
        /// Equal to MAP_WIDTH, so the map is square: 44 by 44 gives 1936 in all.
        /// </summary>
        public const int MAP_HEIGHT = 44;

        // セグメントの幅
        public const float SEGMENT_WIDTH = 30f;

        // ASSET_ROOT_DIRECTORYからの
        // マスターファイル格納場所への相対パス
        public const string ASSET_ROOT_DIRECTORY = "Noraneco";
        /// <summary>
        /// static readonly rather than const, so the string is read from this class at run time
        /// instead of being copied into each caller.
        /// </summary>
        public static readonly string LOCAL_MASTER_TEXT = "res://DefineFiles/MasterText.txt";

        // 進化用アセットダウンロード時の最大ダウンロード数
        public const int NUM_PRESENT_DOWNLOAD = 100;

        // ランキング取得数
        public const int NUM_RANKING_LIMIT = 50;

        /// <summary>
        /// A property that returns false on every read; unlike a const false, code testing it stays
        /// an ordinary runtime branch.
        /// </summary>
        public static bool USE_RTS_CONNECTION { get { return false; } }

        // 同盟に所属していない場合、同盟IDは0が返ってくる
        public const int NOT_BELONG_TO_UNION = 0;

        public const float MISSION_EFFECT_ELAPSE = 300f;
        public const float MISSION_BALLON_ELAPSE = 8f;
        public const float MISSION_BALLON_THRESHOLD = 80f;

        /// <summary>
        /// Plain numbers; nothing here enforces them, so each caller compares lengths or counts
        /// against them itself.
        /// </summary>
        public const int MAXIMUM_USERNAME_LENGTH = 24;
        public const int MAXIMUM_CHAT_MESSAGE_LENGTH = 125;

        public const int MAXIMUM_UNION_MEMBERS_NUM = 50;

        public const int MASTER_CATEGORY_ASSET = 4;

        // GameViewのcanvasオブジェクトがenableになってから2s遅延させる
        public const float EXCEPTION_POPUP_DELAY = 2f;

        /// <summary>
        /// When the PREFS_ constants are used as keys, what is looked up is the string value, not
        /// the field name, so a field can be renamed freely while editing a value points at another
        /// key and leaves anything saved under the old one unread.
        /// </summary>
        public const string PREFS_AGREEMENT_PASSED = "AgreementPassed";

        public const string PREFS_UUID = "uuid";

        // SEのON/OFF設定
        public const string PREFS_CONFIG_SE_FLAG = "ConfigSE";

        // BGMの再生/停止設定
        public const string PREFS_CONFIG_BGM_FLAG = "ConfigBGM";

        // ボイスのON/OFF設定
        public const string PREFS_CONFIG_VOICE_FLAG = "ConfigVoice";

        // SEの音量設定
        public const string PREFS_CONFIG_SE_VOLUME = "ConfigSEVolume";

        // BGMの音量設定
        public const string PREFS_CONFIG_BGM_VOLUME = "ConfigBGMVolume";

        // 音声の音量設定
        public const string PREFS_CONFIG_VOICE_VOLUME = "ConfigVoiceVolume";

        // 電池消費軽減チェックのON/OFF設定
        public const string PREFS_CONFIG_ENEGY_SAVE_MODE = "EnegySaveMode";

        // プッシュ通知のON/OFF設定
        public const string PREFS_CONFIG_NOTIFICATION = "ConfigNotification";

        // リロード禁止距離設定
        public const string PREFS_CONFIG_SWIPE_THRESHOLD_DISTANCE = "ConfigSwipeThresholdDistance";

        // FBIDがAdMaster経由で送信されたか否か
        public const string PREFS_FACEBOOK_ID_SENT = "FacebookIdSent";

        // ダイアログ広告表示済みフラグ
        public const string PREFS_FIRST_PURCHASE = "FoxFirstPurchase";

        // 同盟移籍ダイアログ広告表示済みフラグ
        public const string PREFS_FIRST_UNION = "FoxFirstUnion";

        // 助っ人申請最終送信時間
        public const string PREFS_LAST_REINFORCEMENT_REQUEST_MESSAGE = "LastReinforcementRequestMessage";

        // ローカルプッシュ用データ
        public const string PREFS_LOCAL_PUSH = "LocalPushData";

        // 同盟チャット既読記録
        public const string PREFS_UNION_CHAT_READ_COMMENT = "UnionChatReadComment";

        // 前回ミッション達成閲覧時刻
        public const string PREFS_LAST_MISSION_VIEW = "LastMissionView";

        // 秘石  ソート順
        public const string PREFS_RUNE_SORT_ORDER = "RuneSortOrder";

        // 現在の最大達成条件ミッションID.
        public const string PREFS_COMPLETED_MISSIONS = "CompletedMissions";

        // ストーリムービー再生の設定
        public const string PREFS_STORY_PLAYBACK_SETTING = "ShouldAlwaysPlayStory";

        public const string PUSH_TAG_PLAYER_ID = "player_id";
        public const string PUSH_TAG_UNION_ID = "union_id";
        public const string PUSH_TAG_ALLOW_PUSH = "allow_push";

        // Localプッシュ ID設定
        public const long LOCAL_PUSH_SOLDIER_FULL_ID = 123456789;

        /// <summary>
        /// Address strings used as given. The three FAQ list entries differ only in their category
        /// parameter, and SITE_ID appears inside them as literal text, so it stays as written
        /// unless a caller replaces it.
        /// </summary>
        public const string OBTEBEX_URL_FAQ = "http://faq.studio.example/fta";
        public const string OBTEBEX_URL_FAQ_GUILD = "http://faq.studio.example/fta/fta/list?site=SITE_ID&category=34";
        public const string OBTEBEX_URL_FAQ_EXPEDITION = "http://faq.studio.example/fta/fta/list?site=SITE_ID&category=33";
        public const string OBTEBEX_URL_FAQ_INHERITANCE = "http://faq.studio.example/fta/fta/list?site=SITE_ID&category=13";
        public const string OBTEBEX_URL_POLICY = "https://www.studio.example/policies/fta.html";
        public const string OBTEBEX_URL_PRIVACY = "https://studio.example/privacypolicy/fta.html";
        public const string OBTEBEX_URL_TERMS = "https://studio.example/terms/fta.html";
        public const string OBTEBEX_URL_AOS = "https://studio.example/aos/fta.html";
        public const string OBTEBEX_URL_CURRENCY = "https://studio.example/gem/fta.html";
        public const string OBTEBEX_URL_INQUIRY = "https://help.studio.example/?action=inquiry_form";
        public const string OBTEBEX_URL_OFFICIAL = "http://fta.studio.example/sp/";
        public const string OBTEBEX_URL_LICENSE = "https://www.studio.example/license/fta.html";
        public const string OBTEBEX_URL_CHAT_TERMS = "https://www.studio.example/terms/fta_chat.html";

        public const float SYNCSOLDIER_INTERVAL_SEC = 5f;

        public const int CRYSTAL_VALIDITY_TERM = 180;

        public const int CRYSTAL_TRANSACTION_RECEIVE_LIMIT = 100000;

        /// <summary>
        /// Each value spells its field name in PascalCase, SUB_BUTTON becoming "SubButton", and all
        /// 28 values differ from each other.
        /// </summary>
        public const string SUB_BUTTON = "SubButton";
        public const string RANKING = "Ranking";
        public const string PRESENT = "Present";
        public const string NOTICE = "Notice";
        public const string UNION_NOTICE = "UnionNotice";
        public const string UNION_INVITE = "UnionInvite";
        public const string UNION_JOIN = "UnionJoin";
        public const string UNION_NOTICE_REQUEST = "UnionNoticeRequest";
        public const string SERIAL_CODE = "SerialCode";
        public const string FRIENDS = "Friends";
        public const string INVITATION_CODE = "InvitationCode";
        public const string PRIVATE_LOBBY = "PrivateLobby";
        public const string PUBLIC_LOBBY = "PublicLobby";
        public const string JOIN_LOBBY = "JoinLobby";
        public const string MULTIPLAY_FRIENDS = "MultiplayFriends";
        public const string SEND_FRIEND_INVITATION = "SendFriendInvitation";
        public const string UNION_RANKING = "UnionRanking";
        public const string CRYSTAL_SHOP = "CrystalShop";
        public const string HELP = "Help";
        public const string SHOP = "Shop";
        public const string BATTLE_MAP = "BattleMap";
        public const string CRYSTAL_CONSUMPTION = "CrystalConsumption";
        public const string INQUIRY = "Inquiry";
        public const string ACCOUNT_TRANSFER_ID = "AccountTransferId";
        public const string ACCOUNT_TRANSFER_SEND_DATA = "AccountTransferSendData";
        public const string ACCOUNT_TRANSFER_CONFIRM_DATA = "AccountTransferConfirmData";
        public const string ACCOUNT_TRANSFER_TAKEOVER = "AccountTransferTakeOver";
        public const string UNION_CHAT_SEND_REINFORCEMENT = "UnionChatSendReinforcement";
    }
}
