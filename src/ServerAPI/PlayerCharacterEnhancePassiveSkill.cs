/*
 * Declares a command that sends a character id with a passive skill level; the response adds no
 * fields beyond the base error and meta data.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterEnhancePassiveSkill : CommandBase<PlayerCharacterEnhancePassiveSkill.Request, PlayerCharacterEnhancePassiveSkill.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int characterId;
			public int passiveSkillLevel;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
