/*
 * Handles a player's server requests and the local state they change: another player's profile,
 * presents, provider messages, tickets, two kinds of tutorial progress, and the player's own
 * characters. Most requests follow one pattern: build a ServerAPI command, attach a response
 * callback that turns the reply into client objects plus an ErrorCode, and queue it with
 * CommunicationEngine, so results reach the caller through onFinish instead of a return value.
 * ReceivePresent and the MyCharacter upgrade methods also change the Player's shared collections
 * and sc, hc and gc. The upgrade methods make those changes before their request is queued. Ticket
 * data comes from JalsatoGameLib.Payment, is cached in ticketDict and is read back through
 * GetTicket.
 */
using LitJson;
using System;
using System.Collections.Generic;
using Jalsato.Master;
using MO = Jalsato.Service.Noraneco.Master.Object;
using MPS = Jalsato.Service.Noraneco.Master.PassiveSkill;

namespace Jalsato.Service.Noraneco.GameData
{
    public partial class Player
    {
        /// <summary>
        /// ユーザー管理情報(プロフェシィ)を取得する
        /// </summary>
        public void GetPlayerInfo(int targetPlayerId, Action<ErrorCode, PlayerInfo> onFinish)
        {
            // The target id is the only request parameter. The callback below builds the result
            // from the reply.
            var command = new Service.Noraneco.ServerAPI.PlayerProfileGet();
            command.request.targetPlayerId = targetPlayerId;
            // info starts as an empty PlayerInfo, so onFinish always gets a non-null object. It is
            // filled in only when the reply has no error and carries a player. In every other case
            // the code stays Unknown.
            command.onReceiveResponse = (response) => {
                ErrorCode   code    = ErrorCode.Unknown;
                PlayerInfo  info    = new PlayerInfo();
                
                switch (response.error) {
                case ServerAPI.Error.NONE:
                    // A reply with Error.NONE but no player still reports Unknown, unlike the list
                    // calls below, which report Ok with an empty result.
                    if (response.player != null) {
                        // The weapon is built first because the character takes it through
                        // SetWeapon before the character itself goes into info.
                        Weapon    weapon    = new Weapon();
                        Character character = new Character();

                        weapon.SetMasterWeaponId(response.player.character.weapon.masterWeaponId);
                        weapon.SetLevel(response.player.character.weapon.level);
                        weapon.SetSkillLevel(response.player.character.weapon.passiveSkillLevel);

                        character.SetMasterObjectId(response.player.character.masterObjectId);
                        character.SetLevel(response.player.character.level);
                        character.SetActiveSkillLevel(response.player.character.activeSkillLevel);
                        character.SetPassiveSkillLevel(response.player.character.passiveSkillLevel);
                        character.SetHp(response.player.character.hp);
                        character.SetAttack(response.player.character.attack);
                        character.SetDefense(response.player.character.defense);
                        character.SetSpCharge(response.player.character.spCharge);
                        character.SetCritical(response.player.character.critical);
                        character.SetWeapon(weapon);

                        info.SetPlayerId(response.player.playerId);
                        info.SetName(response.player.name);
                        info.SetComment(response.player.comment);
                        info.SetRank(response.player.rank);
                        info.SetLastAccessedAt(response.player.lastAccessedAt);
                        info.SetCharacter(character);

                        // Ok is set only after every field has been copied, so a partly built info
                        // is never reported as a success.
                        code = ErrorCode.Ok;
                    }
                    break;
                }
                onFinish(code, info);
            };
            // Queuing is the last step, after onReceiveResponse has been assigned, so the reply
            // always has a handler.
            CommunicationEngine.GetInstance().AddCommand(command);
        }
        /// <summary>
        /// 受け取っていないプレゼント所持数を取得する
        /// </summary>
        public void GetPresentCount (Action<ErrorCode, int> onFinish) 
        {
            var command = new Service.Noraneco.ServerAPI.PlayerPresentCount();
            command.onReceiveResponse = (response) =>
            {
                // If the server reports an error, the caller gets a count of 0 with Unknown, so a
                // 0 means "none" only when the code is Ok.
                int         count   = 0;
                ErrorCode   code    = ErrorCode.Unknown;
                
                switch (response.error) {
                case ServerAPI.Error.NONE:
                    count = response.count;
                    code = ErrorCode.Ok;
                    break;
                }

                onFinish (code, count);
            };
            CommunicationEngine.GetInstance().AddCommand(command);
        }
        /// <summary>
        /// プレゼントを取得する
        /// </summary>
        public void GetPresentList (SortOrder sortOrder, Action<ErrorCode, IList<Present>, int> onFinish)
        {
            // Forwards with offset 0 and limit 0. This overload adds no paging of its own.
            GetPresentList(sortOrder, 0, 0, onFinish);
        }

