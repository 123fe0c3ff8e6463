/*
 * Development log upload whose payload is built by hand from id and data. The data string must
 * hold JSON text, because it is parsed and embedded as an object.
 */
using LitJson;

using Jalsato.Ville;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class DevLog :
    CommandBase<DevLog.Request, DevLog.Response>
  {
    public DevLog()
    {
    }

    /// <summary>
    /// This override does not call onSend, and no request fields other than id and data are
    /// included.
    /// </summary>
    public override string RequestPayload()
    {
      var json = new JsonData();
      json["id"] = request.id;
      json["data"] = JsonMapper.ToObject(request.data);
      return json.ToJson();
    }

    public const string TraceLog = "BattleLog";
    public const string LobbyLog = "LobbyLog";
    public const string RtsLog = "RtsLog";

    public class Request : RequestBase<Request>
    {
      public string id;
      public string data;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
