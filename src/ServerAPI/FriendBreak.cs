/*
 * Command that removes the target player from the friend list. A missing player, data or character
 * is an expected error.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class FriendBreak :
    CommandBase<FriendBreak.Request, FriendBreak.Response>
  {
    public FriendBreak()
    {
      expectedErrors = new List<Error>
      {
        Error.PLAYER_NOT_FOUND,
        Error.DATA_NOT_FOUND,
        Error.PLAYER_CHARACTER_NOT_FOUND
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
