/*
 * Lists join requests: a field-less Request, and a Response with a Guild holding id and role plus
 * a list of requests. Each request describes a player with profile text, rank, character and
 * weapon ids and friendStatus. Compared with GuildJoinRequestListFrom, each entry carries a
 * playerId where that one has a guildId.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildJoinRequestListTo :
        CommandBase<GuildJoinRequestListTo.Request, GuildJoinRequestListTo.Response> {

        public GuildJoinRequestListTo() {
            this.expectedErrors = new List<Error> {
Error.NOT_GUILD_MEMBER,
Error.GUILD_MEMBER_ROLE_NO_PERMISSION
            };
        }

        public class Request :
            RequestBase<Request> {

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public class Guild {
                public int id;
                public int role;
            }

            /// <summary>
            /// Shadows the command's Request type within Response, as in GuildJoinRequestListFrom.
            /// </summary>
            public class Request {
                public int id;
                public int playerId;
                public string name;
                public string comment;
                public int rank;
                public int lastAccessedAt;
                public int masterObjectId;
                public int masterWeaponId;
                public int friendStatus;
                public int createdAt;
            }

            public Guild guild;
            public List<Request> request;

            public Response() {

            }
        }
    }
}
