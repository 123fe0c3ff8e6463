/*
 * Withdraws a friend request sent to targetPlayerId. The Response adds no fields, and the expected
 * errors match FriendList's three lookup codes rather than FriendRequest's longer list.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class FriendRequestCancel :
        CommandBase<FriendRequestCancel.Request, FriendRequestCancel.Response> {

        public FriendRequestCancel() {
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
