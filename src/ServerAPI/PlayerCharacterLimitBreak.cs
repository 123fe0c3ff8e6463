/*
 * Declares a limit-break command that sends a character id, a characterParameter and a master item
 * id; the response adds no fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterLimitBreak : CommandBase<PlayerCharacterLimitBreak.Request, PlayerCharacterLimitBreak.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int characterId;
			public int characterParameter;
			public int masterItemId;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
