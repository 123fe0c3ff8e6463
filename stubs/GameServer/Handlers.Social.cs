// Stand-in for the game server's social endpoints: friends, battle helpers, guilds, guild chat and guild shop.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		// Guild roles and join approval as the client numbers them.
		const int RoleOwner = 1, RoleMember = 2, JoinAuto = 1;

		void RegisterSocial()
		{
			// Friends: the document keeps friends, friendRequests (sent) and friendApprovals
			// (received) as {playerId, createdAt} lists over the other players in "players".
			On("friend/list", r => new JsonObject { ["list"] = FriendList("friends") });
			On("friend/request/list", r => new JsonObject { ["list"] = FriendList("friendRequests") });
			On("friend/approve/list", r => new JsonObject { ["list"] = FriendList("friendApprovals") });
			On("friend/count", r => new JsonObject
			{
				["count"] = new JsonObject
				{
					["friends"] = Arr(Document, "friends").Count,
					["requests"] = Arr(Document, "friendRequests").Count,
					["approvals"] = Arr(Document, "friendApprovals").Count,
					["helperHcBonus"] = I(Player, "helperHcBonus"),
				},
			});
			On("friend/search", r =>
			{
				var id = I(r, "targetPlayerId");
				var name = S(r, "name");
				var found = Arr(Document, "players").OfType<JsonObject>()
					.Where(p => id != 0 ? I(p, "playerId") == id : name.Length > 0 && S(p, "name").Contains(name)).ToList();
				if (id != 0 && found.Count == 0)
					return Err(1002);
				return new JsonObject { ["list"] = ToArray(found.Select(p => (JsonNode)FriendJson(p, 0))) };
			});
			On("friend/request", r =>
			{
				var id = I(r, "targetPlayerId");
				if (Other(id) == null)
					return Err(1002);
				if (Relation("friends", id) != null)
					return Err(10100);
				if (Relation("friendRequests", id) != null)
					return Err(10101);
				if (Relation("friendApprovals", id) != null)
					return Err(10102);
				Arr(Document, "friendRequests").Add(new JsonObject { ["playerId"] = id, ["createdAt"] = Now });
				return Ok();
			});
			On("friend/request/cancel", r => RemoveRelation("friendRequests", I(r, "targetPlayerId")));
			On("friend/reject", r => RemoveRelation("friendApprovals", I(r, "targetPlayerId")));
			On("friend/break", r => RemoveRelation("friends", I(r, "targetPlayerId")));
			On("friend/approve", r =>
			{
				var id = I(r, "targetPlayerId");
				if (Relation("friends", id) != null)
					return Err(10100);
				var approval = Relation("friendApprovals", id);
				if (approval == null)
					return Err(1004);
				Arr(Document, "friendApprovals").Remove(approval);
				Arr(Document, "friends").Add(new JsonObject { ["playerId"] = id, ["createdAt"] = Now });
				return Ok();
			});
			On("battle/helper/list", r =>
			{
				var helpers = Arr(Document, "players").OfType<JsonObject>().Select(p =>
				{
					var helper = FriendJson(p, 0);
					helper.Remove("createdAt");
					helper["friend"] = Relation("friends", I(p, "playerId")) != null;
					return (JsonNode)helper;
				});
				return new JsonObject { ["helpers"] = ToArray(helpers) };
			});

			// Guilds: "guilds" holds the guilds; members are the players whose guildId names the
			// guild (the player's own guildId/guildRole sit in "player"); "guildJoinRequests"
			// holds {id, guildId, playerId, createdAt}.
			On("player/guild/profile", r => new JsonObject { ["guild"] = MyGuild() is JsonObject g ? GuildJson(g, role: true) : null });
			On("player/guild/detail", r => new JsonObject { ["guild"] = MyGuild() is JsonObject g ? GuildJson(g, role: true, members: true) : null });
			On("guild/info", r => Guild(I(r, "guildId")) is JsonObject g ? new JsonObject { ["guild"] = GuildJson(g, members: true) } : Err(1004));
			On("guild/recommend", r => new JsonObject
			{
				["recommend"] = ToArray(Guilds().Where(g => I(g, "id") != I(Player, "guildId")).Select(g => (JsonNode)GuildJson(g))),
			});
			On("guild/search", GuildSearch);
			On("guild/create", GuildCreate);
			On("guild/edit", r =>
			{
				var g = MyGuild();
				if (g == null || I(Player, "guildRole") != RoleOwner)
					return Err(6006);
				var name = S(r, "name");
				if (name.Length == 0)
					return Err(1007);
				if (Guilds().Any(o => o != g && S(o, "name") == name))
					return Err(6014);
				g["name"] = name;
				g["comment"] = S(r, "comment");
				g["playStyle"] = I(r, "playStyle");
				g["joinApproval"] = I(r, "joinApproval");
				AddGuildEvent(g, 206, null, 0);
				return MyGuildRef();
			});
			On("guild/role/appoint", r =>
			{
				var g = MyGuild();
				if (g == null || I(Player, "guildRole") != RoleOwner)
					return Err(6006);
				var member = Other(I(r, "appointeePlayerId"));
				if (member == null || I(member, "guildId") != I(g, "id"))
					return Err(6001);
				member["guildRole"] = I(r, "role");
				// One owner: handing over the owner role makes the player a member.
				if (I(r, "role") == RoleOwner)
					Player["guildRole"] = RoleMember;
				AddGuildEvent(g, 204, member, I(r, "role"));
				return MyGuildRef();
			});
			On("guild/expel", r =>
			{
				var g = MyGuild();
				if (g == null || I(Player, "guildRole") != RoleOwner)
					return Err(6006);
				var member = Other(I(r, "expelleePlayerId"));
				if (member == null || I(member, "guildId") != I(g, "id"))
					return Err(6001);
				member["guildId"] = 0;
				member["guildRole"] = 0;
				AddGuildEvent(g, 205, member, 0);
				return MyGuildRef();
			});
			On("guild/leave", r =>
			{
				var g = MyGuild();
				if (g == null)
					return Err(6001);
				if (I(Player, "guildRole") == RoleOwner)
					return Err(6000);
				AddGuildEvent(g, 203, null, 0);
				Player["guildId"] = 0;
				Player["guildRole"] = 0;
				return Ok();
			});
			On("guild/join/request", r =>
			{
				var g = Guild(I(r, "guildId"));
				if (g == null)
					return Err(6023);
				if (MyGuild() != null)
					return Err(6007);
				if (I(g, "joinApproval") == JoinAuto)
				{
					Player["guildId"] = I(g, "id");
					Player["guildRole"] = RoleMember;
					AddGuildEvent(g, 202, null, 0);
					return MyGuildRef();
				}
				if (JoinRequests().Any(q => I(q, "playerId") == MyId && I(q, "guildId") == I(g, "id")))
					return Err(6024);
				Arr(Document, "guildJoinRequests").Add(new JsonObject { ["id"] = NextId(), ["guildId"] = I(g, "id"), ["playerId"] = MyId, ["createdAt"] = Now });
				return new JsonObject { ["guild"] = new JsonObject { ["id"] = 0, ["role"] = 0 } };
			});
			On("guild/join/request/cancel", r =>
			{
				var request = JoinRequests().FirstOrDefault(q => I(q, "id") == I(r, "requestId") && I(q, "playerId") == MyId);
				if (request == null)
					return Err(1004);
				Arr(Document, "guildJoinRequests").Remove(request);
				return MyGuildRef();
			});
			On("guild/join/approve", r =>
			{
				var g = MyGuild();
				if (g == null || I(Player, "guildRole") != RoleOwner)
					return Err(6006);
				var id = I(r, "approveePlayerId");
				var request = JoinRequests().FirstOrDefault(q => I(q, "playerId") == id && I(q, "guildId") == I(g, "id"));
				var member = Other(id);
				if (request == null || member == null)
					return Err(1004);
				if (I(member, "guildId") != 0)
					return Err(6007);
				Arr(Document, "guildJoinRequests").Remove(request);
				member["guildId"] = I(g, "id");
				member["guildRole"] = RoleMember;
				AddGuildEvent(g, 202, member, 0);
				return MyGuildRef();
			});
			On("guild/join/reject", r =>
			{
				var g = MyGuild();
				if (g == null || I(Player, "guildRole") != RoleOwner)
					return Err(6006);
				var request = JoinRequests().FirstOrDefault(q => I(q, "playerId") == I(r, "requesterPlayerId") && I(q, "guildId") == I(g, "id"));
				if (request == null)
					return Err(1004);
				Arr(Document, "guildJoinRequests").Remove(request);
				return MyGuildRef();
			});
			On("guild/join/request/list/from", r =>
			{
				var list = JoinRequests().Where(q => I(q, "playerId") == MyId)
					.Select(q => (JsonNode)new JsonObject { ["id"] = I(q, "id"), ["guildId"] = I(q, "guildId"), ["createdAt"] = I(q, "createdAt") });
				var answer = MyGuildRef();
				answer["request"] = ToArray(list);
				return answer;
			});
			On("guild/join/request/list/to", r =>
			{
				var g = MyGuild();
				if (g == null)
					return Err(6001);
				if (I(Player, "guildRole") != RoleOwner)
					return Err(6006);
				var list = JoinRequests().Where(q => I(q, "guildId") == I(g, "id") && Other(I(q, "playerId")) != null).Select(q =>
				{
					var member = MemberJson(Other(I(q, "playerId")));
					var entry = new JsonObject { ["id"] = I(q, "id"), ["createdAt"] = I(q, "createdAt") };
					foreach (var key in new[] { "playerId", "name", "comment", "rank", "lastAccessedAt", "masterObjectId", "masterWeaponId", "friendStatus" })
						entry[key] = member[key]?.DeepClone();
					return (JsonNode)entry;
				});
				var answer = MyGuildRef();
				answer["request"] = ToArray(list);
				return answer;
			});

			// Guild chat: the guild's "chat" list; times are unix seconds.
			On("guild/chat/get", r =>
			{
				var g = MyGuild();
				if (g == null)
					return Err(6004);
				double from = r["fromTime"]?.GetValue<double>() ?? 0, to = r["toTime"]?.GetValue<double>() ?? double.MaxValue;
				var log = Arr(g, "chat").OfType<JsonObject>().Where(c =>
				{
					var time = c["eventType"] is JsonNode e && e.GetValue<int>() != 0 ? c["eventTime"].GetValue<double>() : c["time"].GetValue<double>();
					return time > from && time <= to;
				});
				return new JsonObject { ["log"] = ToArray(log.Select(c => c.DeepClone())) };
			});
			On("guild/chat/post", r =>
			{
				var g = MyGuild();
				if (g == null)
					return Err(6004);
				var type = I(r, "type");
				if (type != 1 && type != 2)
					return Err(6005);
				Arr(g, "chat").Add(new JsonObject
				{
					["time"] = (double)Now, ["type"] = type, ["message"] = S(r, "message"), ["name"] = S(Player, "name"),
					["playerId"] = MyId, ["masterObjectId"] = I(MyLeader(), "masterObjectId"), ["eventType"] = 0, ["eventTime"] = 0.0,
				});
				return Ok();
			});

			// Guild shop: "guildShop" {masterGuildShopLineupId, boughtItemIndices, expireAt}.
			On("guild/shop", r =>
			{
				if (MyGuild() == null)
					return Err(1004);
				var shop = Obj(Document, "guildShop");
				return new JsonObject
				{
					["masterGuildShopLineupId"] = I(shop, "masterGuildShopLineupId"),
					["boughtItemIndices"] = Clone(Arr(shop, "boughtItemIndices")),
					["expireAt"] = I(shop, "expireAt"),
				};
			});
			On("guild/shop/buy", r =>
			{
				if (MyGuild() == null)
					return Err(1004);
				var bought = Arr(Obj(Document, "guildShop"), "boughtItemIndices");
				var index = I(r, "itemIndex");
				if (bought.Any(b => b.GetValue<int>() == index))
					return Err(6025);
				var spent = Spend(r);
				if (spent != null)
					return spent;
				bought.Add(index);
				return Ok();
			});
		}

		JsonObject Other(int playerId) => playerId == 0 ? null : Find(Arr(Document, "players"), "playerId", playerId);

		JsonObject Relation(string list, int playerId) => Find(Arr(Document, list), "playerId", playerId);

		JsonObject RemoveRelation(string list, int playerId)
		{
			var entry = Relation(list, playerId);
			if (entry == null)
				return Other(playerId) == null ? Err(1002) : Err(1004);
			Arr(Document, list).Remove(entry);
			return Ok();
		}

		int FriendStatus(int playerId)
		{
			return Relation("friends", playerId) != null ? 1 : Relation("friendRequests", playerId) != null ? 2 : Relation("friendApprovals", playerId) != null ? 3 : 0;
		}

		JsonArray FriendList(string list)
		{
			return ToArray(Arr(Document, list).OfType<JsonObject>()
				.Where(f => Other(I(f, "playerId")) != null)
				.Select(f => (JsonNode)FriendJson(Other(I(f, "playerId")), I(f, "createdAt"))));
		}

		JsonObject FriendJson(JsonObject other, int createdAt)
		{
			var g = Guild(I(other, "guildId"));
			return new JsonObject
			{
				["playerId"] = I(other, "playerId"),
				["rank"] = I(other, "rank"),
				["name"] = S(other, "name"),
				["comment"] = S(other, "comment"),
				["lastAccessedAt"] = I(other, "lastAccessedAt"),
				["createdAt"] = createdAt,
				["character"] = OtherCharacter(other),
				["guild"] = new JsonObject { ["id"] = I(g, "id"), ["name"] = S(g, "name") },
			};
		}

		/// <summary>Another player's leader character, with the weapon and skill list always present.</summary>
		static JsonObject OtherCharacter(JsonObject other)
		{
			var c = other["character"] is JsonObject o ? (JsonObject)o.DeepClone() : new JsonObject();
			c["playerObjectId"] = I(c, "playerObjectId", I(c, "id"));
			if (!(c["weapon"] is JsonObject))
				c["weapon"] = new JsonObject { ["masterWeaponId"] = 0, ["level"] = 1, ["passiveSkillLevel"] = 1 };
			if (!(c["masterPassiveSkillIds"] is JsonArray))
				c["masterPassiveSkillIds"] = new JsonArray();
			return c;
		}

		IEnumerable<JsonObject> Guilds() => Arr(Document, "guilds").OfType<JsonObject>();

		JsonObject Guild(int id) => id == 0 ? null : Find(Arr(Document, "guilds"), "id", id);

		JsonObject MyGuild() => Guild(I(Player, "guildId"));

		IEnumerable<JsonObject> JoinRequests() => Arr(Document, "guildJoinRequests").OfType<JsonObject>().ToList();

		/// <summary>{"guild": {id, role}} for the player's own guild (0, 0 when none).</summary>
		JsonObject MyGuildRef()
		{
			return new JsonObject { ["guild"] = new JsonObject { ["id"] = I(MyGuild(), "id"), ["role"] = MyGuild() == null ? 0 : I(Player, "guildRole") } };
		}

		/// <summary>Members of a guild, the player first when a member; null entries are the player.</summary>
		List<JsonObject> Members(JsonObject g)
		{
			var members = new List<JsonObject>();
			if (I(Player, "guildId") == I(g, "id"))
				members.Add(MemberJson(null));
			foreach (var p in Arr(Document, "players").OfType<JsonObject>().Where(p => I(p, "guildId") == I(g, "id")))
				members.Add(MemberJson(p));
			return members;
		}

		/// <summary>A guild member entry; null = the player.</summary>
		JsonObject MemberJson(JsonObject other)
		{
			var source = other ?? Player;
			var character = other == null ? MyLeader() : OtherCharacter(other);
			return new JsonObject
			{
				["playerId"] = other == null ? MyId : I(other, "playerId"),
				["guildId"] = I(source, "guildId"),
				["name"] = S(source, "name"),
				["comment"] = S(source, "comment"),
				["rank"] = I(source, "rank"),
				["role"] = I(source, "guildRole"),
				["lastAccessedAt"] = other == null ? Now : I(other, "lastAccessedAt"),
				["masterObjectId"] = I(character, "masterObjectId"),
				["masterWeaponId"] = I(character["weapon"], "masterWeaponId"),
				["guildBattleScore"] = I(source, "guildBattleScore"),
				["guildBattleLevel"] = I(source, "guildBattleLevel"),
				["friendStatus"] = other == null ? 0 : FriendStatus(I(other, "playerId")),
			};
		}

		JsonObject GuildJson(JsonObject g, bool role = false, bool members = false)
		{
			var list = Members(g);
			var json = new JsonObject
			{
				["id"] = I(g, "id"),
				["name"] = S(g, "name"),
				["comment"] = S(g, "comment"),
				["playStyle"] = I(g, "playStyle"),
				["joinApproval"] = I(g, "joinApproval"),
				["memberCount"] = list.Count,
				["guildBattleScore"] = I(g, "guildBattleScore"),
				["guildBattleRanking"] = I(g, "guildBattleRanking"),
				["lastWeekRanking"] = I(g, "lastWeekRanking"),
				["owner"] = list.FirstOrDefault(m => I(m, "role") == RoleOwner)?.DeepClone(),
			};
			if (role)
				json["role"] = I(MyGuild(), "id") == I(g, "id") ? I(Player, "guildRole") : 0;
			if (members)
				json["members"] = ToArray(list.Select(m => (JsonNode)m));
			return json;
		}

		JsonObject GuildSearch(JsonObject r)
		{
			var id = I(r, "guildId");
			var name = S(r, "name");
			var found = Guilds().Where(g =>
				(id == 0 || I(g, "id") == id)
				&& (name.Length == 0 || S(g, "name").Contains(name))
				&& (I(r, "playStyle") == 0 || I(g, "playStyle") == I(r, "playStyle"))
				&& (I(r, "joinApproval") == 0 || I(g, "joinApproval") == I(r, "joinApproval"))
				&& (I(r, "includeFull") != 0 || Members(g).Count < I(Document, "guildMemberMax", 30)));
			var answer = MyGuildRef();
			answer["guild"] = MyGuild() is JsonObject mine ? GuildJson(mine, role: true) : null;
			answer["guilds"] = ToArray(found.Select(g => (JsonNode)GuildJson(g)));
			answer["cursor"] = 0;
			return answer;
		}

		JsonObject GuildCreate(JsonObject r)
		{
			var name = S(r, "name");
			if (name.Length == 0)
				return Err(1007);
			if (MyGuild() != null)
				return Err(6002);
			if (Guilds().Any(g => S(g, "name") == name))
				return Err(6014);
			var guild = new JsonObject
			{
				["id"] = NextId(), ["name"] = name, ["comment"] = S(r, "comment"), ["playStyle"] = I(r, "playStyle"),
				["joinApproval"] = I(r, "joinApproval"), ["guildBattleScore"] = 0, ["guildBattleRanking"] = 0, ["lastWeekRanking"] = 0,
				["chat"] = new JsonArray(),
			};
			Arr(Document, "guilds").Add(guild);
			Player["guildId"] = I(guild, "id");
			Player["guildRole"] = RoleOwner;
			AddGuildEvent(guild, 201, null, 0);
			var json = GuildJson(guild, role: true);
			json["rank"] = 0;
			return new JsonObject { ["guild"] = json };
		}

		/// <summary>A system line in the guild chat (eventType 201 create, 202 join, 203 leave, 204 role, 205 expel, 206 edit).</summary>
		void AddGuildEvent(JsonObject g, int eventType, JsonObject other, int role)
		{
			var subject = other ?? Player;
			Arr(g, "chat").Add(new JsonObject
			{
				["time"] = (double)Now, ["type"] = 0, ["eventType"] = eventType, ["eventTime"] = (double)Now,
				["playerId"] = other == null ? MyId : I(other, "playerId"), ["playerName"] = S(subject, "name"),
				["authorizedPlayerId"] = MyId, ["authorizedPlayerName"] = S(Player, "name"), ["role"] = role,
				["expelleePlayerId"] = eventType == 205 ? I(other, "playerId") : 0, ["expelleePlayerName"] = eventType == 205 ? S(other, "name") : "",
			});
		}
	}
}
