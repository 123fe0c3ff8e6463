/*
 * Command that uploads a list of error-reporter log entries. The list is stored by reference, so
 * entries added before the payload is built are sent as well.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class DebugLog :
    CommandBase<DebugLog.Request, DebugLog.Response>
  {
    public DebugLog(List<ErrorReporter.Log> logs)
    {
      request.logs = logs;
    }

    public class Request : RequestBase<Request>
    {
      public List<ErrorReporter.Log> logs;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
