/*
 * Turns down one join request, naming the player by requesterPlayerId, whereas
 * GuildJoinRequestCancel addresses a request by requestId. The Response holds a Guild with id and
 * role.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildJoinReject :
        CommandBase<GuildJoinReject.Request, GuildJoinReject.Response> {

        public GuildJoinReject() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND,
Error.GUILD_MEMBER_ROLE_NO_PERMISSION
            };
        }

        public class Request :
            RequestBase<Request> {

            public int requesterPlayerId;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public class Guild {
                public int id;
                public int role;
            }

            public Guild guild;

            public Response() {

            }
        }
    }
}
