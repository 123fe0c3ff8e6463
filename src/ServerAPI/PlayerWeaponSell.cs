/*
 * Declares a consume-based command that sells several weapons at once by id; the response adds no
 * fields.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerWeaponSell : ConsumeCommandBase<PlayerWeaponSell.Request, PlayerWeaponSell.Response>
	{
		public class Request : ConsumeRequestBase<Request>
		{
			public int[] weaponIds;
		}

		public class Response : ResponseBase<Response>
		{
		}

	}
}
