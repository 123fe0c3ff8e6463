/*
 * Polls guild chat messages from the server and posts new ones, passing loaded lists to a
 * registered onBuild callback and updating an unread badge on the chat view. Create or Init must
 * run first: they set ready, load the last-viewed time from PlayerPrefs, and Create also adds the
 * chat view that Update, Show and the badge rely on. For guild members, Update calls Get on every
 * call while the view exists; Get lets only one load out at a time through the ready flag and
 * moves fromTime forward, so each load asks for the span since the previous request. Posting runs
 * as a coroutine that checks words with Moderation before sending and pauses list building through
 * stopRefreshList while it works.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GuildChat = Jalsato.Service.Noraneco.GameData.GuildChat;
using UIManager = Jalsato.Service.Common.UIManager;
using MasterText = Jalsato.Service.Noraneco.Master.MasterText;
using ErrorCode = Jalsato.Service.Noraneco.GameData.ErrorCode;

namespace Jalsato.Service.Noraneco
{
    public class GuildChatManager : Singleton<GuildChatManager>
    {
        /// <summary>
        /// 開いている状態のインターバル (秒)
        /// </summary>
        const float OPEN_INTERVAL = 3;
        /// <summary>
        /// 閉じている状態のインターバル (秒)
        /// </summary>
        const float CLOSE_INTERVAL = 5;

        /// <summary>
        /// Gets a value indicating whether this <see cref="GuildChatManager"/> is ready.
        /// </summary>
        /// <value><c>true</c> if ready; otherwise, <c>false</c>.</value>
        public bool ready { get; private set; }
        /// <summary>
        /// 追加データの表示（次の開始時刻で停止するか）
        /// </summary>
        /// <value><c>true</c> if stop refresh list; otherwise, <c>false</c>.</value>
        public bool stopRefreshList { get; private set; }

        /// <summary>
        /// 表示するかを登録するコールバック。
        /// </summary>
        System.Action<List<GuildChat>> onBuild;
        /// <summary>
        /// Raises the clear event.
        /// </summary>
        System.Action onClear;

        /// <summary>
        /// The guild chat.
        /// </summary>
        GuildChatController guildChat;

        /// <summary>
        /// 起始時間
        /// </summary>
        double fromTime;
        /// <summary>
        /// 最終閲覧時間
        /// </summary>
        double prevLoadTime;

        /// <summary>
        /// Set to 3 seconds by OpenChat and to 5 seconds by CloseChat, Create and Init.
        /// </summary>
        public float interval { get; private set; }
        static Action<ErrorCode> ctu;
        string DATA_NAME = "PrevLoadChatTime";

        /// <summary>
        /// Last count returned by GetUnreadNum, measured against prevLoadTime, and shown as the
        /// view's badge.
        /// </summary>
        int unreadNum;

        bool forceHide;
        /// <summary>
        /// Opening and closing both store the current server time as the last-viewed time, so
        /// messages up to now stop counting as unread.
        /// </summary>
        public void OpenChat()
        {
            Instance.SavePrevTime(ServerTime.now);
            interval = OPEN_INTERVAL;
        }
        public void CloseChat()
        {
            Instance.SavePrevTime(ServerTime.now);
            interval = CLOSE_INTERVAL;
        }

        /// <summary>
        /// Create this instance.
        /// </summary>
        public void Create(bool isMemberOfGuild)
        {
            // The view is added and initialised before Show, which needs guildChat.
            // stopRefreshList ends false here, whatever Show just set it to.
            guildChat = (GuildChatController)UIManager.instance.AddView("guildChat");
            guildChat.externalManageFlag = true;
            guildChat.Init();
            Show(isMemberOfGuild);
            this.isMemberOfGuild = isMemberOfGuild;
            stopRefreshList = false;
            LoadPrevTime();
            ready = true;

            interval = CLOSE_INTERVAL;
        }

        bool _isMemberOfGuild = false;
        public bool isMemberOfGuild
        {
            get { return _isMemberOfGuild; }
            private set { _isMemberOfGuild = value; }
        }
        /// <summary>
        /// Setting this to false makes the next Update call Stop instead of loading.
        /// </summary>
        public void SetMemberOfGuildFlag(bool flag)
        {
            isMemberOfGuild = flag;
        }

        /// <summary>
        /// Destroy this instance.
        /// </summary>
        public void Destroy()
        {
            UIManager.instance.RemoveView(guildChat);
        }

        /// <summary>
        /// Get ignores calls while a load is pending, so calling it on every Update sends at most
        /// one request at a time. Errors are handled inside Get, so the empty callback only
        /// satisfies the signature.
        /// </summary>
        public void Update()
        {
            if (guildChat != null)
            {
                if (!isMemberOfGuild)
                {
                    Stop();
                    return;
                }


                Get(error => { }, false);
            }

        }

        /// <summary>
        /// Init the specified onBuild, onClear.
        /// </summary>
        /// <param name="onBuild">On build.</param>
        /// <param name="onClear">On clear.</param>
        public void Init(Action<List<GuildChat>> onBuild, Action onClear)
        {
            // fromTime is reset to 0, so the next load asks for everything from time 0 up to now.
            // Setting ready here also lets a Get go out while an earlier one is still pending.
            this.onBuild = onBuild;
            this.onClear = onClear;
            stopRefreshList = false;
            fromTime = 0;

            LoadPrevTime();
            ready = true;
            interval = CLOSE_INTERVAL;
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public void Stop()
        {
            // With onBuild null, later loads still run but build nothing until Init registers a
            // callback again. For non-members Update repeats this on every call.
            onBuild = null;
            Show(false);
            stopRefreshList = true;
            ready = true;
        }
        public void Show(bool flag)
        {
            // Hiding the view also blocks list building, and showing it allows building again.
            guildChat.gameObject.SetActive(flag);
            stopRefreshList = !flag;
        }

        /// <summary>
        /// Clear this instance.
        /// </summary>
        public void Clear()
        {
            // guildChat is nulled after the view is removed, which makes Update stop polling until
            // Create runs again.
            if (onClear != null)
            {
                onClear();
            }

            UIManager.instance.RemoveView(guildChat);
            guildChat = null;
            stopRefreshList = false;
            ready = true;
        }

        /// <summary>
        /// Get the specified action.
        /// </summary>
        /// <param name="action">Action.</param>
        public void Get(Action<ErrorCode> onFinish, bool isFirstTime = false)
        {

            // A call made while a load is pending returns at once and never calls onFinish.
            if (!ready) return;
            ready = false;

            var now = ServerTime.now;
            var to = (double)now;
            // from keeps this request's start so that a failure can restore it. With fromTime 0
            // and now 1000, the request covers 0 to 1000 and fromTime becomes 1000 once it is
            // sent; if it fails before another load goes out, fromTime returns to 0.
            var from = fromTime;
            if (DebugSettingData.instance.guildChatDebugLogMode)
            {
                var f = (int)fromTime;
                var t = (int)to;
                Toast.SharedInstance().PopupMessage(string.Format("LoadGuildChat from {0} to {1}", f, t));
            }

            var playerId = NoranecoMain.Instance.UserId;
            GameDataManager.Instance.player.LoadGuildChat(fromTime, to, (error, list) =>
            {
                ready = true;
                // A failed load hands its window back to the next one, unless another load has
                // been sent since this one.
                if (error != ErrorCode.Ok && fromTime == to)
                {
                    fromTime = from;
                }
                if (error == ErrorCode.Ok)
                {
                    // onBuild is null before Init and after Stop, and stopRefreshList is true
                    // while the view is hidden or a post is in progress. In those cases the loaded
                    // messages are dropped, although fromTime has already moved past them.
                    if (onBuild != null && !stopRefreshList)
                    {
                        // もし最初の読み込みじゃなければ、
                        if (!isFirstTime)
                        {
                            // リストの中から自分の発言を消す。
                            var removeTemp = new List<GuildChat>(list);
                            // The loop walks a copy because removing from list while enumerating
                            // it would throw. On every load except the first, messages whose
                            // playerId matches the current user are left out.
                            foreach (var data in removeTemp)
                            {
                                if (data.playerId == playerId)
                                {
                                    list.Remove(data);
                                }
                            }
                        }
                        onBuild(list);

                        // 未読の数を取る
                        unreadNum = guildChat.guildChatMenu.guildChatMessageList
                                                           .GetUnreadNum(playerId, prevLoadTime);
                        guildChat.SetBadge(unreadNum);

                        if (DebugSettingData.instance.guildChatDebugLogMode && list != null && list.Count > 0)
                        {
                            Toast.SharedInstance().PopupMessage("LoadGuildChat new message");
                            foreach (var chat in list)
                            {
                                var t = (int)chat.time;
                                Toast.SharedInstance().PopupMessage(t + " : " + chat.message);
                            }
                        }
                    }
                }
                else if (error != ErrorCode.NotGuildMember)
                {
                    var webView = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
                    webView.SetMessageOKMode(MasterText.Localize("guild_chat_modal_title_0001"),
                                             MasterText.Localize("guild_chat_desc_0001"),
                                             MasterText.Localize("button_label_0001"),
                                             CommonButtonWidget.CommonButtonType.Normal,
                                             null);
                }


                if (onFinish != null)
                {
                    onFinish(error);
                }
            });

            // Runs right after the request is sent, not in the callback, so a load sent while this
            // one is in flight starts at this request's end time.
            fromTime = to;
        }

        /// <summary>
        /// While a post is running, input is guarded and list building is paused. The empty-message
        /// exit, the rejected-word exit and the server callback each undo both.
        /// </summary>
        IEnumerator PostMessage(string message, Action<ErrorCode> onFinish)
        {
            stopRefreshList = true;

            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput (true);
            // A blank or whitespace message ends the coroutine without calling onFinish.
            if (UIUtility.IsNullOrWhiteSpace(message))
            {
                stopRefreshList = false;
                 SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput (false);
                yield break;
            }

            // NGワードチェック
            var done = false;
            var errorFlag = false;
            string errorMessage = string.Empty;
            Moderation.Instance.ValidateWord(message, (success, error) =>
            {
                errorMessage = error;
                if (!success)
                {
                    errorFlag = true;
                }
                done = true;
            });
            // Waits one frame per pass until the ValidateWord callback sets done; if that callback
            // runs synchronously, the loop is skipped.
            while (!done)
            {
                yield return null;
            }

            // A rejected word shows the text returned by Moderation and ends without posting or
            // calling onFinish.
            if (errorFlag)
            {
                if (DebugSettingData.instance.guildChatDebugLogMode)
                {
                    Toast.SharedInstance().PopupMessage("GameLib : " + errorMessage);
                }

                SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput (false);
                stopRefreshList = false;
                var modal = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "msg");
                modal.SetMessageOKMode(MasterText.Localize("guild_chat_modal_title_0002"),
                                         errorMessage,
                                         MasterText.Localize("button_label_0001"),
                                         CommonButtonWidget.CommonButtonType.Normal,
                                         null);
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                yield break;
            }

            // This runs before the server request, so it is not undone when the post later fails.
            guildChat.PostForList(message);

            GameDataManager.Instance.player.PostGuildChat(GuildChat.MessageType.Text, message, (error) =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput (false);
                stopRefreshList = false;
                if (error == ErrorCode.Ok)
                {
                }
                else
                {
                    var webView = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
                    webView.SetMessageOKMode(MasterText.Localize("guild_chat_modal_title_0003"),
                                             MasterText.Localize("guild_chat_desc_0002"),
                                             MasterText.Localize("button_label_0001"),
                                             CommonButtonWidget.CommonButtonType.Normal,
                                             null);
                }


                if (onFinish != null)
                {
                    onFinish(error);
                }
            });

        }

        /// <summary>
        /// Post the specified message.
        /// </summary>
        /// <param name="message">Message.</param>
        public void Post(string message, Action<ErrorCode> onFinish)
        {
            // Returns at once. onFinish arrives only from the server post callback, so the
            // blank-message and rejected-word paths never report back.
            SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(PostMessage(message, onFinish));
        }

        public void LoadPrevTime()
        {
            // With no saved value this is 0, so every message from another player that
            // GetUnreadNum considers can count as unread.
            prevLoadTime = PlayerPrefs.GetInt(DATA_NAME, 0);
        }
        /// <summary>
        /// PlayerPrefs stores an int, so the saved value drops any fraction: 1234.7 is kept in
        /// memory but saved as 1234, and that is what LoadPrevTime reads back.
        /// </summary>
        public void SavePrevTime(double time)
        {
            prevLoadTime = time;
            PlayerPrefs.SetInt(DATA_NAME, (int)prevLoadTime);
        }


    }
}
