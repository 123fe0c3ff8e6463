// Stand-in for the game server's battle endpoints: story battles, expedition and guild battle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterBattle()
		{
			On("battle/pve/start", r =>
			{
				var helper = Other(I(r, "helperPlayerId"));
				return BattleStart("pve", I(r, "masterStoryEpisodeId"), DeckCharacters(I(r, "deckId")), helper);
			});
			On("battle/pve/finish", r => BattleFinish("pve", S(r, "result")));

			// Expedition: the document's "expedition" as ExpeditionGet reads it, plus its story "parts".
			On("expedition/get", r =>
			{
				var e = Expedition();
				foreach (var key in new[] { "deckCharacterIds", "characters", "weapons", "parts" })
					Arr(e, key);
				return new JsonObject { ["expedition"] = e.DeepClone() };
			});
			On("expedition/team/set", ExpeditionTeamSet);
			On("expedition/deck/set", r =>
			{
				var e = Expedition();
				if (I(e, "startedAt") == 0)
					return Err(101001);
				var ids = Ints(r, "characterIds");
				if (ids.Any(id => Find(Arr(e, "characters"), "id", id) == null))
					return Err(1006);
				e["deckCharacterIds"] = ToArray(ids.Select(id => (JsonNode)id));
				return Ok();
			});
			On("expedition/weapon/equip", r =>
			{
				var e = Expedition();
				if (I(e, "startedAt") == 0)
					return Err(101001);
				var c = Find(Arr(e, "characters"), "id", I(r, "characterId"));
				var weaponId = I(r, "weaponId");
				if (c == null)
					return Err(1006);
				if (Find(Arr(e, "weapons"), "id", weaponId) == null)
					return Err(4002);
				var holder = Find(Arr(e, "characters"), "weaponId", weaponId);
				if (holder != null && holder != c)
					holder["weaponId"] = I(c, "weaponId");
				c["weaponId"] = weaponId;
				return Ok();
			});
			On("expedition/battle/start", r =>
			{
				var e = Expedition();
				if (I(e, "startedAt") == 0)
					return Err(101001);
				var deck = Ints(e, "deckCharacterIds").Select(id => Find(Arr(e, "characters"), "id", id)).Where(c => c != null).ToList();
				return BattleStart("expedition", I(r, "masterStoryEpisodeId"), deck, null);
			});
			On("expedition/battle/finish", r =>
			{
				var answer = BattleFinish("expedition", S(r, "result"));
				if (I(answer, "error") == 0)
					Expedition()["battledAt"] = Now;
				return answer;
			});
			On("dev/expedition/reset", r => { Document["expedition"] = new JsonObject(); return Ok(); });

			// Guild battle: "guildBattle" and "guildBattleResult" hold the term data; scores sit on
			// the guilds and their members.
			On("guild/battle/get", r =>
			{
				var g = MyGuild();
				if (g == null)
					return Err(1004);
				var answer = (JsonObject)Obj(Document, "guildBattle").DeepClone();
				answer["guildId"] = I(g, "id");
				return answer;
			});
			On("guild/battle/start", r =>
			{
				if (MyGuild() == null)
					return Err(1004);
				return BattleStart("guild", I(r, "masterStoryEpisodeId"), DeckCharacters(I(r, "deckId")), null);
			});
			On("guild/battle/finish", r => BattleFinish("guild", S(r, "result")));
			On("guild/battle/result", r =>
			{
				var g = MyGuild();
				if (g == null)
					return Err(1004);
				var answer = (JsonObject)Obj(Document, "guildBattleResult").DeepClone();
				answer["guildId"] = I(g, "id");
				answer["guildName"] = S(g, "name");
				answer["guildRanking"] = GuildRank(g);
				return answer;
			});
			On("guild/battle/ranking", r =>
			{
				int start = I(r, "startRank"), end = I(r, "endRank");
				var ranking = RankedGuilds().Select((g, i) =>
				{
					var json = GuildJson(g);
					json["guildBattleRanking"] = i + 1;
					return json;
				}).Where(g => end == 0 || (I(g, "guildBattleRanking") >= start && I(g, "guildBattleRanking") <= end));
				return new JsonObject { ["ranking"] = ToArray(ranking.Select(g => (JsonNode)g)) };
			});
			On("guild/battle/in/ranking", r =>
			{
				var g = Guild(I(r, "guildId"));
				if (g == null)
					return Err(1004);
				var guild = GuildJson(g);
				guild["guildBattleRanking"] = GuildRank(g);
				var ranking = Members(g).OrderByDescending(m => I(m, "guildBattleScore")).Select(m => (JsonNode)m);
				return new JsonObject { ["ranking"] = ToArray(ranking), ["guild"] = guild };
			});
		}

		JsonObject Expedition() => Obj(Document, "expedition");

		List<JsonObject> RankedGuilds() => Guilds().OrderByDescending(g => I(g, "guildBattleScore")).ToList();

		int GuildRank(JsonObject g) => RankedGuilds().IndexOf(g) + 1;

		List<JsonObject> DeckCharacters(int deckId)
		{
			var deck = Find(Arr(Document, "characterDeck"), "id", deckId) ?? Find(Arr(Document, "characterDeck"), "id", I(Player, "deckId"));
			return Ints(deck, "characterIds").Select(id => Find(Arr(Document, "characters"), "id", id)).Where(c => c != null).ToList();
		}

		JsonObject ExpeditionTeamSet(JsonObject r)
		{
			var characterIds = Ints(r, "characterIds");
			var weaponIds = Ints(r, "weaponIds");
			if (characterIds.Count != weaponIds.Count)
				return Err(1003);
			var characters = new JsonArray();
			var weapons = new JsonArray();
			for (var i = 0; i < characterIds.Count; i++)
			{
				var c = Find(Arr(Document, "characters"), "id", characterIds[i]);
				var w = Find(Arr(Document, "weapon"), "id", weaponIds[i]);
				if (c == null)
					return Err(1006);
				if (w == null)
					return Err(4002);
				var battle = BattleCharacter(c, w);
				battle.Remove("weapon");
				battle.Remove("helper");
				battle["weaponId"] = I(w, "id");
				characters.Add(battle);
				weapons.Add(new JsonObject
				{
					["id"] = I(w, "id"), ["masterWeaponId"] = I(w, "masterWeaponId"), ["level"] = I(w, "level", 1),
					["passiveSkillLevel"] = I(w, "skillLevel", 1), ["attack"] = I(w, "attack"),
				});
			}
			var e = Expedition();
			e["startedAt"] = Now;
			e["battledAt"] = 0;
			e["expireAt"] = Now + I(e, "duration", 86400);
			e["canRestartAt"] = Now;
			e["deckCharacterIds"] = new JsonArray();
			e["characters"] = characters;
			e["weapons"] = weapons;
			e["parts"] = new JsonArray();
			return Ok();
		}

		/// <summary>A character in the shape the battle start data and the expedition use.</summary>
		JsonObject BattleCharacter(JsonObject c, JsonObject w)
		{
			var hp = c.ContainsKey("hp") ? I(c, "hp") : HpAtLevel(c);
			return new JsonObject
			{
				["id"] = I(c, "id"),
				["masterObjectId"] = I(c, "masterObjectId"),
				["level"] = I(c, "level", 1),
				["hp"] = hp,
				["hpMax"] = I(c, "hpMax", hp),
				["spCharge"] = I(c, "spCharge"),
				["spPercent"] = I(c, "spPercent"),
				["attack"] = I(c, "attack"),
				["defense"] = I(c, "defense"),
				["critical"] = I(c, "critical"),
				["activeSkillLevel"] = I(c, "activeSkillLevel", 1),
				["masterPassiveSkillIds"] = c["masterPassiveSkillIds"] is JsonArray ids ? Clone(ids) : new JsonArray(),
				["passiveSkillLevel"] = I(c, "passiveSkillLevel", 1),
				["weapon"] = new JsonObject
				{
					["id"] = I(w, "id"), ["masterWeaponId"] = I(w, "masterWeaponId"), ["level"] = I(w, "level", 1),
					["passiveSkillLevel"] = I(w, "skillLevel", I(w, "passiveSkillLevel", 1)),
					["attack"] = I(w, "attack"), ["defense"] = I(w, "defense"), ["critical"] = I(w, "critical"),
				},
				["helper"] = false,
			};
		}

		/// <summary>The battle start data the client hands to the battle plug-in; the battle is kept until its finish.</summary>
		JsonObject BattleStart(string kind, int episodeId, List<JsonObject> characters, JsonObject helper)
		{
			var battleId = NextId();
			Document["battle"] = new JsonObject { ["battleId"] = battleId, ["kind"] = kind, ["masterStoryEpisodeId"] = episodeId, ["finished"] = false };
			var list = characters.Select(c => (JsonNode)BattleCharacter(c, Find(Arr(Document, "weapon"), "id", I(c, "weaponId")) ?? Find(Arr(Expedition(), "weapons"), "id", I(c, "weaponId")))).ToList();
			if (helper != null)
			{
				var h = OtherCharacter(helper);
				var hw = (JsonObject)h["weapon"];
				var battle = BattleCharacter(h, hw);
				battle["id"] = I(h, "playerObjectId");
				battle["helper"] = true;
				list.Add(battle);
			}
			return new JsonObject
			{
				["version"] = 1,
				["battleId"] = battleId,
				["player"] = new JsonObject
				{
					["id"] = MyId, ["level"] = I(Player, "rank"), ["rank"] = I(Player, "rank"),
					["tutorial"] = I(Player, "basicTutorial"), ["characters"] = ToArray(list),
				},
				["helperPlayer"] = new JsonObject
				{
					["id"] = I(helper, "playerId"), ["name"] = S(helper, "name"), ["friendStatus"] = helper == null ? 0 : FriendStatus(I(helper, "playerId")),
				},
				["stage"] = new JsonObject { ["id"] = episodeId, ["tutorial"] = 0 },
			};
		}

		/// <summary>
		/// A document character's hp at its hpLevel from the served master's Object and CharacterEnhancement
		/// rows, worked out as the client's Character.GetHpAtLevel does.
		/// </summary>
		int HpAtLevel(JsonObject c)
		{
			var o = MasterRow("Object", I(c, "masterObjectId"));
			var e = MasterRow("CharacterEnhancement", I(c, "masterObjectId"));
			int level = I(c, "hpLevel"), levelMax = I(e, "hpLevelMax"), min = I(o, "hpMin"), max = I(o, "hpMax");
			double rate = (double)level / levelMax, exponent = Math.Floor((o?["hpExponent"]?.GetValue<double>() ?? 0) * 1024) / 1024;
			var hp = level + 1 <= 1 ? min : level + 1 >= levelMax + 1 || min >= max ? max : (int)Math.Floor(min + (max - min) * Math.Pow(rate, exponent));
			return hp + I(e, "hpLimitBreak") * Math.Max(0, level - levelMax);
		}

		/// <summary>
		/// Closes the open battle. The plug-in's result gives config.state (2 = cleared): a cleared episode is
		/// marked in the story (the expedition's for an expedition battle), and the exp, sc and drops of its quest
		/// row in the served master go to the player. The answer carries the episode's mission marks as kept.
		/// A guild battle's finish only closes it: its result screen shows the guild score and ranking.
		/// </summary>
		JsonObject BattleFinish(string kind, string result)
		{
			var battle = Document["battle"] as JsonObject;
			if (battle == null || S(battle, "kind") != kind)
				return Err(2003);
			if (I(battle, "finished") != 0)
				return Err(2008);
			battle["finished"] = true;
			var state = 0;
			try
			{
				state = I((JsonNode.Parse(result) as JsonObject)?["config"], "state");
			}
			catch (JsonException)
			{
			}
			var episodeId = I(battle, "masterStoryEpisodeId");
			var episode = kind == "guild" ? null : Episode(Arr(kind == "expedition" ? Expedition() : Obj(Document, "story"), "parts"), episodeId, state == 2);
			int scBefore = I(Player, "sc"), expBefore = I(Player, "exp");
			var treasures = new JsonArray();
			if (state == 2 && kind != "guild")
			{
				if (episode != null)
					episode["cleared"] = true;
				var quest = MasterRow("Quest", I(MasterRow("StoryEpisode", episodeId), "masterQuestId"));
				Player["sc"] = scBefore + I(quest, "totalSc");
				Player["exp"] = expBefore + I(quest, "totalExp");
				treasures = Drops(quest);
			}
			var g = MyGuild();
			var score = I(g, "guildBattleScore");
			var rank = g == null ? 0 : GuildRank(g);
			return new JsonObject
			{
				["player"] = new JsonObject
				{
					["scBefore"] = scBefore, ["scAfter"] = I(Player, "sc"),
					["expBefore"] = expBefore, ["expAfter"] = I(Player, "exp"),
					["rankBefore"] = I(Player, "rank"), ["rankAfter"] = I(Player, "rank"),
					["helperHcBonus"] = false,
					["questMissionStatus"] = episode?["questMissionStatus"] is JsonArray marks ? Clone(marks) : new JsonArray(0, 0, 0),
				},
				["result"] = new JsonObject
				{
					["state"] = state, ["sc"] = I(Player, "sc") - scBefore, ["exp"] = I(Player, "exp") - expBefore, ["time"] = 0, ["timeBonus"] = 0, ["deadCount"] = 0, ["deadCountBonus"] = 0,
					["questLevel"] = 0, ["score"] = 0, ["totalScore"] = score, ["scoreBefore"] = score,
					["guildScoreBefore"] = score, ["guildScoreAfter"] = score,
					["guildRankingBefore"] = rank, ["guildRankingAfter"] = rank,
					["guildRankingAroundBefore"] = new JsonArray(), ["guildRankingAroundAfter"] = new JsonArray(),
					["inGuildRankingBefore"] = 0, ["inGuildRankingAfter"] = 0,
					["killObjects"] = new JsonArray(), ["treasures"] = treasures, ["rewards"] = new JsonArray(),
				},
			};
		}

		/// <summary>
		/// Drops without chance: each item that the quest's drop tables name at a rate above 0, once, at its least quantity (no weapons).
		/// </summary>
		JsonArray Drops(JsonObject quest)
		{
			var treasures = new JsonArray();
			for (var t = 1; t <= 5; t++)
			{
				var row = MasterRow("DropItem", I(quest, "masterDropItemId" + t));
				for (var n = 1; n <= 4; n++)
				{
					int masterItemId = I(row, "masterItemId" + n), quantity = I(row, "quantityMin" + n);
					if (masterItemId == 0 || !(row["rate" + n]?.GetValue<double>() > 0))
						continue;
					var collection = I(MasterRow("Item", masterItemId), "type") == 5 ? "material" : "item";
					var isNew = Find(Arr(Document, collection), "masterItemId", masterItemId) == null;
					AddQuantity(collection, masterItemId, quantity);
					treasures.Add(new JsonObject { ["id"] = 0, ["masterItemId"] = masterItemId, ["masterWeaponId"] = 0, ["presentId"] = 0, ["quantity"] = quantity, ["isNew"] = isNew });
				}
			}
			return treasures;
		}

		/// <summary>
		/// The episode's entry in the story parts; when missing and <paramref name="add"/> is set, it is added
		/// with its part and chapter entries, placed from the served master (null when the master lacks it).
		/// </summary>
		JsonObject Episode(JsonArray parts, int episodeId, bool add)
		{
			foreach (var part in parts.OfType<JsonObject>())
			{
				foreach (var chapter in Arr(part, "chapters").OfType<JsonObject>())
				{
					var episode = Find(Arr(chapter, "episodes"), "masterStoryEpisodeId", episodeId);
					if (episode != null)
						return episode;
				}
			}
			var chapterId = I(MasterRow("StoryEpisode", episodeId), "masterStoryChapterId");
			var partId = I(MasterRow("StoryChapter", chapterId), "masterStoryPartId");
			if (!add || partId == 0)
				return null;
			var p = Find(parts, "masterStoryPartId", partId);
			if (p == null)
				parts.Add(p = new JsonObject { ["masterStoryPartId"] = partId, ["completed"] = false, ["cleared"] = false, ["chapters"] = new JsonArray() });
			var c = Find(Arr(p, "chapters"), "masterStoryChapterId", chapterId);
			if (c == null)
				Arr(p, "chapters").Add(c = new JsonObject { ["masterStoryChapterId"] = chapterId, ["completed"] = false, ["cleared"] = false, ["episodes"] = new JsonArray() });
			var e = new JsonObject { ["masterStoryEpisodeId"] = episodeId, ["cleared"] = false, ["questMissionStatus"] = new JsonArray(0, 0, 0), ["bosses"] = new JsonArray() };
			Arr(c, "episodes").Add(e);
			return e;
		}
	}
}
