/*
 * Declares a command that returns the current missions and the badge sums in one reply. The
 * Mission list matches the other mission commands, and MissionBadge has the same fields as
 * PlayerMissionBadgeSum's.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerMissionCurrentAllGet : CommandBase<PlayerMissionCurrentAllGet.Request, PlayerMissionCurrentAllGet.Response>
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

			public class MissionBadge
			{
				public int normalSum;
				public int dailySum;
				public int weeklySum;
				public int eventSum;
			}

			/// <summary>
			/// missions and missionBadge are independent fields; nothing in this type ties the
			/// badge sums to the list's contents.
			/// </summary>
			public List<Mission> missions;
			public MissionBadge missionBadge;
		}
	}
}
