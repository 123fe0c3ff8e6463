/*
 * Declares a command that returns mission badge totals, split into normal, daily, weekly and event
 * sums inside a nested MissionBadge object.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerMissionBadgeSum : CommandBase<PlayerMissionBadgeSum.Request, PlayerMissionBadgeSum.Response>
	{
		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			public class MissionBadge
			{
				public int normalSum;
				public int dailySum;
				public int weeklySum;
				public int eventSum;
			}
			public MissionBadge missionBadge;
		}
	}
}
