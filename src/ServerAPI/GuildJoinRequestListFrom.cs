/*
 * Lists join requests: a field-less Request, and a Response with a Guild holding id and role plus
 * a list of requests. Each request has an id, a guildId and a createdAt.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildJoinRequestListFrom :
        CommandBase<GuildJoinRequestListFrom.Request, GuildJoinRequestListFrom.Response> {

        public GuildJoinRequestListFrom() {
            this.expectedErrors = new List<Error> {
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

            public class Request {
                public int id;
                public int guildId;
                public int createdAt;
            }

            public Guild guild;
            /// <summary>
            /// Inside Response the name Request resolves to the nested Response.Request, so this is
            /// a list of request entries, not of the command's Request type.
            /// </summary>
            public List<Request> request;

            public Response() {

            }
        }
    }
}
