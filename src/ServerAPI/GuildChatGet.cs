/*
 * Fetches guild chat: the Request bounds a window with fromTime and toTime as doubles, and the
 * Response returns a log of Chat entries.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildChatGet :
        CommandBase<GuildChatGet.Request, GuildChatGet.Response> {

        public GuildChatGet() {
            this.expectedErrors = new List<Error> {
Error.NOT_JOINED_GUILD
            };
        }

        public class Request :
            RequestBase<Request> {

            /// <summary>
            /// Doubles, matching Chat.time and Chat.eventTime, so a time read from the log can be
            /// sent back without conversion.
            /// </summary>
            public double fromTime;
            public double toTime;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            /// <summary>
            /// One flat record holds both message fields and event fields. The event fields include
            /// eventType, eventTime, the authorizing player and the expelled player; no separate
            /// type exists per kind of entry.
            /// </summary>
            public class Chat {
                public double time;
                public int type;
                public string message;
                public string name;
                public int playerId;
                public int masterObjectId;
                public int eventType;
                public double eventTime;
                public string playerName;
                public int authorizedPlayerId;
                public string authorizedPlayerName;
                public int role;
                public int expelleePlayerId;
                public string expelleePlayerName;
            }

            public List<Chat> log;

            public Response() {

            }
        }
    }
}
