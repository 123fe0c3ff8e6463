/*
 * Removes one member from a guild, named by expelleePlayerId, and returns a Guild holding only id
 * and role.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildExpel :
        CommandBase<GuildExpel.Request, GuildExpel.Response> {

        public GuildExpel() {
            // Lists a non-member code and a role permission code, and nothing else.
            this.expectedErrors = new List<Error> {
Error.NOT_GUILD_MEMBER,
Error.GUILD_MEMBER_ROLE_NO_PERMISSION
            };
        }

        public class Request :
            RequestBase<Request> {

            public int expelleePlayerId;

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
