/*
 * Declares a maintenance-status command with empty request and response bodies that picks its
 * endpoint from the running main object. MaintenanceResponse separately holds a Japanese and an
 * English message and a start and end value as ints.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class MaintenanceGet : CommandBase<MaintenanceGet.Request, MaintenanceGet.Response>
	{
		public override string server
		{
			get
			{
				// The running main's ServerURL, when set, replaces the built-in address.
				var main = NoranecoMain.Instance;
				if (main != null && !string.IsNullOrEmpty(main.ServerURL))
				{
					return main.ServerURL;
				}
				return "https://game-api.example/game_client/";
			}
		}

		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
		}
	}

	/// <summary>
	/// This type is not nested in MaintenanceGet, so MaintenanceGet.Response carries none of these
	/// fields.
	/// </summary>
	public class MaintenanceResponse : ResponseBase<MaintenanceResponse>
	{
		public string messageJa;
		public string messageEn;
		public int startAt;
		public int endAt;


	}
}
