/*
 * Declares a command that sends the player's comment text and returns only the base response
 * fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCommentSet : CommandBase<PlayerCommentSet.Request, PlayerCommentSet.Response>
	{
		public class Request : RequestBase<Request>
		{
			public string comment;
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
