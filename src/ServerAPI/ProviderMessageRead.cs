/*
 * Declares a command with an empty request that returns messages. Each message has a subject, a
 * body, and send, expiry and read times as ints.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class ProviderMessageRead : CommandBase<ProviderMessageRead.Request, ProviderMessageRead.Response>
	{
		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			public class Message
			{
				public int id;
				public string subject;
				public string message;
				public int sendAt;
				public int expireAt;
				public int readAt;
			}
			public List<Message> messages;
		}
	}
}
