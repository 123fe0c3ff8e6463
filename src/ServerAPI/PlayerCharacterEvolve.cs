/*
 * Declares an evolve command for one character, built on the consume base so the request also
 * carries that base's fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterEvolve : ConsumeCommandBase<PlayerCharacterEvolve.Request, PlayerCharacterEvolve.Response>
	{
		public class Request : ConsumeRequestBase<Request>
		{
			public int characterId;
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
