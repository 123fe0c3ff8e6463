/*
 * Collects error and warning log messages into a JSON file under the persistent data path and
 * later sends them to the server as one DebugLog command. Start reloads any entries left in the
 * file and then subscribes to the log events. Each AddLog rewrites the whole file. Send queues the
 * list and then clears both the list and the file.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class ErrorReporter : SingletonMonoBehaviour<ErrorReporter>
    {
        // 1つのバイナリに含めてサーバーに送れる行数制限
        public const int MAX_LOG = 10;

        public class Log
        {
            public enum Type
            {
                Error = 1,
                Warning = 2,
            }

            public Type @type;
            public string message;
            public string callstack;
            public int eventTime;
            public string appVersion;
        }

        private List<Log> list = new List<Log>();

        public string logFile { get { return Application.persistentDataPath + "/debug/log"; } }

        public void Start()
        {
            //ゲーム情報、エラーログの読み込み
            Load();
			Debug.onErrorLog   += OnError;
			Debug.onWarningLog += OnWarning;
        }

        void Load()
        {
            string json = null;

            try
            {
                EnsureLogDirectory();

                if (File.Exists(logFile))
                {
                    json = File.ReadAllText(logFile);
                    list = JsonMapper.ToObject<List<Log>>(json);
                }
            }
            catch (JsonException e)
            {
                // A corrupt file is deleted and the list emptied before the rethrow, so the next
                // Load starts empty. The new exception carries the raw JSON.
                File.Delete(logFile);
                list.Clear();
                throw new JsonException("malformed json: " + json + ": " + e);
            }
        }

        // ログのサーバー送信
        public void Send()
        {
            if (list.Count == 0)
            {
                return;
            }

            var log = new ServerAPI.DebugLog(list);

            CommunicationEngine.GetInstance().AddCommand(log);

            // The file is deleted as soon as the command is queued, so the logs are no longer kept
            // on disk after Send.
            list = new List<Log>();
            File.Delete(logFile);
        }

        void EnsureLogDirectory()
        {
            var dir = Path.GetDirectoryName(logFile);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

		void OnError(string message, string callStack)
		{
            AddLog(Log.Type.Error, message, callStack);
		}

		void OnWarning(string message, string callStack)
		{
            AddLog(Log.Type.Warning, message, callStack);
		}

        void AddLog(Log.Type type, string message, string callStack)
        {
            // With MAX_LOG at 10, the eleventh and later messages are dropped, not rotated, until
            // Send empties the list.
            if (list.Count >= MAX_LOG) { return; }

            EnsureLogDirectory();

			var    log     = new Log();
			log.type       = type;
			log.message    = message;
            log.callstack  = callStack;
            log.eventTime  = ServerTime.now;
            log.appVersion = "1.0.27354";

            list.Add(log);

            File.WriteAllText(logFile, JsonMapper.ToJson(list));
        }
    }

}
