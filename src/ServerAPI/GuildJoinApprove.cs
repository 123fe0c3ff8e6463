/*
 * Admits one requesting player, named by approveePlayerId, and returns a Guild with id and role.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildJoinApprove :
        CommandBase<GuildJoinApprove.Request, GuildJoinApprove.Response> {

        public GuildJoinApprove() {
            // Covers owner, capacity, permission and existing-member codes. GUILD_IS_FULL and
            // GUILD_MEMBER also appear in GuildJoinRequest.
            this.expectedErrors = new List<Error> {
Error.GUILD_OWNER,
Error.GUILD_IS_FULL,
Error.GUILD_MEMBER_ROLE_NO_PERMISSION,
Error.GUILD_MEMBER
            };
        }

        public class Request :
            RequestBase<Request> {

            public int approveePlayerId;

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
