/*
 * Declares a command that requests a story part by its master id; the response adds no fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class StoryGet : CommandBase<StoryGet.Request, StoryGet.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int masterStoryPartId;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
