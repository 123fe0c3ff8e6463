/*
 * Declares a paged present query that sends order, offset and limit and returns one page of
 * presents along with a separate count.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerPresentList : CommandBase<PlayerPresentList.Request, PlayerPresentList.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int order;
			public int offset;
			public int limit;
		}

		public class Response : ResponseBase<Response>
		{
			/// <summary>
			/// Has the same fields as PlayerPresentHistoryList.History, apart from receivedAt.
			/// </summary>
			public class Present
			{
				public int id;
				public int category;
				public int masterId;
				public int quantity;
				public string message;
				public int expireAt;
			}
			public List<Present> presents;
			public int count;
		}
	}
}
