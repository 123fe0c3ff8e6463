/*
 * Declares a command with empty request and response types that lists STORY_IS_OUT_OF_PERIOD as
 * its one expected error.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class StoryGets : CommandBase<StoryGets.Request, StoryGets.Response>
	{
		public StoryGets()
		{
			expectedErrors = new List<Error>() { Error.STORY_IS_OUT_OF_PERIOD };
		}

		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
