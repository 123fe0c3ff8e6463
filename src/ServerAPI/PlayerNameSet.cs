/*
 * Declares a command that sends a new player name; the response adds no fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerNameSet : CommandBase<PlayerNameSet.Request, PlayerNameSet.Response>
	{
		public class Request : RequestBase<Request>
		{
			public string name;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
