/*
 * Development command that returns a uuid. It overrides server with a fixed install API root
 * instead of CommunicationEngine.APIRoot.
 */
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class DevInstall :
    CommandBase<DevInstall.Request, DevInstall.Response>
  {
    public DevInstall()
    {
    }

    public override string server
    {
      get { return "https://install-api.example/game_client/"; }
    }

    public class Request : RequestBase<Request>
    {
    }

    public class Response : ResponseBase<Response>
    {
      public string uuid;
    }
  }
}
