/*
 * Declares a paged history query: the request gives order, offset and limit, and the reply holds
 * one page of entries plus a count.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerPresentHistoryList : CommandBase<PlayerPresentHistoryList.Request, PlayerPresentHistoryList.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int order;
			public int offset;
			public int limit;
		}

		public class Response : ResponseBase<Response>
		{
			public class History
			{
				public int id;
				public int category;
				public int masterId;
				public int quantity;
				public string message;
				public int expireAt;
				/// <summary>
				/// receivedAt is the one field that History has and PlayerPresentList's Present
				/// lacks.
				/// </summary>
				public int receivedAt;
			}
			public List<History> history;
			/// <summary>
			/// This count is returned separately from the history list rather than derived from it
			/// here.
			/// </summary>
			public int count;
		}
	}
}
