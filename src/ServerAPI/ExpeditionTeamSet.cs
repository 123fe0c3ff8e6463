/*
 * Command that sends character ids and weapon ids for the expedition team. A changed team, a full
 * team and lookup failures are expected errors that the handler must check.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class ExpeditionTeamSet :
    CommandBase<ExpeditionTeamSet.Request, ExpeditionTeamSet.Response>
  {
    public ExpeditionTeamSet()
    {
      expectedErrors = new List<Error>
      {
        Error.DATA_NOT_FOUND,
        Error.PLAYER_CHARACTER_NOT_FOUND,
        Error.EXPEDITION_NOT_STARTED,
        Error.EXPEDITION_TEAM_CHANGED,
        Error.EXPEDITION_TEAM_MEMBER_FULL
      };
    }

    public class Request : RequestBase<Request>
    {
      public List<int> characterIds;
      public List<int> weaponIds;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
