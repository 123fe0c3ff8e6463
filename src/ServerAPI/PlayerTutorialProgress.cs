/*
 * Declares a command that sends a tutorial progress value as a 64-bit unsigned number together
 * with an int type.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerTutorialProgress : CommandBase<PlayerTutorialProgress.Request, PlayerTutorialProgress.Response>
	{
		public class Request : RequestBase<Request>
		{
			public ulong value;
			public int type;
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
