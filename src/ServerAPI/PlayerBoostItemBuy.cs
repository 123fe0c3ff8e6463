/*
 * Declares a purchase command for a boost item, given by master id and quantity, that returns a
 * presentId. It is built on the consume base, so the request also carries that base's fields.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerBoostItemBuy : ConsumeCommandBase<PlayerBoostItemBuy.Request, PlayerBoostItemBuy.Response>
	{
		public PlayerBoostItemBuy()
		{
			// Four codes are listed as expected for this purchase, covering resource, item, data
			// and quantity problems.
			expectedErrors = new List<Error>() { Error.RESOURCE_INCONSISTENT, Error.ITEM_NOT_FOUND, Error.INVALID_DATA, Error.ITEM_QUANTITY_INVALID };
		}

		public class Request : ConsumeRequestBase<Request>
		{
			public int masterItemId;
			public int quantity;
		}

		public class Response : ResponseBase<Response>
		{
			public int presentId;
		}

	}
}
