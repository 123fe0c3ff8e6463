/*
 * Sends server commands one at a time from Unity's Update loop, posting each with a WebClient and
 * signed headers, and for most commands gzip-compressing and AES-encrypting the body first.
 * Completion handlers do not act on replies directly; they queue closures under lock(this) into
 * actionList, and Update runs those closures on the next frame. A single deadline, timeoutTime, is
 * set on every send and cleared when a completion closure runs; if it passes, Update shows a retry
 * popup. Failed replies and replies the command asks to retry go through Retry, which resends
 * currentCommand after its retryInterval until maxRetry is used up, then shows a popup.
 * IRtsCommand commands skip the HTTP path and report back through OnReceiveRts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Jalsato.Service.Common.Crypt;
using Jalsato.Service.Noraneco.ServerAPI;
using RtsClient;
using Izanagi.Common;

namespace Jalsato.Service.Noraneco
{
    public sealed class CommunicationEngine : MonoBehaviour, IServerComm
    {
        // 通信タイムアウト(s)（オンザフライ）
        private const float timeout = 30;
        // 通信タイムアウト(s)（デバッグ操作専用）
        private const float masterTimeout = 1200;
        // WebClientの設定
        private const string method = "POST";

        // 通信確立後（リクエストボディに含まれる通信形式）
        [Flags]
        public enum PayloadType
        {
            /// <summary>
            /// The combined flags are sent as a decimal integer in X-NORANECO-PAYLOADTYPE, and
            /// GetPayload reads them back the same way; a compressed and encrypted body is
            /// Json|Compress|Crypt = 0x31, sent as "49".
            /// </summary>
            Json     = 0x00000001,
            Compress = 0x00000010,
            Crypt    = 0x00000020,
        }

        /// <summary>
        /// Set by Awake or GetInstance and cleared by DestroyInstance; the static methods rely on
        /// it.
        /// </summary>
        private static CommunicationEngine instance;

        // 認証用
        private int? playerId;

        /// <summary>
        /// サーバーのベースURIを設定して、アプリケーション内で共有します。
        /// </summary>
        public static string APIRoot { get; set; }

        /// <summary>
        /// Holds closures queued by AddAction from the completion handlers; Update runs and clears
        /// them under the same lock.
        /// </summary>
        private System.Collections.Generic.List<System.Action> actionList = new System.Collections.Generic.List<System.Action>();
        /// <summary>
        /// Holds pending commands in AddCommand order; Update dequeues the next one only when
        /// commandsOnTheFly is empty.
        /// </summary>
        private System.Collections.Generic.Queue<ICommand> commandQueue = new System.Collections.Generic.Queue<ICommand>();
        /// <summary>
        /// Only Update adds to this set, and only when it is empty, so it holds at most one command
        /// at a time; removing that command is what lets the next queued command start.
        /// </summary>
        private System.Collections.Generic.HashSet<ICommand> commandsOnTheFly = new System.Collections.Generic.HashSet<ICommand>();

        /// <summary>
        /// サーバーから返される多重応答を防ぐための MessageId を保持しています。
        /// </summary>
        private int messageId = 1;
        // リトライ用
        private ICommand currentCommand;
        // タイムアウト処理用
        private float timeoutTime = float.MaxValue;

        // 同時エラーは一回だけ
        private bool readyForErrorPopup = true;

        // データ不整合発生時に外部に知らせるためのイベント
        public event System.Action<string, string> onDataMismatch;

        /// <summary>
        /// The client of the latest send; Send sets it under lock and the completion handlers clear
        /// it only if it is still the same client, so the timeout and CancelCommand always cancel
        /// the newest request.
        /// </summary>
        private WebClient webClient;

        private CommunicationEngine()
        {
        }

        public void Awake()
        {
            // The most recently awakened component becomes the shared instance and replaces any
            // earlier one.
            instance = this;
        }

        /// <summary>
        /// シングルトンです。
        /// </summary>
        public static IServerComm GetInstance()
        {
            if (instance == null)
            {
                // On first use this creates a host GameObject, and AddComponent triggers Awake,
                // which also assigns instance.
                var gameObject = new GameObject("CommunicationEngine");
                instance = gameObject.AddComponent<CommunicationEngine>();
            }

            return instance;
        }

        public static void DestroyInstance()
        {
            if (instance != null)
            {
                UnityEngine.GameObject.Destroy(instance.gameObject);
                // Destroy takes effect at the end of the frame, so the OnDestroy call that follows
                // finds instance already null and does nothing.
                instance = null;
            }
        }

        public void Start()
        {
            // 証明書の検証を設定する
            ServicePointManager.ServerCertificateValidationCallback = ValidateCertificate;
        }

        public void Update()
        {
            try
            {
                // タイムアウトチェック
                if (Time.realtimeSinceStartup > this.timeoutTime)
                {
                    // Resetting the deadline first makes the popup fire once per timeout rather
                    // than on every later frame.
                    this.timeoutTime = float.MaxValue;
                    OpenRetryPopup(3005, Master.MasterText.Localize("NO_CONNECTION"));
                    lock (this)
                    {
                        // Dropping the queued closures discards replies that have not been handled
                        // yet, and CancelAsync makes the client report Cancelled, which
                        // IsCompleted logs and ignores.
                        this.actionList.Clear();
                        if (this.webClient != null)
                        {
                            this.webClient.CancelAsync();
                        }
                    }
                    // Nothing is dequeued in this frame; a new command starts only after the
                    // on-the-fly command is removed.
                    return;
                }

                lock (this)
                {
                    foreach (var action in this.actionList)
                    {
                        action();
                    }
                    this.actionList.Clear();
                }

                // Because of the on-the-fly check, commands A, B and C added together go out as A,
                // then B only after A is removed, and so on.
                if (this.commandQueue.Count > 0 && this.commandsOnTheFly.Count == 0)
                {
                    var command = this.commandQueue.Dequeue();
                    this.commandsOnTheFly.Add(command);

                    IRtsCommand rtsCommand;
                    if ((rtsCommand = command as IRtsCommand) == null)
                    {
                        Send(command);
                    }
                    else
                    {
                        // Real-time commands reply through this event, and OnReceiveRts removes
                        // them from the on-the-fly set on a later frame.
                        rtsCommand.onReceiveRts += OnReceiveRts;
                        rtsCommand.Send();
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception in this frame drops the pending closures and shows popup code
                // 3002.
                this.actionList.Clear();
                var message = string.Empty;
                var debugMessage = string.Empty;
                Debug.LogWarning(e);
                OpenRetryPopup(3002, message, debugMessage);
            }
        }

        public void OnDestroy()
        {
            DestroyInstance();
        }

        public void AddCommand(ICommand command)
        {
            // Message ids follow enqueue order starting at 1, so the first command gets 1 and the
            // second gets 2; the retry count starts from zero for the Retry check.
            command.SetMessageId(this.messageId);
            command.retryCount = 0;
            if (this.onDataMismatch != null)
            {
                // Only handlers subscribed at the time of this call are attached; later
                // subscribers do not reach commands that are already queued.
                command.onDataMismatch += this.onDataMismatch;
            }

            this.messageId++;
       
            this.commandQueue.Enqueue(command);
        }

        public void CancelCommand(ICommand command)
        {
            // The web request is cancelled only when this command is on the fly and a client is
            // busy; removing it from the set lets Update start the next command.
            if (this.commandsOnTheFly.Contains(command) && this.webClient != null && this.webClient.IsBusy)
            {
                this.webClient.CancelAsync();
                this.commandsOnTheFly.Remove(command);
            }
            if (this.commandQueue.Contains(command))
            {
                // Queue has no remove method, so it is rebuilt in order, dropping every element
                // reference-equal to the command.
                var backup = this.commandQueue;
                this.commandQueue = new System.Collections.Generic.Queue<ICommand>();
                while(backup.Count > 0)
                {
                    var c = backup.Dequeue();
                    if (c != command)
                    {
                        this.commandQueue.Enqueue(c);
                    }
                }
            }
        }

        /// <summary>
        /// 認証用
        /// StorageService.playerId を使用する
        /// </summary>
        public void SetPlayerId(int playerId)
        {
            // Until this is called, playerId is null: no X-NORANECO-XUID header is sent, and the
            // null value renders as an empty string in the signature base string.
            this.playerId = playerId;
        }

        /// <summary>
        /// リトライ処理
        /// </summary>
        private void Retry(ICommand command, System.Exception e = null)
        {
            // retryCount starts at 0; with maxRetry 3, the first failure (0+1<3) and the second
            // (1+1<3) resend, and the third (2+1<3 is false) shows a popup, so maxRetry counts
            // every attempt, the first one included. ReSend always resends currentCommand.
            if (command.retryCount + 1 < command.maxRetry)
            {
                StartCoroutine(this.ReSend());
                return;
            }

            // Once retries run out, NO_RESPONSE shows code 3003 with a localized text; any other
            // error shows 3004 with the error's name.
            if (command.error == Error.NO_RESPONSE)
            {
              OpenRetryPopup(3003, Master.MasterText.Localize("error_msg_network_unreachable"));
            }
            else
            {
                var debugMessage = string.Empty;
                OpenRetryPopup(3004, command.error.ToString(), debugMessage);
            }
        }

        /// <summary>
        /// 指定秒後にリトライを実行
        /// </summary>
        private System.Collections.IEnumerator ReSend()
        {
            // The new count is computed before the wait and stored after it, and Send then makes
            // this command current again.
            var nextRetryCount = this.currentCommand.retryCount + 1;
            yield return new UnityEngine.WaitForSeconds(this.currentCommand.retryInterval);
            this.currentCommand.retryCount = nextRetryCount;
            Debug.Log("retrying[" + this.currentCommand.retryCount + "]: command=" + this.currentCommand.RequestPayload());
            Send(this.currentCommand);
        }

        private void OnReceive(ICommand command, string payload, string request)
        {
            // The command parses the reply first; the flags checked below are read after that
            // parse.
            command.OnReceive(payload, request);

            if (command.shouldRetry)
            {
                // A command being retried stays on the fly, so no queued command starts until its
                // retries finish.
                Retry(command, null);
                return;
            }

            if (command.shouldModifyCommandsInQueue)
            {
                // This lets the command edit pending commands before Update dequeues the next one.
                command.ModifyQueue(this.commandQueue);
            }

            this.commandsOnTheFly.Remove(command);
        }

        /// <summary>
        /// 現在時刻取得
        /// </summary>
        public static long GetMsec()
        {
            var now = System.DateTime.Now;
            // Ticks are 100 ns units, so dividing by TicksPerMillisecond (10,000) gives local-time
            // milliseconds counted from DateTime's zero point.
            var msec = now.Ticks / System.TimeSpan.TicksPerMillisecond;
            return msec;
        }

        private void OpenRetryPopup(int errorCode, string message, string debugMessage = "")
        {
            // While a popup is open, further errors are ignored; each of the three buttons sets
            // the flag again.
            if (!this.readyForErrorPopup)
            {
                return;
            }

            // ポップアップ中は他のポップアップを出さない
            this.readyForErrorPopup = false;
            // The buttons resend currentCommand, restart the game, or drop currentCommand from the
            // on-the-fly set so the queue can move on.
            ErrorPopup.Show(
                ErrorType.Network,
                errorCode,
                message,
                () =>
                {
                    // リトライ
                    StartCoroutine(this.ReSend());

                    this.readyForErrorPopup = true;
                },
                () =>
                {
                    // やり直す
                    NoranecoMain.Instance.Restart(false);

                    this.readyForErrorPopup = true;
                },
                () =>
                {
                    // キャンセル
                    this.commandsOnTheFly.Remove(this.currentCommand);
                    this.readyForErrorPopup = true;
                });
        }

        private void OnReceive(ICommand command, byte[] data, string request, WebHeaderCollection headers)
        {
            string payload = GetPayload(data, headers);
            OnReceive(command, payload, request);
        }

        /// <summary>
        /// 変換処理抜き取るのゆ
        /// </summary>
        private string GetPayload(byte[] data, WebHeaderCollection headers)
        {
            // ペイロードタイプ取得
            var payloadType = PayloadType.Json;
            // Without headers or the type header the body is treated as plain JSON; int.Parse
            // reads the decimal flags, so "49" turns on both decryption and decompression, and a
            // non-numeric value throws FormatException.
            if (headers != null)
            {
                var payload = headers.Get("X-NORANECO-PAYLOADTYPE");
                if (payload != null)
                {
                    payloadType = (PayloadType)int.Parse(payload);
                }
            }

            // 暗号化されていたら復号
            if (payloadType.HasFlag(PayloadType.Crypt))
            {
                // The Crypt flag can only be set when headers is non-null. Without an IV header
                // the bytes pass through undecrypted.
                var ivPayload = headers.Get("X-NORANECO-CRYPT-IV");
                if (ivPayload != null)
                {
                    data = Jalsato.Service.Common.Crypt.Aes.Decrypt(data, GetPassword(), ivPayload);
                }
            }

            // 圧縮されていたら圧縮解除
            if (payloadType.HasFlag(PayloadType.Compress))
            {
                // Decrypting before decompressing reverses Send, which compresses first and
                // encrypts second.
                data = Izanagi.Common.IzanagiUtil.Gunzip(data);
            }

            // TrimEndして末端のNULLを取り除く
            return Encoding.UTF8.GetString(data).Trim('\0');
        }

        private void OnReceiveRts(ICommand command, RtsResponse response)
        {
            // Removal is deferred to Update, so it happens in order with the other queued
            // closures.
            AddAction(() =>
            {
                this.commandsOnTheFly.Remove(command);
            });
        }

        private void Send(ICommand command)
        {
            // The server and endpoint are joined as they are, with no separator added.
            string url = command.server + command.endPoint;

            // ReSend and the popup buttons act on this field, so it must name the command being
            // sent.
            this.currentCommand = command;

            var requestPayload = command.RequestPayload();

            // デバイスの情報。
            string deviceInfo =
                UnityEngine.SystemInfo.operatingSystem + "::" +
                string.Empty + "::" + // Build番号はOSで取得できない為非対応。Build番号が取れるプラグインがあるが、ライセンス料が発生する為非採用。
                UnityEngine.SystemInfo.deviceModel + "::" +
                UnityEngine.SystemInfo.deviceName;

            // payloadをJSON化したものをpostDataに入れる
            var postData = requestPayload;

            // The same time string goes into the signed base string and the X-NORANECO-EVENTIME
            // header.
            var eventtime = ServerTime.now.ToString();

            // payloadのHash化
            var bodyHash = System.Convert.ToBase64String(GetSha1(requestPayload));

            // 署名
            var baseString = "/game_client/" + command.endPoint + "::" + this.playerId.ToString() + "::" + bodyHash + "::" + eventtime;
            // The base string joins "/game_client/" and the endpoint, the player id, the body hash
            // and the event time with "::", so a change to any of these changes the signature.
            var signature = GGLP.sign(baseString);

            PayloadType payloadType = PayloadType.Json;
            byte[] sendData = null;
            byte[] ivData = null;
            // MetaAll and MaintenanceGet go as plain strings with payload type 1; every other
            // command is gzipped and then encrypted, with type 49.
            if (command is MetaAll || command is MaintenanceGet)
            {
                // do nothing
            }
            else
            {
                var rawData = System.Text.Encoding.UTF8.GetBytes(postData);
                // 圧縮
                rawData = Izanagi.Common.IzanagiUtil.Gzip(rawData);
                payloadType |= PayloadType.Compress;

                // 暗号化
                payloadType |= PayloadType.Crypt;
                if (payloadType.HasFlag(PayloadType.Crypt))
                {
                    // Encrypt returns the IV through ivData, which is sent as a header so
                    // GetPayload-style decoding can use it.
                    rawData = Jalsato.Service.Common.Crypt.Aes.Encrypt(rawData, GetPassword(), out ivData);
                }

                sendData = rawData;
            }

            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                client.Headers.Add("Accept", "application/json");
                if (this.playerId != null)
                {
                    client.Headers.Add("X-NORANECO-XUID", this.playerId.ToString());
                }
                client.Headers.Add("X-NORANECO-AUTH-ENABLED", "true");
                client.Headers.Add("X-NORANECO-DEVICEINFO", deviceInfo);
                client.Headers.Add("X-NORANECO-EVENTIME", eventtime);
                client.Headers.Add("X-NORANECO-BODYHASH", bodyHash);
                client.Headers.Add("X-NORANECO-SIGNATURE", signature);
                client.Headers.Add("X-NORANECO-PAYLOADTYPE", "" + (int)payloadType);

                if (ivData != null)
                {
                    // BitConverter.ToString gives "0A-1B-…", so removing the dashes leaves two
                    // uppercase hex characters per byte.
                    var encodedIvData = System.BitConverter.ToString(ivData).Replace("-", string.Empty);
                    client.Headers.Add("X-NORANECO-CRYPT-IV", encodedIvData);
                }

                ServicePointManager.ServerCertificateValidationCallback = ValidateCertificate;
                if (sendData != null)
                {
                    client.UploadDataCompleted += DataCompleted;
                    // The command travels as the user state, and the completion handlers read it
                    // back through e.UserState.
                    client.UploadDataAsync(new Uri(url), null, sendData, command);
                }
                else
                {
                    client.UploadStringCompleted += StringCompleted;
                    client.UploadStringAsync(new Uri(url), null, requestPayload, command);
                }

                // タイムアウト設定
                if (command is DevLog)
                {
                    // DevLog commands get 1200 s and all others 30 s from realtimeSinceStartup; a
                    // request sent at 100 s times out after 130 s.
                    this.timeoutTime = UnityEngine.Time.realtimeSinceStartup + masterTimeout;
                }
                else
                {
                    this.timeoutTime = UnityEngine.Time.realtimeSinceStartup + timeout;
                }

                lock (this)
                {
                    // This is written under the lock because the completion handlers clear it
                    // under the same lock.
                    this.webClient = client;
                }
            }
        }

        /// <summary>
        /// 証明書の検証
        /// </summary>
        private bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // エラーが発生していない場合は、判定OK
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                // With no policy errors the certificate is accepted right away.
                return true;
            }

            // ホスト名不一致や証明書なしは、判定NG
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
            {
                // A host name mismatch or a missing certificate is rejected without further
                // checks.
                return false;
            }

            // エラーのステータス毎に検証
            for (int chainIndex = 0; chainIndex < chain.ChainStatus.Length; chainIndex++)
            {
                // 失効状態不明は無視
                if (chain.ChainStatus[chainIndex].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    // それ以外は再度、証明書の検証を実行
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 30);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                    bool chainIsValid = chain.Build((X509Certificate2)certificate);

                    // 検証に失敗したら独自のエラーを返す
                    if (!chainIsValid)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private byte[] GetSha1(string baseString)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(baseString);

            // Returns the 20-byte SHA-1 digest of the UTF-8 bytes.
            var sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            var hash = sha1.ComputeHash(bytes);
            return hash;
        }

        /// <summary>
        /// 文字列送信の通信終了時の処理
        /// </summary>
        private void StringCompleted(System.Object sender, System.Net.UploadStringCompletedEventArgs e)
        {
            lock (this)
            {
                // The field is cleared only if it still points at this client, so a newer client
                // stored by a later Send is kept.
                if (this.webClient == sender)
                {
                    this.webClient = null;
                }
            }
            AddAction(() =>
            {
                // Clearing the deadline when the closure runs stops the timeout check from firing
                // for a reply that already arrived.
                this.timeoutTime = float.MaxValue;
                if (!IsCompleted(e))
                {
                    return;
                }

                ICommand command = (ICommand)e.UserState;
                OnReceive(command, e.Result, command.RequestPayload());
            });
        }

        private void DataCompleted(System.Object sender, UploadDataCompletedEventArgs e)
        {
            WebHeaderCollection headers = null;
            lock(this)
            {
                var client = (WebClient)sender;
                // The response headers are read here and carried into the closure, so GetPayload
                // can find the payload type and IV.
                headers = client.ResponseHeaders;
                if (this.webClient == client)
                {
                    this.webClient = null;
                }
            }

            AddAction(() =>
            {
                this.timeoutTime = float.MaxValue;
                if (!IsCompleted(e))
                {
                    return;
                }

                ICommand command = (ICommand)e.UserState;
                OnReceive(command, e.Result, command.RequestPayload(), headers);
            });
        }

        /// <summary>
        /// Returns true only on success. Cancellation returns false with no retry; an error may
        /// first pass a 400 or 500 body to the command, then always calls Retry and returns false.
        /// </summary>
        private bool IsCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            var command = (ICommand)e.UserState;

            if (e.Cancelled)
            {
                Debug.LogWarning("cancelled: " + command.RequestPayload());
                return false;
            }

            // e.Error != null は通信が止まったとか、
            // UploadValuesメソッドがタイムアウトしたとか、
            // 色々なエラーが返ってくる。
            if (e.Error != null)
            {
                Debug.LogWarning("WebClient error: " + e.Error.Message);
                var ex = e.Error as WebException;
                if (ex != null && ex.Response != null)
                {
                    var statusCode = ((HttpWebResponse)ex.Response).StatusCode;
                    var headers = ex.Response.Headers;
                    var contentLength = ex.Response.ContentLength;
                    Debug.Log("StatusCode = " + statusCode + ", ContentLength = " + contentLength);

                    if (statusCode == HttpStatusCode.InternalServerError || statusCode == HttpStatusCode.BadRequest)
                    {
                        // 500はサーバーの内部エラー
                        // 400はClientのリクエストがおかしいから.bodyのエラーコードを見る

                        // Bodyから取得
                        byte[] contentBytes = null;
                        // The body is read only when the server declares a positive
                        // Content-Length.
                        if (contentLength > 0)
                        {
                            if (e is UploadStringCompletedEventArgs || e is UploadDataCompletedEventArgs)
                            {
                                var response = ex.Response;
                                var stream = response.GetResponseStream();
                                var reader = new BinaryReader(stream);
                                contentBytes = new Byte[contentLength];
                                reader.Read(contentBytes, 0, (int)contentLength);

                                reader.Close();
                                stream.Close();
                            }
                        }

                        // If no body was read, the command receives "UNKNOWN ERROR" as its
                        // message.
                        var message = "UNKNOWN ERROR";
                        if (contentBytes != null)
                        {
                            // サーバーから返されたメッセージを取得
                            message = GetPayload(contentBytes, headers);
                        }

                        command.OnReceiveFailed(message, ex);
                    }
                }

                // This runs for every error, including those without an HTTP response or with
                // other status codes.
                Retry(command, e.Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// 処理順を担保するため、ConnectingCommandServerの仕組みを流用。
        /// </summary>
        private void AddAction(System.Action action)
        {
            // Completion handlers and Update's drain share lock(this), and closures run in the
            // order they were added.
            lock(this)
            {
                this.actionList.Add(action);
            }
        }

        /// <summary>
        /// 通信の暗号化に利用する鍵
        /// </summary>
        /// <remarks>
        /// 鍵長：16
        /// Payment の UUID の下16桁を利用する
        /// </remarks>
        private string GetPassword()
        {
            // The key is the last 16 characters of the UUID string; for a 36-character UUID this
            // is Substring(20, 16), and a string shorter than 16 throws
            // ArgumentOutOfRangeException.
            var str = JalsatoGameLib.Payment.getUUID();
            int length = 16;
            string key = str.Substring(str.Length - length, length);
            return key;
        }
    }
}
