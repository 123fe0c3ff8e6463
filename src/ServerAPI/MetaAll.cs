/*
 * Declares a command that fetches environment metadata: web, CDN and install addresses, a webview
 * address, an iOS inspection flag and the server's clock value. Its endpoint follows the same
 * ServerURL override as MaintenanceGet.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class MetaAll : CommandBase<MetaAll.Request, MetaAll.Response>
	{
		public MetaAll()
		{
			// Assigning a new list replaces whatever the field held before, so only these two
			// codes are listed for this command.
			expectedErrors = new List<Error>() { Error.UNDER_MAINTENANCE, Error.APP_VERSION_INVALID };
		}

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

		/// <summary>
		/// Overridden with an empty body and no base call, so receiving this response does no extra
		/// work here.
		/// </summary>
		protected override void OnReceiveResponse(Response response)
		{
		}

		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			public string www;
			public string cdn;
			public string install;
			public bool iosInspection;
			public string webview;
			public int serverTime;
		}

	}
}
