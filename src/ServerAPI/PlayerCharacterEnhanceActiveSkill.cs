/*
 * Declares a command that sends a character id with an active skill level; the response adds no
 * fields beyond the base error and meta data.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerCharacterEnhanceActiveSkill : CommandBase<PlayerCharacterEnhanceActiveSkill.Request, PlayerCharacterEnhanceActiveSkill.Response>
	{
		public class Request : RequestBase<Request>
		{
			public int characterId;
			public int activeSkillLevel;
		}

		public class Response : ResponseBase<Response>
		{
		}
	}
}
