/*
 * Declares a command that submits several mission ids in one request; the reply lists one result
 * for each mission with its own error value.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerMissionComplete : CommandBase<PlayerMissionComplete.Request, PlayerMissionComplete.Response>
	{
		public class Request : RequestBase<Request>
		{
			public List<int> masterMissionIds;
		}

		public class Response : ResponseBase<Response>
		{
			public class Mission
			{
				public int masterMissionId;
				/// <summary>
				/// This is a plain int, not the Error enum that the base response uses.
				/// </summary>
				public int error;
			}

			public List<Mission> missions;
		}
	}
}
