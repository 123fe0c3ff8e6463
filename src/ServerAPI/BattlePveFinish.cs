/*
 * Command that reports the outcome of a PvE battle as a single string. The three listed data and
 * story-period errors are passed to the response handler as ordinary replies.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class BattlePveFinish :
    CommandBase<BattlePveFinish.Request, BattlePveFinish.Response>
  {
    public BattlePveFinish()
    {
      expectedErrors = new List<Error>
      {
        Error.DATA_NOT_FOUND,
        Error.STORY_IS_OUT_OF_PERIOD,
        Error.WEEKLY_STORY_CAN_NOT_PLAY_YET
      };
    }

    public class Request : RequestBase<Request>
    {
      public string result { get; set; }
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
