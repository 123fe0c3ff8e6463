/*
 * Declares a command that returns a total message count and a separate unread count.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class ProviderMessageCount : CommandBase<ProviderMessageCount.Request, ProviderMessageCount.Response>
	{
		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			public int count;
			public int unread;
		}
	}
}
