/*
 * Declares a consume-based command that sends a character id with five separate stat levels:
 * attack, defense, HP, SP charge and critical. The response adds nothing beyond the base fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterLevelUp : ConsumeCommandBase<PlayerCharacterLevelUp.Request, PlayerCharacterLevelUp.Response>
	{
		public class Request : ConsumeRequestBase<Request>
		{
			public int characterId;
			public int attackLevel;
			public int defenseLevel;
			public int hpLevel;
			public int spChargeLevel;
			public int criticalLevel;
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
