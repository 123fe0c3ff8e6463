/*
 * Command that approves the target player's friend request. Duplicates and a full friend list on
 * either side are among the expected errors that the handler must check.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class FriendApprove :
    CommandBase<FriendApprove.Request, FriendApprove.Response>
  {
    public FriendApprove()
    {
      expectedErrors = new List<Error>
      {
        Error.PLAYER_NOT_FOUND,
        Error.DATA_NOT_FOUND,
        Error.PLAYER_CHARACTER_NOT_FOUND,
        Error.FRIEND_DUPLICATED,
        Error.FRIEND_IS_FULL,
        Error.TARGET_FRIEND_IS_FULL
      };
    }

    public class Request : RequestBase<Request>
    {
      public int targetPlayerId;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
