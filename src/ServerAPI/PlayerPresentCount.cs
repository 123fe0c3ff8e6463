/*
 * Declares a command with an empty request that returns a single present count.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerPresentCount : CommandBase<PlayerPresentCount.Request, PlayerPresentCount.Response>
	{
		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			public int count;
		}
	}
}
