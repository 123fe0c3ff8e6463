/*
 * Development command that sends a uuid and receives an integer x_uid. It uses the same fixed
 * server root as DevInstall rather than APIRoot.
 */
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class DevXuid :
    CommandBase<DevXuid.Request, DevXuid.Response>
  {
    public DevXuid()
    {
    }

    public override string server
    {
      get { return "https://install-api.example/game_client/"; }
    }

    public class Request : RequestBase<Request>
    {
      public string uuid;
    }

    public class Response : ResponseBase<Response>
    {
      public int x_uid;
    }
  }
}
