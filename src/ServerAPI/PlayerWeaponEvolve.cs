/*
 * Declares a consume-based evolve command for the weapon given by weaponId, with no extra response
 * fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerWeaponEvolve : ConsumeCommandBase<PlayerWeaponEvolve.Request, PlayerWeaponEvolve.Response>
	{
		public class Request : ConsumeRequestBase<Request>
		{
			public int weaponId;
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
