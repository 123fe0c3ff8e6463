/*
 * Declares a command that places one character at an index of a given deck and returns only the
 * base response fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterDeckSet : CommandBase<PlayerCharacterDeckSet.Request, PlayerCharacterDeckSet.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int deckId;
			public int index;
			public int characterId;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
