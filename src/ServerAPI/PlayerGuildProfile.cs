/*
 * Declares a command that fetches a guild summary for the player, listing DATA_NOT_FOUND as its
 * one expected error. It uses the same Member shape as PlayerGuildDetail and a Guild with owner
 * and ranking figures but no members list.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerGuildProfile : CommandBase<PlayerGuildProfile.Request, PlayerGuildProfile.Response>
	{
		public PlayerGuildProfile()
		{
			expectedErrors = new List<Error>() { Error.DATA_NOT_FOUND };
		}

		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			/// <summary>
			/// This is a separate nested type from PlayerGuildDetail.Response.Member, so a value of
			/// one type can't be assigned to the other without copying fields.
			/// </summary>
			public class Member
			{
				public int playerId;
				public string name;
				public string comment;
				public int rank;
				public int role;
				public int lastAccessedAt;
				public int masterObjectId;
				public int masterWeaponId;
				public int guildBattleScore;
				public int guildBattleLevel;
				public int friendStatus;
			};

			public class Guild
			{
				public int id;
				public string name;
				public string comment;
				public int playStyle;
				public int joinApproval;
				public int memberCount;
				public int guildBattleScore;
				public int guildBattleRanking;
				public int lastWeekRanking;
				/// <summary>
				/// Only the owner Member is included; there is no members collection on this Guild.
				/// </summary>
				public Member owner;
				public int role;
			}

			public Guild guild;
		}

	}
}
