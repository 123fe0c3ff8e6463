/*
 * Rejects a friend: the Request names one player by targetPlayerId, and the Response adds no
 * fields beyond its base. The expected errors are the three lookup codes shared by most of the
 * friend commands.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class FriendReject :
        CommandBase<FriendReject.Request, FriendReject.Response> {

        public FriendReject() {
            this.expectedErrors = new List<Error> {
Error.PLAYER_NOT_FOUND,
Error.DATA_NOT_FOUND,
Error.PLAYER_CHARACTER_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            public int targetPlayerId;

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
