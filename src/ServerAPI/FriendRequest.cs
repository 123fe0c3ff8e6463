/*
 * Sends a friend request to one player, addressed by targetPlayerId, and gets back an empty
 * Response.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class FriendRequest :
        CommandBase<FriendRequest.Request, FriendRequest.Response> {

        public FriendRequest() {
            // Besides the three lookup errors shared with the other friend commands, this lists
            // duplicate, mutual-request and capacity codes for both the caller's and the target's
            // side.
            this.expectedErrors = new List<Error> {
Error.PLAYER_NOT_FOUND,
Error.DATA_NOT_FOUND,
Error.PLAYER_CHARACTER_NOT_FOUND,
Error.FRIEND_DUPLICATED,
Error.FRIEND_REQUEST_DUPLICATED,
Error.FRIEND_REQUEST_EACH_OTHER,
Error.FRIEND_IS_FULL,
Error.FRIEND_REQUEST_IS_FULL,
Error.TARGET_FRIEND_IS_FULL,
Error.TARGET_FRIEND_REQUEST_IS_FULL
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
