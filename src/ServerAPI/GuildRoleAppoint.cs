/*
 * Gives appointeePlayerId a new role, passed as an int, and returns a Guild with id and role.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildRoleAppoint :
        CommandBase<GuildRoleAppoint.Request, GuildRoleAppoint.Response> {

        public GuildRoleAppoint() {
            // GUILD_IS_FULL is listed here too, as in GuildJoinApprove and GuildJoinRequest.
            this.expectedErrors = new List<Error> {
Error.GUILD_IS_FULL,
Error.GUILD_MEMBER_ROLE_NO_PERMISSION,
Error.NOT_GUILD_MEMBER
            };
        }

        public class Request :
            RequestBase<Request> {

            public int appointeePlayerId;
            public int role;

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
