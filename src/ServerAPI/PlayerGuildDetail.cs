/*
 * Declares a command that fetches the player's guild with its owner and member list, and lists
 * DATA_NOT_FOUND as its one expected error. Each Member carries profile, rank, role, guild battle
 * figures and friend status, and Guild nests an owner Member plus a members list.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerGuildDetail : CommandBase<PlayerGuildDetail.Request, PlayerGuildDetail.Response>
	{
		public PlayerGuildDetail()
		{
			expectedErrors = new List<Error>() { Error.DATA_NOT_FOUND };
		}

		public class Request : RequestBase<Request>
		{
		}

		public class Response : ResponseBase<Response>
		{
			/// <summary>
			/// This type is nested under this Response, so it is a distinct type from
			/// PlayerGuildProfile's Member even though the fields match.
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
				public Member owner;
				/// <summary>
				/// The members list is the field that sets this Guild apart from the one in
				/// PlayerGuildProfile.
				/// </summary>
				public List<Member> members;
				/// <summary>
				/// This role sits on the guild object, separate from each Member's own role field.
				/// </summary>
				public int role;
			}

			public Guild guild;
		}

	}
}
