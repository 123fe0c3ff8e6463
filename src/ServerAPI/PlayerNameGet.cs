/*
 * Declares a command that looks up another player's name by targetPlayerId and returns it as a
 * string.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerNameGet : CommandBase<PlayerNameGet.Request, PlayerNameGet.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int targetPlayerId;
		}

		public class Response : ResponseBase<Response>
		{
			public string name;
		}
	}
}
