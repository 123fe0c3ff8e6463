/*
 * Command that starts a PvE battle for a stage and story episode, sending a deck id and the helper
 * player and helper object ids. The same three errors as the finish command are treated as
 * expected.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class BattlePveStart :
    CommandBase<BattlePveStart.Request, BattlePveStart.Response>
  {
    public BattlePveStart()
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

      public int stageId;
      public int masterStoryEpisodeId;
      public int deckId;
      public int helperPlayerId;
      public int helperPlayerObjectId;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
