/*
 * Development command that sends only a story episode id. It lists no expected errors, so any
 * failure reply is retried and then thrown.
 */
namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class DevBattlePve :
    CommandBase<DevBattlePve.Request, DevBattlePve.Response>
  {
    public DevBattlePve()
    {
    }

    public class Request : RequestBase<Request>
    {
      public int masterStoryEpisodeId;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
