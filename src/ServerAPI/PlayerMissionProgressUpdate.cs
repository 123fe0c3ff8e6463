/*
 * Declares a command whose request carries only base fields and whose reply lists missions in the
 * same shape as the other mission commands, without badge sums.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerMissionProgressUpdate : CommandBase<PlayerMissionProgressUpdate.Request, PlayerMissionProgressUpdate.Response>
	{
		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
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
