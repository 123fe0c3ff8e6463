/*
 * Declares a command that activates one boost item by master id. Item-not-found and a duplicated
 * effect are listed as expected errors, and the response adds no fields of its own.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerBoostItemUse : CommandBase<PlayerBoostItemUse.Request, PlayerBoostItemUse.Response>
	{
		public PlayerBoostItemUse()
		{
			expectedErrors = new List<Error>() { Error.ITEM_NOT_FOUND, Error.ITEM_EFFECT_DUPLICATED };
		}

		public class Request : RequestBase<Request>
		{
			public int masterItemId;
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
