/*
 * Command that reports an expedition battle result string. The six listed errors cover unknown or
 * already finished battles and invalid members. They reach the response handler instead of causing
 * a retry or a throw.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class ExpeditionBattleFinish :
    CommandBase<ExpeditionBattleFinish.Request, ExpeditionBattleFinish.Response>
  {
    public ExpeditionBattleFinish()
    {
      expectedErrors = new List<Error>
      {
        Error.INVALID_PARAMETER,
        Error.BATTLE_SERIALNUMBER_NOT_FOUND,
        Error.BATTLE_MEMBER_NOT_FOUND,
        Error.INVALID_BATTLE_MEMBER,
        Error.BATTLE_ALREADY_FINISHED,
        Error.EXPEDITION_NOT_STARTED
      };
    }

    public class Request : RequestBase<Request>
    {
      public string result;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
