/*
 * Development command with an empty request and response. Any failure reply is retried up to
 * maxRetry and then thrown.
 */
namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class DevExpeditionReset :
    CommandBase<DevExpeditionReset.Request, DevExpeditionReset.Response>
  {
    public DevExpeditionReset()
    {
    }

    public class Request : RequestBase<Request>
    {
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
