/*
 * Command that starts an expedition battle for an episode, a stage and a master object id. Missing
 * data, an unstarted expedition, invalid progress or a wrong story type are handled as expected
 * errors.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class ExpeditionBattleStart :
    CommandBase<ExpeditionBattleStart.Request, ExpeditionBattleStart.Response>
  {
    public ExpeditionBattleStart()
    {
      expectedErrors = new List<Error>
      {
        Error.DATA_NOT_FOUND,
        Error.EXPEDITION_NOT_STARTED,
        Error.EXPEDITION_PROGRESS_INVALID,
        Error.STORY_TYPE_INVALID
      };
    }

    public class Request : RequestBase<Request>
    {
      public int masterStoryEpisodeId;
      public int stageId;
      public int masterObjectId;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
