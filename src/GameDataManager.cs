/*
 * Holds the game's loaded state as a single ScriptableObject that Load rebuilds from one JSON
 * string. Load warns subscribers of the old instance through onDestroy, creates a fresh instance,
 * and fills the player, mission list, announcement and mission badge data from the parsed object.
 * It also creates the gacha, login bonus and present history objects with no JSON input. Update is
 * a no-op until Load has set ready, and then passes the server time to the player. Callers reach
 * the data through the static Instance and read-only properties.
 */
using System;
using LitJson;
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ゲームデータクラス.
    /// </summary>
    [Serializable]
    public class GameDataManager : ScriptableObject
    {
        /// <summary>
        /// Starts with an empty delegate, so Load can invoke it even when nothing has subscribed.
        /// </summary>
        public event Action onDestroy = delegate() { };

        /// <summary>
        /// データがロード済みならtrue、それ以外はfalse.
        /// </summary>
        private bool ready;

        /// <summary>
        /// プレイヤデータ.
        /// </summary>
        [SerializeField]
        private GameData.Player player_;

        /// <summary>
        /// ガチャデータ.
        /// </summary>
        [SerializeField]
        private GameData.Gacha gacha_;

        /// <summary>
        /// ログインボーナスデータ.
        /// </summary>
        [SerializeField]
        private GameData.LoginBonus loginBonus_;

        /// <summary>
        /// お知らせデータ.
        /// </summary>
        [SerializeField]
        private GameData.Announcement announcement_;

        /// <summary>
        /// ミッションリストデータ.
        /// </summary>
        [SerializeField]
        private GameData.MissionList missionList_;

        /// <summary>
        /// ミッションバッジデータ.
        /// </summary>
        [SerializeField]
        private GameData.MissionBadge missionBadge_;


        /// <summary>
        /// プレゼント受け取り履歴情報.
        /// </summary>
        [SerializeField]
        private GameData.PresentHistoryList presentHistoryList_;

        /// <summary>
        /// The instance.
        /// </summary>
        private static GameDataManager instance;

        /// <summary>
        /// Prevents a default instance of the <see cref="GameDataManager"/> class from being created.
        /// </summary>
        private GameDataManager()
        {
        }

        /// <summary>
        /// プレイヤデータ.
        /// </summary>
        public GameData.Player player
        {
            get { return this.player_; }
        }

        /// <summary>
        /// ガチャデータ.
        /// </summary>
        public GameData.Gacha gacha
        {
            get { return this.gacha_; }
        }

        /// <summary>
        /// ログインボーナスデータ.
        /// </summary>
        public GameData.LoginBonus loginBonus
        {
            get { return this.loginBonus_; }
        }

        /// <summary>
        /// お知らせデータ.
        /// </summary>
        public GameData.Announcement announcement
        {
            get { return this.announcement_; }
        }

        /// <summary>
        /// ミッションリストデータ.
        /// </summary>
        public GameData.MissionList missionList
        {
            get { return this.missionList_; }
        }

        /// <summary>
        /// ミッションバッジデータ.
        /// </summary>
        public GameData.MissionBadge missionBadge
        {
            get { return this.missionBadge_; }
        }

        /// <summary>
        /// プレゼント受け取り履歴クラス.
        /// </summary>
        public GameData.PresentHistoryList presentHistoryList
        {
            get { return this.presentHistoryList_; }
        }

        /// <summary>
        /// 更新処理.
        /// </summary>
        public void Update()
        {
            // Stays false until Load has built the player, which keeps the call on player_ below
            // from running on a null field.
            if (!this.ready)
            {
                return;
            }

            // Reads the server clock once and passes that value down, so the player update works
            // from a single time.
            int now = ServerTime.now;
            this.player_.Update(now);
        }

        /// <summary>
        /// ロード.
        /// </summary>
        /// <param name="json">ロードするjson.</param>
        public static void Load(string json)
        {
            // Before replacing the old instance, fires its onDestroy so holders such as
            // GameDataUpdater can unsubscribe and drop their reference.
            if (instance != null)
            {
                instance.onDestroy();
            }

            // The new instance is assigned before parsing. If the JSON check below throws,
            // Instance is this empty object with ready false, so Update does nothing.
            instance = ScriptableObject.CreateInstance<GameDataManager>();

            var data = JsonMapper.ToObject(json);
            var dic = data as System.Collections.IDictionary;
            // The top level must be a JSON object, because every later read uses a named key, such
            // as "debug" or "announcement".
            if (dic == null)
            {
                throw new NoranecoException("not a dictionary");
            }

            // The debug section is optional: it is skipped when the key is absent or the value is
            // null, and otherwise each array entry is passed in turn.
            if (dic.Contains("debug") == true && data["debug"] != null)
            {
                for (var i = 0; i < data["debug"].Count; i++)
                {
                    Jalsato.Service.Noraneco.GameData.Debugparam.LoadData(data["debug"][i]);
                }
            }

            // Player is built from the whole top-level object, not from one key.
            instance.player_ = GameData.Player.Load(data);

            // Set right after the player loads, since the player is the only field that Update
            // reads.
            instance.ready = true;

            instance.gacha_ = new GameData.Gacha();

            instance.loginBonus_ = new GameData.LoginBonus();

            instance.announcement_ = new Jalsato.Service.Noraneco.GameData.Announcement();
            // Unlike the player, the announcement gets only the value under its own key.
            instance.announcement_.Load(data["announcement"]);

            // Like the player, the mission list reads from the whole top-level object.
            instance.missionList_ = GameData.MissionList.Load(data);

            instance.missionBadge_ = new GameData.MissionBadge();
            instance.missionBadge_.Load(data["missionBadge"]);

            // Created empty. It takes nothing from the JSON during Load.
            instance.presentHistoryList_ = new GameData.PresentHistoryList();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static GameDataManager Instance { get { return instance; } }
    }
}
