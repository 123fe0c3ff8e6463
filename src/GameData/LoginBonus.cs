/*
 * Holds the player's login bonus and ticket bonus state, built from the server's LoginBonus
 * response. RequestLoginBonus clears the stored bonuses and queues a request on the
 * CommunicationEngine. When the response arrives, it parses the JSON through LoadLoginBonus and
 * then calls the caller's callback. The per-type getters and GetLoginBonusDataList read the
 * dictionary filled there, so they give null or an empty list until a response has been loaded.
 * SetLastRequestAt and ShouldShow keep a separate timestamp that decides whether the screen is
 * shown again on a later day.
 */
using System;
using System.Collections.Generic;
using Jalsato.Master;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Service.Noraneco.Master;
using LitJson;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// ログインボーナスデータを保持するクラスです。
    /// 主な使われ方として、サーバーAPI "LoginBonus" で取得したデータを保持します。
    /// </summary>
    [Serializable]
    public partial class LoginBonus
    {
        /// <summary>
        /// Keyed by bonus type, so it holds at most one entry per type. It is null until a response
        /// is loaded, and null again while a new request is pending.
        /// </summary>
        private Dictionary<Master.LoginBonus.Type, LoginBonusData> loginBonuses;

        /// <summary>
        /// Holds only ticket bonuses whose issuingResult was 1. It stays null, not empty, when the
        /// last response issued none.
        /// </summary>
        private List<TicketBonusData> ticketBonuses;

        //サーバーAPIをリクエストした日時 (Unix時間) を保持する変数
        private int lastRequestAt;

        /// <summary>
        /// リストをタイプの昇順で並び替えます。
        /// </summary>
        /// <param name="list">リスト</param>
        private void OrderByDesc(List<LoginBonusData> list)
        {
            // Sorts in place in ascending order of the numeric type value, so a type worth 1 comes
            // before one worth 3. Null and empty lists are left alone.
            if (list != null && list.Count > 0)
            {
                list.Sort((a, b) =>
                {
                    return (int)a.master.type - (int)b.master.type;
                });
            }
        }

        /// <summary>
        /// LoginBonus.LoginBonusData型のリストを返します。
        /// </summary>
        /// <returns> List<LoginBonus.LoginBonusData>型のリスト </returns>
        public List<LoginBonus.LoginBonusData> GetLoginBonusDataList()
        {
            List<LoginBonusData> list = new List<LoginBonusData>();

            // Walks every value of the type enum and keeps only those present in the dictionary.
            // Absent types give fewer entries, and a null dictionary gives an empty list.
            foreach (Master.LoginBonus.Type type in Enum.GetValues(typeof(Master.LoginBonus.Type)))
            {
                LoginBonusData data = GetLoginBonusData(type);
                if (data != null)
                {
                    list.Add(data);
                }
            }

            OrderByDesc(list);

            return list;
        }

        /// <summary>
        /// LoginBonus.TicketBonusData型のリストを返します。
        /// </summary>
        /// <returns> List<LoginBonus.TicketBonusData>型のリスト </returns>
        public List<LoginBonus.TicketBonusData> GetTicketBonusDataList()
        {
            // Returns the stored list itself rather than a copy. It is null when nothing has been
            // loaded or the last response issued no ticket.
            return ticketBonuses;
        }

        /// <summary>
        /// 引数で渡されたタイプと一致する「LoginBonus.LoginBonusData」を返します。
        /// </summary>
        /// <param name="type">ログインボーナスタイプ</param>
        /// <returns>LoginBonus.LoginBonusDataのインスタンス</returns>
        public LoginBonus.LoginBonusData GetLoginBonusData(Master.LoginBonus.Type type)
        {
            // Returns null both when the dictionary is null (nothing loaded yet, or a request
            // pending) and when the type is absent.
            if (loginBonuses != null && loginBonuses.ContainsKey(type))
            {
                return loginBonuses[type];
            }
            return null;
        }

        /// <summary>
        /// 初心者ログインボーナスのデータを返します。
        /// </summary>
        public LoginBonus.LoginBonusData loginBonusBeginner
        {
            get { return GetLoginBonusData(Master.LoginBonus.Type.Beginner); }
        }

        /// <summary>
        /// 週替わりログインボーナスのデータを返します。
        /// </summary>
        public LoginBonus.LoginBonusData loginBonusWeek
        {
            get { return GetLoginBonusData(Master.LoginBonus.Type.Week); }
        }

        /// <summary>
        /// ログインボーナスの累計回数で決まる報酬のデータを返します。
        /// </summary>
        public LoginBonus.LoginBonusData loginBonusTotal
        {
            get { return GetLoginBonusData(Master.LoginBonus.Type.Total); }
        }

        /// <summary>
        /// 特別ログインボーナス1のデータを返します。
        /// </summary>
        public LoginBonus.LoginBonusData loginBonusSpecial1
        {
            get { return GetLoginBonusData(Master.LoginBonus.Type.Special1); }
        }

        /// <summary>
        /// 特別ログインボーナス2のデータを返します。
        /// </summary>
        public LoginBonus.LoginBonusData loginBonusSpecial2
        {
            get { return GetLoginBonusData(Master.LoginBonus.Type.Special2); }
        }

        /// <summary>
        /// 特別ログインボーナス3のデータを返します。
        /// </summary>
        public LoginBonus.LoginBonusData loginBonusSpecial3
        {
            get { return GetLoginBonusData(Master.LoginBonus.Type.Special3); }
        }

        /// <summary>
        /// サーバーAPI"LoginBonus"をリクエストし、実行レスポンスに取得データを保持します。
        /// </summary>
        /// <param name="onReceived">通信完了時に実行するイベント</param>
        public void RequestLoginBonus(Action onReceived)
        {
            // Cleared before sending so the getters return null until the new response has been
            // loaded, rather than older data.
            loginBonuses = null;

            Jalsato.Service.Noraneco.ServerAPI.LoginBonus loginBonus = new Jalsato.Service.Noraneco.ServerAPI.LoginBonus();
            // Runs when the response arrives. It parses the raw JSON text and loads it before
            // notifying the caller, so onReceived always sees the new state.
            loginBonus.onReceiveResponse = new Action<Jalsato.Service.Noraneco.ServerAPI.LoginBonus.Response>((response) =>
            {
                JsonData data = JsonMapper.ToObject(response.json);
                LoadLoginBonus(data);

                if (onReceived != null)
                {
                    onReceived();
                }
            });

            // Queues the command on the shared communication engine; the result comes back only
            // through the callback above.
            CommunicationEngine.GetInstance().AddCommand(loginBonus);
        }

        /// <summary>
        /// 取得したLoginBonusの結果をこのオブジェクトにロードします
        /// </summary>
        private void LoadLoginBonus(JsonData data)
        {
            // Both collections are reset first, so a response whose sections are null leaves them
            // null instead of keeping earlier values.
            loginBonuses = null;
            ticketBonuses = null;

            if (data != null && data["loginBonus"] != null)
            {
                JsonData subData = data["loginBonus"];

                // Each sub-object that is present becomes one entry. Its progress value is passed
                // as the master id of LoginBonusData, and an id with no master throws from that
                // constructor.
                loginBonuses = new Dictionary<Jalsato.Service.Noraneco.Master.LoginBonus.Type, LoginBonusData>();

                if (subData["beginner"] != null)
                {
                    loginBonuses.Add(Jalsato.Service.Noraneco.Master.LoginBonus.Type.Beginner,
                        new LoginBonusData((int)subData["beginner"]["progress"],
                        (string)subData["beginner"]["message"]));
                }

                if (subData["week"] != null)
                {
                    loginBonuses.Add(Jalsato.Service.Noraneco.Master.LoginBonus.Type.Week,
                        new LoginBonusData((int)subData["week"]["progress"],
                        (string)subData["week"]["message"]));
                }

                if (subData["total"] != null)
                {
                    loginBonuses.Add(Jalsato.Service.Noraneco.Master.LoginBonus.Type.Total,
                        new LoginBonusData((int)subData["total"]["progress"],
                        (string)subData["total"]["message"]));
                }

                if (subData["special1"] != null)
                {
                    loginBonuses.Add(Jalsato.Service.Noraneco.Master.LoginBonus.Type.Special1,
                        new LoginBonusData((int)subData["special1"]["progress"],
                        (string)subData["special1"]["message"]));
                }

                if (subData["special2"] != null)
                {
                    loginBonuses.Add(Jalsato.Service.Noraneco.Master.LoginBonus.Type.Special2,
                        new LoginBonusData((int)subData["special2"]["progress"],
                        (string)subData["special2"]["message"]));
                }

                if (subData["special3"] != null)
                {
                    loginBonuses.Add(Jalsato.Service.Noraneco.Master.LoginBonus.Type.Special3,
                        new LoginBonusData((int)subData["special3"]["progress"],
                        (string)subData["special3"]["message"]));
                }
            }
            if (data != null && data["ticketBonuses"] != null)
            {
                JsonData subData = data["ticketBonuses"];
                for (int i = 0; i < subData.Count; i++)
                {
                    // Only entries with issuingResult 1 are stored and credited; all others are
                    // skipped.
                    if ((int)subData[i]["issuingResult"] == 1)
                    {
                        if (ticketBonuses == null)
                        {
                            ticketBonuses = new List<TicketBonusData>();
                        }

                        ticketBonuses.Add(new TicketBonusData((string)subData[i]["amenityLabel"],
                                                             (int)subData[i]["day"],
                                                             (int)subData[i]["quantity"]));

                        // Credits the player's hc with the quantity from the JSON. The stored
                        // TicketBonusData may carry a quantity recomputed from master data in its
                        // constructor.
                        GameDataManager.Instance.player.hc.Add(
                        (int)subData[i]["quantity"]);
                    }
                }
            }
        }
        /// <summary>
        /// ログインボーナスのリクエスト時間を保管します。
        /// </summary>
        /// <param name="time">取得時間</param>
        public void SetLastRequestAt(int time)
        {
            // Stores the request time as Unix time; ShouldShow treats 0 as never requested.
            lastRequestAt = time;
        }

        /// <summary>
        /// 保管されている時間範囲で表示判断をします。
        /// </summary>
        /// <returns>画面の表示判断</returns>
        public bool ShouldShow(int time)
        {
            // No request time has been stored yet, so the screen is shown.
            if (lastRequestAt == 0)
            {
                return true;
            }

            // Both times are converted with ServerTime.ToJstDateTime and only their dates are
            // compared. A request at 23:00 and a check at 01:00 the next day gives true; two times
            // on the same date give false.
            DateTime dt = ServerTime.ToJstDateTime(time);
            DateTime dtRequest = ServerTime.ToJstDateTime(lastRequestAt);
            
            return (dt.Date > dtRequest.Date);
        }

    }
}
