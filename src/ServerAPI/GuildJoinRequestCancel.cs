/*
 * Withdraws a join request by requestId rather than by a guild or player id. DATA_NOT_FOUND is the
 * one expected error, and the Response carries a Guild with id and role.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildJoinRequestCancel :
        CommandBase<GuildJoinRequestCancel.Request, GuildJoinRequestCancel.Response> {

        public GuildJoinRequestCancel() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            public int requestId;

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
