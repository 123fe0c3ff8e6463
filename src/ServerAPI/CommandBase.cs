/*
 * Shared request and response cycle for server commands. A subclass supplies typed Request and
 * Response classes and may fill expectedErrors. RequestPayload produces the body that is sent to
 * server plus endPoint. OnReceive parses the reply and sends maintenance and master-hash
 * mismatches to their own handlers. It then either flags a retry or throws for unexpected errors,
 * and otherwise delivers the typed response to one callback. OnReceiveFailed turns a transport
 * failure into a localized exception.
 */
using System;
using System.Collections.Generic;

using LitJson;

using Jalsato.Ville;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public abstract class CommandBase<REQ, RES> : ICommand
    where REQ: RequestBase<REQ>, new()
    where RES: ResponseBase<RES>, new()
  {
    /// <summary>
    /// Built in the constructor from REQ's parameterless constructor, so it is never null
    /// afterwards. The response stays null until OnReceive parses a reply.
    /// </summary>
    public REQ request;
    public RES response;

    public System.Action onSend;
    public System.Action<RES> onReceiveResponse;

    public CommandBase()
    {
      request = new REQ();
    }

    protected List<Error> expectedErrors;

    public string endPoint
    {
      // The path comes from the concrete class name passed through CamelCaseToSeparated with '/',
      // so renaming a command class changes the path it targets.
      get { return GetType().Name.CamelCaseToSeparated("/"); }
    }

    public virtual string server
    {
      get { return CommunicationEngine.APIRoot; }
    }

    public virtual bool shouldModifyCommandsInQueue
    {
        get { return false; }
    }

    /// <summary>
    /// Called only when shouldModifyCommandsInQueue is true; the base leaves the queue as it is.
    /// </summary>
    public virtual void ModifyQueue(Queue<ICommand> queue)
    {
    }

    /// <summary>
    /// The count is kept on the request object, not in this class.
    /// </summary>
    public int retryCount
    {
      get { return request.retryCount; }
      set { request.retryCount = value; }
    }

    /// <summary>
    /// Set back to false on each ordinary reply, and set to true only when an unexpected error
    /// arrives while retryCount is below maxRetry.
    /// </summary>
    public bool shouldRetry { get; private set; }

    public int maxRetry
    {
      get { return 3; }
    }

    public float retryInterval
    {
      get { return 1.0f; }
    }

    public Error error
    {
      get 
      {
        // A null response means no reply has been parsed yet, or a maintenance reply was received,
        // since that path clears it.
        if (response == null)
        {
          return Error.NO_RESPONSE;
        }
        else
        {
          return response.error;
        }
      }
    }
    
    public virtual string RequestPayload()
    {
      // onSend fires just before serialization, so it can still change request fields that end up
      // in the payload.
      if (onSend != null)
      {
        onSend();
      }
      return JsonMapper.ToJson(request);
    }

    public virtual RES ToObject(string json)
    {
      return JsonMapper.ToObject<RES>(json);
    }

    public void OnReceiveFailed(string json, Exception e)
    {
      var message = string.Empty;
      // This default message is kept whenever the reply cannot be read or carries an error other
      // than the two authentication failures.
      message = MasterText.Localize("DISCONNECTED");

      try
      {
        // Parsing is best effort. Null or malformed JSON, a missing error key, or a non-integer
        // value falls into the empty catch, and the default message stays.
        var o = JsonMapper.ToObject(json);
        var error = (Error)((int)o["error"]);
        switch (error)
        {
          case Error.HTTP_AUTH_FAILED:
            message = MasterText.Localize("HTTP_AUTH_FAILED");
            break;
          case Error.HTTP_AUTH_FAILED_TIME_NOT_SYNCED:
            message = MasterText.Localize("HTTP_AUTH_FAILED_TIME_NOT_SYNCED");
            break;
          default:
            break;
        }
      }
      catch (Exception)
      {
      }

      // This always throws, so a failed receive never returns normally to its caller.
      throw new NoranecoException(message, e.Message, false, 2f);
    }

    public void OnReceive(string json, string requestMessage)
    {
      try
      {
        response = ToObject(json);
        // The raw reply text is kept on the response next to the parsed fields.
        response.json = json;
        
        switch (response.error)
        {
          case Error.NONE:
            break;
          case Error.UNDER_MAINTENANCE:
            // Maintenance replies are parsed again as MaintenanceResponse and shown to the user.
            // The response is then cleared, so no callback runs and error reads NO_RESPONSE.
            OnReceiveMaintenance(JsonMapper.ToObject<MaintenanceResponse>(json));
            response = null;
            return;
          case Error.INCORRECT_MASTER_HASH:
            // On a master hash mismatch, the server message and the request's own hash go to
            // onDataMismatch, and no response callback runs.
            OnReceiveDataMismatch(response.message, request.masterHash);
            return;
          default:
            break;
        }

        shouldRetry = false;
        // A failure listed in expectedErrors is delivered like a success, so handlers must check
        // success or error themselves. Example with maxRetry 3: unexpected failures at retryCount
        // 0, 1 and 2 set shouldRetry and return, and at 3 this throws. This method never raises
        // retryCount.
        if (!response.success && (expectedErrors == null || !expectedErrors.Contains(response.error)))
        {
          if (retryCount < maxRetry)
          {
            shouldRetry = true;
            return;
          }
          throw new NoranecoException(MasterText.Localize("INTERNAL ERROR"), "unexpected error response: " + json);
        }

        // Only one handler runs: an assigned onReceiveResponse takes the place of the
        // OnReceiveResponse override.
        if (onReceiveResponse != null)
        {
          onReceiveResponse(response);
        }
        else
        {
          OnReceiveResponse(response);
        }
      }
      catch (JsonException)
      {
        // Any JsonException raised in the block, including one from a handler, is reported as
        // malformed response JSON.
        throw new NoranecoException(MasterText.Localize("INTERNAL ERROR"), "malformed response json: " + json);
      }
    }

    public event Action<string, string> onDataMismatch;

    protected virtual void OnReceiveResponse(RES response)
    {
    }

    protected virtual void OnReceiveMaintenance(MaintenanceResponse maintenance)
    {
      // Literal backslash-n sequences in the maintenance text become real line breaks. The popup's
      // callback restarts the game through NoranecoMain.
      Popup.ShowMessage(MasterText.Localize("server_1_title"), maintenance.messageJa.Replace("\\n", "\n"),
               () => {
                 NoranecoMain.Instance.Restart(false);
               }, Popup.PopupButtonType.None);
    }

    void OnReceiveDataMismatch(string message, string actual)
    {
      // Nothing happens unless a handler has subscribed, so without one a mismatch is not reported
      // anywhere.
      if (onDataMismatch != null)
      {
        // The pattern matches a space followed by a run of hex digits at the very end of the
        // message, and Value includes the leading space. Example: "hash mismatch 3fa9" gives "
        // 3fa9", and a message with no match gives "NA".
        var expectedPattern = new System.Text.RegularExpressions.Regex(@" ([0-9a-f]+)$",
                                      System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        var matched = expectedPattern.Match(message);
        var expected = matched.Success ? matched.Value : "NA";
        onDataMismatch(expected, actual);
      }
    }

    public void SetMessageId(int id)
    {
      // The id is written to the request object that RequestPayload serializes.
      request.msgId = id;
    }
  }
}
