/*
 * Declares a command that equips the weapon given by weaponId on the character given by
 * characterId and returns only base fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterEquip : CommandBase<PlayerCharacterEquip.Request, PlayerCharacterEquip.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int characterId;
			public int weaponId;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
