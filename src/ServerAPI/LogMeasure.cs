/*
 * Collects typed log entries and sends them in one Request. Each Add call appends a Log to
 * request.logs, which starts as an empty list, and the Response is empty. The generic overload
 * converts any value to its ToString text before appending.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;

    public class LogMeasure :
        CommandBase<LogMeasure.Request, LogMeasure.Response> {

        public LogMeasure() {

        }

        public void Add(Log.Type type, string value) {
            this.request.logs.Add(new Log(type, value));
        }

        public void Add<T>(Log.Type type, T value) {
            // A null reference-type value throws NullReferenceException here before anything is
            // appended. For example, Add(Log.Type.NumCrystals, 120) appends a Log whose value is
            // "120".
            this.request.logs.Add(new Log(type, value.ToString()));
        }

        public class Log {
            public enum Type {
                BootTime = 1,
                MasterDownloaded = 2,
                AssetDownloaded = 3,
                NumCrystals = 4,
                InvitationButtonPressed = 5,
            }

            public enum InvitationSource {
                MainMenu = 1,
                InsideFriends = 2,
            }

            public Type type;
            public string value;
            public Log(Type type, string value) {
                this.type = type;
                this.value = value;
            }
        }

        public class Request :
            RequestBase<Request> {

            public List<Log> logs = new List<Log>();

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public Response() {

            }
        }
    }
}
