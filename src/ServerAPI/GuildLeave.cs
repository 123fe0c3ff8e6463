/*
 * Leaves a guild with a field-less Request and an empty Response. GUILD_OWNER is expected
 * alongside NOT_GUILD_MEMBER.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildLeave :
        CommandBase<GuildLeave.Request, GuildLeave.Response> {

        public GuildLeave() {
            this.expectedErrors = new List<Error> {
Error.NOT_GUILD_MEMBER,
Error.GUILD_OWNER
            };
        }

        public class Request :
            RequestBase<Request> {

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
