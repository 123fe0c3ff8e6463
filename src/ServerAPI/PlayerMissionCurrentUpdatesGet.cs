/*
 * Declares a command like PlayerMissionCurrentAllGet, but its request adds a type. The reply
 * returns a Mission list and badge sums of the same shapes.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerMissionCurrentUpdatesGet : CommandBase<PlayerMissionCurrentUpdatesGet.Request, PlayerMissionCurrentUpdatesGet.Response>
	{
		public class Request : RequestBase<Request>
		{
			/// <summary>
			/// This is sent as a bare int, the same kind as the type field on each returned
			/// Mission; its set of values is not defined in this code.
			/// </summary>
			public int type;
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

			public class MissionBadge
			{
				public int normalSum;
				public int dailySum;
				public int weeklySum;
				public int eventSum;
			}

			public List<Mission> missions;
			public MissionBadge missionBadge;
		}
	}
}
