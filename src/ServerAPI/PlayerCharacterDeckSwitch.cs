/*
 * Declares a command that switches to the deck given by deckId; the response holds only base
 * fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterDeckSwitch : CommandBase<PlayerCharacterDeckSwitch.Request, PlayerCharacterDeckSwitch.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int deckId;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
