/*
 * Declares a character fetch command whose request and response add no fields to their base types.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterGet : CommandBase<PlayerCharacterGet.Request, PlayerCharacterGet.Response>
	{
		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
