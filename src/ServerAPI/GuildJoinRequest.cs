/*
 * Asks to join the guild given by guildId and returns a Guild with id and role. The expected
 * errors cover a full guild, existing membership, an unknown guild and a full request list.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildJoinRequest :
        CommandBase<GuildJoinRequest.Request, GuildJoinRequest.Response> {

        public GuildJoinRequest() {
            this.expectedErrors = new List<Error> {
Error.GUILD_IS_FULL,
Error.GUILD_MEMBER,
Error.GUILD_NOT_FOUND,
Error.GUILD_JOIN_REQUEST_IS_FULL
            };
        }

        public class Request :
            RequestBase<Request> {

            public int guildId;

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