        public void GetPresentList (SortOrder sortOrder, int offset, int limit, Action<ErrorCode, IList<Present>, int> onFinish) 
        {
            var command = new Service.Noraneco.ServerAPI.PlayerPresentList();
            // The SortOrder value goes to the server as its underlying int.
            command.request.order = (int)sortOrder;
            command.request.offset = offset;
            command.request.limit = limit;
            command.onReceiveResponse = (response) =>
            {
                int                 count   = 0;
                List<Present>  presents    = new List<Present>(); 
                ErrorCode           code    = ErrorCode.Unknown;
                switch (response.error) {
                case ServerAPI.Error.NONE:
                    // If the reply has no presents list, the call still succeeds, with an empty
                    // list and a count of 0.
                    if (response.presents != null) {
                        // The count comes from response.count, not from presents.Count, so it can
                        // differ from the number of entries handed back.
                        count = response.count;
                        for (int i=0; i < response.presents.Count; i++) {
                            Present present = new Present();
                            present.Init(response.presents[i].id,
                                         (Present.Category)response.presents[i].category,
                                         response.presents[i].masterId,
                                         response.presents[i].quantity,
                                         response.presents[i].message,
                                         response.presents[i].expireAt,
                                         0);
                            presents.Add(present);
                        }
                    }
                    code = ErrorCode.Ok;
                    break;
                }

                onFinish (code, presents, count);
            };
            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// プレゼントを受け取る
        /// </summary>
        public void ReceivePresent (List<Present> presents, Action<ErrorCode, List<Present>> onFinish) 
        {
            // Only the ids go to the server. The Present objects stay on the client and are
            // matched to the reply by id.
            List<int> ids = new List<int>();
            for (int i=0; i < presents.Count; i++) {
                ids.Add(presents[i].id);
            }

            var command = new Service.Noraneco.ServerAPI.PlayerPresentReceive();
            command.request.presentIds = ids;
            command.onReceiveResponse = (response) =>
            {
                // This starting value is always replaced, because both switch branches assign
                // code.
                ErrorCode code = ErrorCode.Ok;
                List<Present> received = new List<Present>();

                switch (response.error) {
                case ServerAPI.Error.NONE:

                    // A non-null message is only logged. Which presents failed is found from the
                    // per-present error codes below.
                    if (response.message != null) {
                        Debug.LogWarning("Some of presents were not received: {0}", response.message);
                    }

                    // Each requested present is matched to the reply by id with a nested scan, and
                    // the first match wins (see the break below). A requested present with no
                    // matching reply entry is left out of received entirely. For example, if ids 5
                    // and 7 are sent and the reply lists only 7, with errorCode 0, then received
                    // holds just present 7 with receiveErrorCode Ok.
                    for (int i=0; i < presents.Count; i++ ) {
                        for (int j=0; j < response.presents.Count; j++) {

                            if (response.presents[j].id == presents[i].id) {

                                // Only errorCode 0 changes local state. 1017 maps to ExceedLimit
                                // and any other value maps to Unknown, and in those cases nothing
                                // is credited.
                                switch (response.presents[j].errorCode) {
                                case 0:
                                    switch (presents[i].category) {
                                    case Present.Category.Sc:
                                        // Currency-type presents pass their quantity to the
                                        // matching sc, hc or gc object. No reply data is needed
                                        // for them.
                                        sc.Add (presents[i].quantity);
                                        break;
                                    case Present.Category.Hc:
                                        hc.Add(presents[i].quantity);
                                        break;
                                    case Present.Category.Gc:
                                        gc.Add(presents[i].quantity);
                                        break;
                                    case Present.Category.Item:
                                        AppendItem(presents[i].masterId, presents[i].quantity);
                                        break;
                                    case Present.Category.Material:
                                        AppendMaterial(presents[i].masterId, presents[i].quantity);
                                        break;
                                    case Present.Category.Weapon:
                                        // isNew is taken from the reply. Each id in weaponIds is
                                        // appended together with the present's own masterId, so
                                        // one present can yield several weapons.
                                        presents[i].isNew = response.presents[j].isNew;
                                        foreach (var masterWeaponId in response.presents[j].weaponIds) {
                                            AppendWeaponByMasterWeaponId(masterWeaponId, presents[i].masterId);
                                        }
                                        break;
                                    case Present.Category.Character:
                                        // Each character in the reply gets its weapon appended
                                        // before the character itself. The weapon id the character
                                        // stores is therefore already in the weapon collection,
                                        // which is where MyCharacter.weapon_ looks it up. The
                                        // object master is looked up again on every pass, and each
                                        // pass returns the same master because the key is the
                                        // present's masterId.
                                        foreach (var character in response.presents[j].characters) {
                                            MO.Element object_master = MO.Get(presents[i].masterId);
                                            AppendWeaponByMasterWeaponId(character.weaponId, object_master.masterWeaponId);
                                            AppendCharacter(character.id, presents[i].masterId, character.weaponId);
                                            presents[i].isNew = true;
                                        }
                                        // A character present can also carry materials, which are
                                        // credited whatever number of characters it held.
                                        foreach (var material in response.presents[j].materials) {
                                            AppendMaterial(material.masterItemId, material.quantity);
                                        }
                                        break;
                                    }
                                    // Ok is recorded even for a category with no case above, in
                                    // which case nothing is credited locally.
                                    presents[i].receiveErrorCode = ErrorCode.Ok;
                                    break;
                                case 1017:
                                    presents[i].receiveErrorCode = ErrorCode.ExceedLimit;
                                    break;
                                default:
                                    presents[i].receiveErrorCode = ErrorCode.Unknown;
                                    break;
                                }
                                // Every matched present is added whatever its outcome, so callers
                                // must check receiveErrorCode instead of assuming the items in
                                // received arrived.
                                received.Add (presents[i]);
                                // This leaves the inner loop after the first reply entry with the
                                // same id, so a duplicate entry is never credited twice.
                                break;
                            }
                        }
                    }

                    // ログに受け取ったプレゼント情報を残しておく
                    GameDataManager.Instance.presentHistoryList.Add(received);
                    
                    // Ok here means the request went through. Individual presents may still carry
                    // ExceedLimit or Unknown.
                    code = ErrorCode.Ok;
                    break;
                // On any server error, received stays empty, nothing is added to
                // presentHistoryList, and the caller gets Unknown.
                default:
                    Debug.LogError ("unexpected error " + response.error); 
                    code = ErrorCode.Unknown;
                    break;
                }
                onFinish (code, received);
            };
            CommunicationEngine.GetInstance().AddCommand(command);
        }
        /// <summary>
        /// プレゼント履歴を取得する
        /// </summary>
        public void GetPresentHistoryList (SortOrder sortOrder, int offset, int limit,  Action<ErrorCode, IList<Present>, int> onFinish)
        {
            // Built like GetPresentList, except that offset and limit are always passed explicitly
            // and each entry keeps its receivedAt.
            var command = new Service.Noraneco.ServerAPI.PlayerPresentHistoryList();
            command.request.order = (int)sortOrder;
            command.request.limit = limit;
            command.request.offset = offset;
            command.onReceiveResponse = (response) =>
            {
                int                 count   = 0;
                List<Present>       list    = new List<Present>();
                ErrorCode           code    = ErrorCode.Unknown;
                switch (response.error) {
                case ServerAPI.Error.NONE:
                    // A missing history list still reports Ok, with an empty list and a count of
                    // 0. The count comes from response.count, not from the list length.
                    if (response.history != null) {
                        count = response.count;
                        for (int i=0; i < response.history.Count; i++) {
                            Present present = new Present();
                            present.Init(response.history[i].id,
                                         (Present.Category)response.history[i].category,
                                         response.history[i].masterId,
                                         response.history[i].quantity,
                                         response.history[i].message,
                                         response.history[i].expireAt,
                                         response.history[i].receivedAt);
                            list.Add(present);
                        }
                    }
                    code = ErrorCode.Ok;
                    break;
                }

                onFinish (code, list, count);
            };
            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// プロバイダー（GREE公式）からのメッセージ件数
        /// </summary>
        public void CountProviderMessage (Action<ErrorCode, ProviderMessageCount> onFinish)
        {
            // Both the total and the unread figure come from one request and are returned together
            // in one object.
            var command = new Service.Noraneco.ServerAPI.ProviderMessageCount();
            command.onReceiveResponse = (response) =>
            {
                ErrorCode                   code    = ErrorCode.Unknown;
                // On error the caller still gets a non-null object, carrying whatever defaults a
                // new ProviderMessageCount holds.
                ProviderMessageCount        count   = new ProviderMessageCount();
                switch (response.error) {
                case ServerAPI.Error.NONE:
                    code = ErrorCode.Ok;
                    // The count and unread values are copied only when Error.NONE, alongside the
                    // Ok code.
                    count.SetCount(response.count);
                    count.SetUnread(response.unread);
                    break;
                }

                onFinish (code, count);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }
        /// <summary>
        /// プロバイダー（GREE公式）からのメッセージを読む
        /// </summary>
        public void ReadProviderMessage (Action<ErrorCode, IList<ProviderMessage>> onFinish)
        {
            // No parameters are sent. Whatever the server returns is copied one field at a time
            // into ProviderMessage objects.
            var command = new Service.Noraneco.ServerAPI.ProviderMessageRead();
            command.onReceiveResponse = (response) =>
            {
                ErrorCode           code      = ErrorCode.Unknown;
                List<ProviderMessage> messages = new List<ProviderMessage>();
                switch (response.error) {
                case ServerAPI.Error.NONE:
                    // Ok is set before the null check, so a reply with no messages list is a
                    // success with an empty list.
                    code = ErrorCode.Ok;
                    if (response.messages != null) {
                        for (int i=0; i < response.messages.Count; i++) {
                            var message = new ProviderMessage();
                            message.SetId(response.messages[i].id);
                            message.SetSubject(response.messages[i].subject);
                            message.SetMessage(response.messages[i].message);
                            message.SetSendAt(response.messages[i].sendAt);
                            message.SetExpireAt(response.messages[i].expireAt);
                            message.SetReadAt(response.messages[i].readAt);
                            messages.Add(message);
                        }
                    }
                    break;
                }
                onFinish (code, messages);
            };
            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// Returns null both before GetTicketList has ever run and for a label with no cached
        /// ticket.
        /// </summary>
        public Ticket GetTicket(string amenityLabel)
        {
            if (ticketDict == null) return null;
            // ContainsKey guards the indexer, which would throw KeyNotFoundException for a missing
            // label.
            if (ticketDict.ContainsKey(amenityLabel))
            {
                return ticketDict[amenityLabel];
            }
            return null;
        }

        public void GetTicketList(Action<ErrorCode> onFinish)
        {
            // The cache is replaced with an empty dictionary before the query is issued. Until the
            // success callback fills it, GetTicket returns null for every label. After a failure
            // it stays empty.
            ticketDict = new Dictionary<string, Ticket>();
            JalsatoGameLib.Payment.queryTicketStatus (
                (List<JalsatoGameLib.Ticket> ticketList) => {
                foreach(JalsatoGameLib.Ticket jalsatoTicket in ticketList) {
                    Ticket ticket = new Ticket();
                    ticket.amenityLabel = jalsatoTicket.AmenityLabel;
                    ticket.startDate = jalsatoTicket.TicketStartDatetime;
                    ticket.endDate = jalsatoTicket.TicketEndDatetime;
                    // A nonzero AllowNextPurchase becomes true.
                    ticket.allowNextPurchase = (jalsatoTicket.AllowNextPurchase != 0);
                    ticket.validDays = jalsatoTicket.ValidDays;
                    // Dictionary.Add throws ArgumentException if two tickets share an amenity
                    // label, so labels must be unique in one status result.
                    ticketDict.Add(ticket.amenityLabel, ticket);
                }
                // onFinish may be null. The query still refreshes ticketDict in that case.
                if (onFinish != null) {
                    onFinish (ErrorCode.Ok);
                }
                },
                (int code, string error) => {
                // The library's code and error text are dropped, and any failure reaches the
                // caller as Unknown.
                if (onFinish != null) {
                    onFinish (ErrorCode.Unknown);
                }
                }
            );
        }

        /// <summary>
        /// Tracks advanced tutorial steps as independent bits of one ulong, so they can be finished
        /// in any order. Instances come only from Load. IsDone reads the bits, and DoProgress sets
        /// bits locally and reports them to the server.
        /// </summary>
        public class AdvancedTutorial
        {
            /// <summary>
            /// チュートリアルの進捗
            /// </summary>
            [Flags] public enum Progress : ulong {
                /// <summary>
                /// Each member is one bit, from bit 0 (Tutorial01) up to bit 54 (Tutorial55). The
                /// (ulong) cast matters: with a plain int 1, shift counts are masked to five bits,
                /// so 1 &lt;&lt; 32 would give 1 and Tutorial33 would collide with Tutorial01.
                /// </summary>
                Tutorial01 = (ulong)1 <<  0,
                Tutorial02 = (ulong)1 <<  1,
                Tutorial03 = (ulong)1 <<  2,
                Tutorial04 = (ulong)1 <<  3,
                Tutorial05 = (ulong)1 <<  4,
                Tutorial06 = (ulong)1 <<  5,
                Tutorial07 = (ulong)1 <<  6,
                Tutorial08 = (ulong)1 <<  7,
                Tutorial09 = (ulong)1 <<  8,
                Tutorial10 = (ulong)1 <<  9,
                Tutorial11 = (ulong)1 << 10,
                Tutorial12 = (ulong)1 << 11,
                Tutorial13 = (ulong)1 << 12,
                Tutorial14 = (ulong)1 << 13,
                Tutorial15 = (ulong)1 << 14,
                Tutorial16 = (ulong)1 << 15,
                Tutorial17 = (ulong)1 << 16,
                Tutorial18 = (ulong)1 << 17,
                Tutorial19 = (ulong)1 << 18,
                Tutorial20 = (ulong)1 << 19,
                Tutorial21 = (ulong)1 << 20,
                Tutorial22 = (ulong)1 << 21,
                Tutorial23 = (ulong)1 << 22,
                Tutorial24 = (ulong)1 << 23,
                Tutorial25 = (ulong)1 << 24,
                Tutorial26 = (ulong)1 << 25,
                Tutorial27 = (ulong)1 << 26,
                Tutorial28 = (ulong)1 << 27,
                Tutorial29 = (ulong)1 << 28,
                Tutorial30 = (ulong)1 << 29,
                Tutorial31 = (ulong)1 << 30,
                Tutorial32 = (ulong)1 << 31,
                Tutorial33 = (ulong)1 << 32,
                Tutorial34 = (ulong)1 << 33,
                Tutorial35 = (ulong)1 << 34,
                Tutorial36 = (ulong)1 << 35,
                Tutorial37 = (ulong)1 << 36,
                Tutorial38 = (ulong)1 << 37,
                Tutorial39 = (ulong)1 << 38,
                Tutorial40 = (ulong)1 << 39,
                Tutorial41 = (ulong)1 << 40,
                Tutorial42 = (ulong)1 << 41,
                Tutorial43 = (ulong)1 << 42,
                Tutorial44 = (ulong)1 << 43,
                Tutorial45 = (ulong)1 << 44,
                Tutorial46 = (ulong)1 << 45,
                Tutorial47 = (ulong)1 << 46,
                Tutorial48 = (ulong)1 << 47,
                Tutorial49 = (ulong)1 << 48,
                Tutorial50 = (ulong)1 << 49,
                Tutorial51 = (ulong)1 << 50,
                Tutorial52 = (ulong)1 << 51,
                Tutorial53 = (ulong)1 << 52,
                Tutorial54 = (ulong)1 << 53,
                Tutorial55 = (ulong)1 << 54,
            };

            /// <summary>
            /// Holds every finished bit. Only DoProgress changes it after construction.
            /// </summary>
            Progress progress_;

            /// <summary>
            /// The private constructor forces callers to go through Load.
            /// </summary>
            private AdvancedTutorial (Progress p) 
            {
                progress_ = p;
            }

            public Progress progress { get { return progress_; } }


            public static AdvancedTutorial Load (Progress p)
            {
                return new AdvancedTutorial(p);
            }

            /// <summary>
            /// 指定したチュートリアルを終了しているかどうか。
            /// </summary>
            /// <returns><c>true</c>, if done <c>false</c> otherwise.</returns>
            /// <param name="p">POST.</param>
            public bool IsDone (Progress p)
            {
                // With a mask of several flags this is true if any one of them is set, not all.
                // For example, with progress 0b101 (Tutorial01 and Tutorial03), IsDone(Tutorial02
                // | Tutorial03) gives 0b100, which is not 0, so the result is true. IsDone of 0 is
                // always false.
                return (progress & p) != 0;
            }

            /// <summary>
            /// 指定したチュートリアルの進捗を進める。
            /// </summary>
            /// <param name="p">P.</param>
            public void DoProgress (Progress p, Action onReceived = null) {
                var cmd = new Service.Noraneco.ServerAPI.PlayerTutorialProgress();
                // The bit is merged locally before the request is queued, so IsDone sees it at
                // once. The response callback does not undo it.
                progress_ = progress_ | p;
                // Only the newly passed bits are sent, not the merged total.
                cmd.request.value = (ulong)p;
                cmd.request.type = 2; // Advanced
                cmd.onReceiveResponse = (response) => {
                    if (onReceived != null) {
                        // onReceived runs for any response, with no check of its error.
                        onReceived();
                    }
                };
                CommunicationEngine.GetInstance().AddCommand(cmd);
            }
        }

        /// <summary>
        /// Tracks basic tutorial progress as one ordered stage value, which is compared with &lt;
        /// rather than tested bit by bit. Main stages step by 100, with sub-steps at +1 and +2
        /// between them. TutorialEnd has the same value as Tutorial_EX_0 (1000), and
        /// Tutorial_EX_End has the same value as Tutorial_EX_7 (1700). Those pairs are equal in
        /// every comparison, and ToString may show either name.
        /// </summary>
        public class BasicTutorial
        {
            /// <summary>
            /// チュートリアルの進捗
            /// </summary>
            public enum Progress {
                /// <summary>チュートリアル未開始</summary>
                TutorialStart           = 0,
                /// <summary>戦闘チュートリアル：リーフの説明</summary>
                Tutorial1               = 100,
                /// <summary>戦闘チュートリアル：リーファの説明</summary>
                Tutorial2               = 200,
                /// <summary>戦闘チュートリアル：パラメータ解説終了時</summary>
                Tutorial3               = 300,
                /// <summary>戦闘チュートリアル：ガチャ開始前</summary>
                Tutorial4               = 400,
                Tutorial4_1             = 401,  // 追加のAdvancedTutorialチェック用
                Tutorial4_2             = 402,  // 追加のAdvancedTutorialチェック用
                /// <summary>戦闘チュートリアル：ガチャ開始</summary>
                Tutorial5               = 500,
                /// <summary>
                /// Sub-steps keep their order inside a stage, for example 500 &lt; 501 &lt; 502
                /// &lt; 600, so comparisons against the next main stage still hold.
                /// </summary>
                Tutorial5_1             = 501,
                Tutorial5_2             = 502,
                /// <summary>戦闘チュートリアル：ガチャ終了</summary>
                Tutorial6               = 600,
                Tutorial6_1             = 601,
                // 　追加チュートリアル
                /// <summary>バトル初回：強化するためのキャラ選択と強化ボタンを指示</summary>
                Tutorial_EX_0           = 1000,
                /// <summary>バトル初回：Tutorial_EX_0からの追加チュートリアル。キャラ強化をタップしてもらう</summary>
                Tutorial_EX_0_1         = 1001,
                /// <summary>バトル初回：Tutorial_EX_0からの追加チュートリアル。強レア以上のキャラが強化素材として選択できない説明</summary>
                Tutorial_EX_0_2         = 1002,
                /// <summary>初回バトル後、ステージクリア後</summary>
                Tutorial_EX_1           = 1100,
                /// <summary>初回バトル後、ゲームデータ更新判定の直前</summary>
                Tutorial_EX_1_1         = 1101,
                /// <summary>初回バトル後、ゲームデータ更新開始前</summary>
                Tutorial_EX_1_2         = 1102,
                /// <summary>初回バトル後、ゲームデータ更新判定より後</summary>
                Tutorial_EX_1_3         = 1103,
                /// <summary>初回バトル～ガチャ前：ストーリーを読むよう指示</summary>
                Tutorial_EX_3           = 1300,
                /// <summary>
                /// The EX stages start at 1000, above every battle stage, so any EX value compares
                /// as past Tutorial6.
                /// </summary>
                Tutorial_EX_3_1         = 1301,
                /// <summary>ガチャチュートリアル：ガチャ説明</summary>
                Tutorial_EX_4           = 1400,
                Tutorial_EX_4_1         = 1401,
                Tutorial_EX_4_2         = 1402,
                /// <summary>ガチャチュートリアル：ガチャ結果</summary>
                Tutorial_EX_5           = 1500,
                Tutorial_EX_5_1         = 1501,
                Tutorial_EX_5_2         = 1502,
                Tutorial_EX_5_3         = 1503,
                Tutorial_EX_5_4         = 1504,
                /// <summary>ガチャチュートリアル：部屋演出停止</summary>
                Tutorial_EX_6           = 1600,
                Tutorial_EX_6_1         = 1601,
                /// <summary>ガチャチュートリアル：次回ガチャ開始</summary>
                Tutorial_EX_7           = 1700,
                /// <summary> このEnumより小さいTutorialは最後まで終えている</summary>
                TutorialEnd             = 1000,
                /// <summary> このEnumより小さいTutorialは最後まで終えている</summary>
                Tutorial_EX_End         = 1700,
            }

            /// <summary>
            /// Set by Load and changed later only by OnFinishedCharacterGacha. DoProgress in this
            /// class does not update it.
            /// </summary>
            Progress progress_;

            private BasicTutorial (Progress p) 
            {
                progress_ = p;
            }

            public Progress progress { get { return progress_; } }


            public static BasicTutorial Load (Progress p)
            {
                return new BasicTutorial(p);
            }

            /// <summary>
            /// 指定したチュートリアルの進捗を進める
            /// </summary>
            /// <param name="p">P.</param>
            public void DoProgress (Progress p, Action onReceived = null) {
                var cmd = new Service.Noraneco.ServerAPI.PlayerTutorialProgress();
                // The stage goes from enum to int to ulong, so the request carries the stage
                // number itself, for example 501 for Tutorial5_1. All members are non-negative, so
                // the widening keeps the value.
                cmd.request.value = (ulong)(int)p;
                // Unlike AdvancedTutorial.DoProgress, this sends the stage without changing
                // progress_. The local value stays as loaded until OnFinishedCharacterGacha runs
                // or Load is called again.
                cmd.request.type = 1; // Basic
                cmd.onReceiveResponse = (response) => {
                    if (onReceived != null) {
                        onReceived();
                    }
                };
                CommunicationEngine.GetInstance().AddCommand(cmd);
            }

            /// <summary>
            /// チュートリアル中のガチャ
            /// </summary>
            /// <returns><c>true</c>, if character gacha was done <c>false</c> otherwise.</returns>
            public bool IsFirstTimeCharacterGacha ()
            {
                // True for any stage below 600. For example Tutorial5_2 (502) gives true, while
                // Tutorial6 (600), Tutorial6_1 and every EX stage give false.
                return progress_ < Progress.Tutorial6;
            }

            /// <summary>
            /// 最初のキャラ召喚が終わったら呼び出すこと
            /// </summary>
            public void OnFinishedCharacterGacha ()
            {
                // Only the local value changes and no request is sent. It is an assignment rather
                // than a raise, so a stored Tutorial_EX_3 (1300) would become 600.
                progress_ = Progress.Tutorial6;
            }
        }

        private partial class MyCharacter : Character, GameDataCollectionElementBase, IMyCharacter
        {
            /// <summary>
            /// The object is unusable until LoadData or Init fills its fields and AttachPlayer
            /// links the owner.
            /// </summary>
            public MyCharacter () {}

            /// <summary>
            /// Null until AttachPlayer. weapon_, CanEvolve, Evolve, CanLevelUp and LevelUp all read
            /// through it, so calling them earlier throws NullReferenceException.
            /// </summary>
            Player   player_;
            /// <summary>
            /// Only the weapon's id is stored. The weapon object is looked up from the player each
            /// time it is needed.
            /// </summary>
            int      weaponId;

            /// <summary>
            /// Not cached. Each read calls TryGet on the owner's weapon collection, so a weapon
            /// replaced there is picked up on the next access.
            /// </summary>
            public MyWeapon weapon_ { get { return player_.weaponCollection_.TryGet(this.weaponId); } } 
            
            /// <summary>
            /// Exposes the same lookup through the IWeapon interface that Character declares.
            /// </summary>
            public override IWeapon  weapon { get { return this.weapon_; } }

            /// <summary>
            /// The master passive skills associated with this Object character.
            /// </summary>
            public IEnumerable<MPS.Element> GetMasterPassiveSkills () {
                // Walks every passive skill slot of the master object and yields the skill
                // GetMasterPassiveSkill picks for it, skipping slots that give null. Because this
                // is an iterator, nothing is read until the caller enumerates it, and each
                // enumeration reflects the current level.
                List<MO.PassiveSkill> passiveSkills = this.masterObject.GetPassiveSkills();
                for (int i = 0; i < passiveSkills.Count; i++) {
                    MPS.Element masterPassiveSkill = this.GetMasterPassiveSkill(i);
                    if ( masterPassiveSkill != null ) {
                        yield return masterPassiveSkill;
                    }
                }
            }
            /// <summary>
            /// i番目のマスターデータから個別レベルを満たしていたらfinal版のスキルを取得して返します。
            /// </summary>
            public MPS.Element GetMasterPassiveSkill (int i) {
                // The slot list is fetched again here, so the index check below matches the list
                // that is actually read.
                List<MO.PassiveSkill> passiveSkills = this.masterObject.GetPassiveSkills();
                if ( 0 <= i && i < passiveSkills.Count ) {
                    int finalMasterPassiveSkillId = passiveSkills[i].finalMasterPassiveSkillId;
                    int finalPassiveSkillUnlockedLevel = passiveSkills[i].finalPassiveSkillUnlockedLevel;
                    // ファイナル版が存在している かつ キャラが条件開放レベルを満たしている
                    if ( 0 < finalMasterPassiveSkillId && 0 < finalPassiveSkillUnlockedLevel && this.level >= finalPassiveSkillUnlockedLevel ) {
                        MPS.Element myPassiveSkill = MPS.Get(finalMasterPassiveSkillId);
                        // When the final id qualifies but is missing from the master, the result
                        // is null. The base skill is not used as a fallback.
                        if( myPassiveSkill == null ) {
                            Debug.LogError("finalMasterPassiveSkill{0} not found: Object={1}, PassiveSkill={2}", i+1, masterObject.id, finalMasterPassiveSkillId);
                            return null;
                        }
                        return myPassiveSkill;
                    }
                    // ここからは開放条件を満たしていない場合のみ
                    if ( 0 < passiveSkills[i].masterPassiveSkillId ) {
                        MPS.Element myPassiveSkill = MPS.Get(passiveSkills[i].masterPassiveSkillId);
                        if( myPassiveSkill == null ) {
                            Debug.LogError("masterPassiveSkill{0} not found: Object={1}, PasssiveSkill={2}", i+1, this.masterObject.id, passiveSkills[i].masterPassiveSkillId);
                            return null;
                        }
                        return myPassiveSkill;
                    }
                }
                // An index outside the slot list, or a slot with neither id usable, returns null.
                // GetMasterPassiveSkills filters these out.
                return null;
            }

            /// <summary>
            /// Restores a character from its JSON record. Each field is read through
            /// Utils.TryGetInt, and the stat and skill levels come from the record itself instead
            /// of the master's starting values that Init uses.
            /// </summary>
            public void LoadData (JsonData data) {
                this.SetId(Utils.TryGetInt(data, "id"));
                this.SetMasterObjectId(Utils.TryGetInt(data, "masterObjectId"));
                this.SetAttackAwakeningUnlocked(Utils.TryGetInt(data, "attackAwakeningUnlocked"));
                this.SetDefenseAwakeningUnlocked(Utils.TryGetInt(data, "defenseAwakeningUnlocked"));
                this.SetCriticalAwakeningUnlocked(Utils.TryGetInt(data, "criticalAwakeningUnlocked"));
                this.SetHpAwakeningUnlocked(Utils.TryGetInt(data, "hpAwakeningUnlocked"));
                this.SetSpChargeAwakeningUnlocked(Utils.TryGetInt(data, "spChargeAwakeningUnlocked"));

                this.SetAttackLevel(Utils.TryGetInt(data, "attackLevel"));
                this.SetDefenseLevel(Utils.TryGetInt(data, "defenseLevel"));
                this.SetHpLevel(Utils.TryGetInt(data, "hpLevel"));
                this.SetSpChargeLevel(Utils.TryGetInt(data, "spChargeLevel"));
                this.SetCriticalLevel(Utils.TryGetInt(data, "criticalLevel"));
                this.SetPassiveSkillLevel(Utils.TryGetInt(data, "passiveSkillLevel"));
                this.SetActiveSkillLevel(Utils.TryGetInt(data, "activeSkillLevel"));

                // Only the id is kept. Whether that weapon exists is found out later, when weapon_
                // does the lookup.
                this.weaponId = Utils.TryGetInt(data, "weaponId");
                this.SetCreatedAt(Utils.TryGetInt(data, "createdAt"));
                this.SetUpdatedAt(Utils.TryGetInt(data, "updatedAt"));
            }
            public void Init (int id, int masterObjectId, int weaponId) {

                // Server time is truncated to int and used for both created and updated
                // timestamps, so a new character starts with them equal.
                int            now          = (int)ServerTime.now;

                this.SetId(id);
                this.SetMasterObjectId(masterObjectId);

                // The starting levels are read after SetMasterObjectId, the same order Evolve
                // follows when it switches to the evolved master id before resetting levels.
                this.SetAttackLevel(masterEnhancement.attackLevelInit);
                this.SetDefenseLevel(masterEnhancement.defenseLevelInit);
                this.SetHpLevel(masterEnhancement.hpLevelInit);
                this.SetSpChargeLevel(masterEnhancement.spChargeLevelInit);
                this.SetCriticalLevel(masterEnhancement.criticalLevelInit);

                // New characters always start with both skill levels at 1.
                this.SetPassiveSkillLevel(1);
                this.SetActiveSkillLevel(1);

                this.weaponId = weaponId;

                this.SetCreatedAt(now);
                this.SetUpdatedAt(now);
            }

            /// <summary>
            /// Must be called before any method that touches the owner. It also writes this
            /// character's id into its weapon, so the weapon points back at the character holding
            /// it.
            /// </summary>
            public void AttachPlayer (Player player) {
                this.player_ = player;
                // No character id is written when the weapon lookup returns null.
                if (this.weapon_ != null) {
                    this.weapon_.SetCharacterId(this.id);
                }
            }
            
            /// <summary>
            /// Checks run in a fixed order and the first failure is returned. For example, a
            /// character that is not owned and also lacks sc reports NotOwn. Evolve relies on this
            /// returning Ok before it changes anything.
            /// </summary>
            public ErrorCode CanEvolve () {

                if (!player_.characterCollection.Contains (this)) {
                    return ErrorCode.NotOwn;
                }

                // An evolution target of 0 means the character cannot evolve further, which is
                // reported as ExceedLimit.
                if (this.masterObject.evolveToMasterObjectId == 0) {
                    return ErrorCode.ExceedLimit;
                }

                // The character has to be at its enhancement master's maximum level before it can
                // evolve.
                if (this.level < this.masterEnhancement.GetLevelMax()) {
                    return ErrorCode.LevelShortage;
                }

                var materials  = this.masterEnhancement.GetRequiredMaterialsToEvolve();
                foreach (var material in materials) {
                    // Every required material must be held in the needed quantity. The first
                    // shortfall stops the check.
                    if (!player_.materialCollection_.Contains (material.Key, material.Value)) {
                        return ErrorCode.MaterialShortage;
                    }
                }

                // The sc check comes last, so a material shortage is reported ahead of a currency
                // shortage.
                if (player_.sc.amount < this.masterEnhancement.evolveSc) {
                    return ErrorCode.ScShortage;
                }

                return ErrorCode.Ok;
            }
            
            /// <summary>
            /// Rejects with an exception unless CanEvolve is Ok, then applies the result locally
            /// before queuing the request: materials are consumed, sc is spent, the master id
            /// switches and the stat levels reset. The callback only logs a failed response and
            /// restores none of these changes.
            /// </summary>
            public void Evolve () {

                ErrorCode errorCode = CanEvolve ();

                if (errorCode != ErrorCode.Ok) {
                    throw new NoranecoException (string.Format ("Cannot evolve character: {0},{1}.", this.id, errorCode));
                }

                var command                     = new Service.Noraneco.ServerAPI.PlayerCharacterEvolve();
                // The costs are read, and spent at the Subtract below, while the old master id is
                // still set. SetMasterObjectId further down changes which master the later reads
                // refer to.
                var materials                   = this.masterEnhancement.GetRequiredMaterialsToEvolve ();

                foreach (var material in materials) {
                    this.player_.materialCollection_.Consume (material.Key, material.Value);
                }

                player_.sc.Subtract (this.masterEnhancement.evolveSc);
                command.UpdateAfter ();

                // After this switch, masterEnhancement is read again, so the levels below reset to
                // the new master's starting values.
                this.SetMasterObjectId (this.masterObject.evolveToMasterObjectId);
                this.SetAttackLevel (this.masterEnhancement.attackLevelInit);
                this.SetDefenseLevel (this.masterEnhancement.defenseLevelInit);
                this.SetHpLevel (this.masterEnhancement.hpLevelInit);
                this.SetSpChargeLevel (this.masterEnhancement.spChargeLevelInit);
                this.SetCriticalLevel (this.masterEnhancement.criticalLevelInit);

                // Only the character id is sent with the request.
                command.request.characterId = this.id;
                command.onReceiveResponse = (response) => {
                    if (!response.success) {
                        Debug.LogError ("unexpected response error code : " + response.error); 
                    }
                };
                CommunicationEngine.GetInstance().AddCommand(command);
            }
            
            /// <summary>
            /// The order of checks decides which error is reported: sc first, then materials, then
            /// level ranges, then a no-change request. For example, if the attack level is 3, its
            /// max is 10 and 12 is requested, the result is ExceedLimit, but only when the price is
            /// affordable. Otherwise ScShortage is reported.
            /// </summary>
            public ErrorCode CanLevelUp (int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel) {

                int price = this.GetRequiredScToLevelUp (attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);

                if (this.player_.sc.amount < price) {
                    return ErrorCode.ScShortage;
                }

                var materials = this.GetRequiredMaterialsToLevelUp (attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);
                foreach (var material in materials) {
                    // Each material is looked up by master item id and its held quantity compared
                    // with the amount needed.
                    IMaterial playersMaterial = this.player_.materialCollection.TryGetByMasterItemId (material.Key);
                    if (playersMaterial.quantity < material.Value) {
                        return ErrorCode.MaterialShortage;
                    }
                }

                // Every requested level must lie between the current level and that stat's max,
                // inclusive. Levels cannot go down. For example, with defense at 5 and a max of 8,
                // any value from 5 to 8 passes.
                if (attackLevel   < this.attackLevel   || this.GetAttackLevelMax()    < attackLevel ||
                    defenseLevel  < this.defenseLevel  || this.GetDefenseLevelMax()   < defenseLevel ||
                    hpLevel       < this.hpLevel       || this.GetHpLevelMax()        < hpLevel ||
                    spChargeLevel < this.spChargeLevel || this.GetSpChargeLevelMax () < spChargeLevel ||
                    criticalLevel < this.criticalLevel || this.GetCriticalLevelMax()  < criticalLevel) {
                    return ErrorCode.ExceedLimit;
                }

                // A request equal to the current levels in all five stats is rejected as
                // InvalidParameter, so the server never receives an empty level-up.
                if (attackLevel   == this.attackLevel && 
                    defenseLevel  == this.defenseLevel && 
                    hpLevel       == this.hpLevel && 
                    spChargeLevel == this.spChargeLevel && 
                    criticalLevel == this.criticalLevel) {
                    return ErrorCode.InvalidParameter;
                }

                return ErrorCode.Ok;
            }

            /// <summary>
            /// Rejects with an exception unless CanLevelUp is Ok. Otherwise it applies the costs
            /// and new levels locally, then queues the request. No response callback is set.
            /// </summary>
            public void LevelUp (int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel) {

                ErrorCode errorCode = CanLevelUp (attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);

                if (errorCode != ErrorCode.Ok) {
                    throw new NoranecoException (string.Format ("Cannot level up character: id={0}, errorCode={1}.", this.id, errorCode));
                }

                // 1. 必要な素材と価格を求める
                var materials   = this.GetRequiredMaterialsToLevelUp (attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);
                // The price and materials are worked out before the Set calls below, while the
                // character still holds its current levels.
                int price       = this.GetRequiredScToLevelUp (attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);

                // 2. 分かる範囲でサーバーと同様に更新する
                // 2.1. マテリアルを減らす
                foreach (var material in materials) {
                    this.player_.materialCollection_.Consume (material.Key, material.Value);
                }

                // 2.2. テクニカルストーンを減らす
                // Made before the spend, as in Evolve, so that its before balances are the unspent ones.
                var command = new Service.Noraneco.ServerAPI.PlayerCharacterLevelUp ();
                // The price spent here is the one computed above, and it equals the figure
                // CanLevelUp checked against the balance.
                this.player_.sc.Subtract (price);
                command.UpdateAfter ();

                // 2.3. 合成されたキャラのレベルを更新する
                this.SetAttackLevel (attackLevel);
                // Every stat is set to its requested target. Stats whose target equals the current
                // value are simply rewritten unchanged.
                this.SetDefenseLevel (defenseLevel);
                this.SetHpLevel (hpLevel);
                this.SetSpChargeLevel (spChargeLevel);
                this.SetCriticalLevel (criticalLevel);

                // 3. リクエストオブジェクトへパラメータをセットする
                command.request.characterId = this.id;
                // The request carries the five target levels themselves, not the amounts to add.
                command.request.attackLevel = attackLevel;
                command.request.defenseLevel = defenseLevel;
                command.request.hpLevel = hpLevel;
                command.request.spChargeLevel = spChargeLevel;
                command.request.criticalLevel = criticalLevel;

                // 4. コマンドバッファに登録する
                CommunicationEngine.GetInstance ().AddCommand (command);
            }
        }
    }
}
