/*
 * Command that sets the expedition deck from a list of character ids. Rejections such as a full
 * deck or a cost over the limit are expected errors delivered to the handler.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class ExpeditionDeckSet :
    CommandBase<ExpeditionDeckSet.Request, ExpeditionDeckSet.Response>
  {
    public ExpeditionDeckSet()
    {
      expectedErrors = new List<Error>
      {
        Error.DATA_NOT_FOUND,
        Error.PLAYER_CHARACTER_NOT_FOUND,
        Error.EXPEDITION_NOT_STARTED,
        Error.EXPEDITION_DECK_MEMBER_FULL,
        Error.EXPEDITION_DECK_COST_OVER
      };
    }

    public class Request : RequestBase<Request>
    {
      public List<int> characterIds;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
