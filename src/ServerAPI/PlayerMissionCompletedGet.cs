/*
 * Declares a command that lists missions with type, status, progress, expiry and completion times
 * and an isNew flag; the request sends only base fields.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerMissionCompletedGet : CommandBase<PlayerMissionCompletedGet.Request, PlayerMissionCompletedGet.Response>
	{
		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			/// <summary>
			/// Has the same fields as the Mission types in the other mission commands, but is a
			/// separate nested type.
			/// </summary>
			public class Mission
			{
				public int type;
				public int masterMissionId;
				public int status;
				public int progress;
				public int expireAt;
				public int completedAt;
				public bool isNew;
			}

			public List<Mission> missions;
		}
	}
}
