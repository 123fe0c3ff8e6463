/*
 * Declares a consume-based command that composes devoted weapons into one weapon. The request
 * sends the client's before and after figures for exp, level, skill exp and skill level. The reply
 * returns the same eight figures plus a float successDegree.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerWeaponCompose : ConsumeCommandBase<PlayerWeaponCompose.Request, PlayerWeaponCompose.Response>
	{
		public class Request : ConsumeRequestBase<Request>
		{
			public int weaponId;
			/// <summary>
			/// Array holding the ids of the weapons given up in the compose.
			/// </summary>
			public int[] devotedWeaponIds;
			public int expBefore;
			public int expAfter;
			public int levelBefore;
			public int levelAfter;
			public int skillExpBefore;
			public int skillExpAfter;
			public int skillLevelBefore;
			public int skillLevelAfter;
		}

		public class Response : ResponseBase<Response>
		{
			/// <summary>
			/// The response mirrors the request's eight before and after fields, giving the
			/// server's values alongside successDegree.
			/// </summary>
			public float successDegree;
			public int expBefore;
			public int expAfter;
			public int levelBefore;
			public int levelAfter;
			public int skillExpBefore;
			public int skillExpAfter;
			public int skillLevelBefore;
			public int skillLevelAfter;
		}
	}
}
