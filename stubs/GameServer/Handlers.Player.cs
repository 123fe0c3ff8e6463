// Stand-in for the game server's player endpoints: boot, home, profile, growth, weapons, presents, missions, gacha, story.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterPlayer()
		{
			// Boot. The client adds "/" to www to make its API root.
			On("meta/all", r => new JsonObject
			{
				["www"] = BaseUrl + "/game_client",
				["cdn"] = BaseUrl + "/cdn",
				["install"] = BaseUrl + "/game_client",
				["iosInspection"] = false,
				["webview"] = BaseUrl + "/webview",
				["serverTime"] = Now,
			});
			On("maintenance/get", r => Ok());
			On("get/server/time", r => new JsonObject { ["serverTime"] = Now });
			// The platform SDK stand-in's balance read (plain JSON): its free gems are this document's hc.
			On("sdk/balance", r => new JsonObject { ["free"] = I(Player, "hc") });
			On("home/get", r => HomeGet());
			On("login/bonus", LoginBonus);

			// Logs and developer calls.
			On("kpi/skit", r => Ok());
			On("debug/log", r => { UploadedLogs.Add(r.DeepClone()); return Ok(); });
			On("dev/log", r => { UploadedLogs.Add(r.DeepClone()); return Ok(); });
			On("dev/xuid", r => new JsonObject { ["x_uid"] = MyId });

			// Profile.
			On("player/name/set", r => { Player["name"] = S(r, "name"); return Ok(); });
			On("player/comment/set", r => { Player["comment"] = S(r, "comment"); return Ok(); });
			On("player/profile/get", r => ProfileGet(I(r, "targetPlayerId")));
			On("player/tutorial/progress", r =>
			{
				if (I(r, "type") == 2)
					Player["advancedTutorial"] = L(Player, "advancedTutorial") | L(r, "value");
				else
					Player["basicTutorial"] = L(r, "value");
				return Ok();
			});

			// Characters.
			On("player/character/get", r => new JsonObject { ["character"] = Clone(Arr(Document, "characters")) });
			On("player/character/deck/set", DeckSet);
			On("player/character/deck/switch", r => { Player["deckId"] = I(r, "deckId"); return Ok(); });
			On("player/character/equip", Equip);
			On("player/character/level/up", r => WithCharacter(r, true, c =>
			{
				foreach (var key in new[] { "attackLevel", "defenseLevel", "hpLevel", "spChargeLevel", "criticalLevel" })
					c[key] = I(r, key);
			}));
			On("player/character/evolve", r => WithCharacter(r, true, c =>
			{
				var to = I(Obj(Obj(Document, "evolve"), "characters"), I(c, "masterObjectId").ToString());
				if (to != 0)
					c["masterObjectId"] = to;
			}));
			On("player/character/limit/break", r => WithCharacter(r, false, c =>
			{
				var names = new[] { "", "attack", "defense", "critical", "hp", "spCharge" };
				var parameter = I(r, "characterParameter");
				if (parameter > 0 && parameter < names.Length)
					c[names[parameter] + "AwakeningUnlocked"] = 1;
			}));
			On("player/character/enhance/active/skill", r => WithCharacter(r, false, c => c["activeSkillLevel"] = I(r, "activeSkillLevel")));
			On("player/character/enhance/passive/skill", r => WithCharacter(r, false, c => c["passiveSkillLevel"] = I(r, "passiveSkillLevel")));

			// Weapons.
			On("player/weapon/get", r => new JsonObject { ["weapon"] = Clone(Arr(Document, "weapon")) });
			On("player/weapon/compose", WeaponCompose);
			On("player/weapon/evolve", r =>
			{
				var weapon = Find(Arr(Document, "weapon"), "id", I(r, "weaponId"));
				if (weapon == null)
					return Err(4002);
				var spent = Spend(r);
				if (spent != null)
					return spent;
				var to = I(Obj(Obj(Document, "evolve"), "weapons"), I(weapon, "masterWeaponId").ToString());
				if (to != 0)
					weapon["masterWeaponId"] = to;
				weapon["level"] = 1;
				weapon["exp"] = 0;
				weapon["updatedAt"] = Now;
				return Ok();
			});
			On("player/weapon/sell", WeaponSell);

			// Items.
			On("player/boost/item/buy", r =>
			{
				if (I(r, "quantity") <= 0)
					return Err(10001);
				if (Spend(r) != null)
					return Err(1010);
				AddQuantity("item", I(r, "masterItemId"), I(r, "quantity"));
				return new JsonObject { ["presentId"] = 0 };
			});
			On("player/boost/item/use", r =>
			{
				var item = Find(Arr(Document, "item"), "masterItemId", I(r, "masterItemId"));
				if (item == null || I(item, "quantity") < 1)
					return Err(1016);
				item["quantity"] = I(item, "quantity") - 1;
				// Each boost the master row gives runs for its availableTime from the request's time, as the client counts.
				var row = MasterRow("BoostItem", I(r, "masterItemId"));
				var boost = Obj(Document, "boost");
				foreach (var kind in new[] { "sc", "playerExp", "characterEnhanceMaterial", "characterEvolveMaterial", "weaponEvolveMaterial" })
				{
					if (I(row, kind + "Boost") == 0)
						continue;
					boost[kind] = I(row, kind + "Boost");
					boost[kind + "ExpireAt"] = I(r, "eventTime", Now) + I(row, "availableTime");
				}
				return Ok();
			});

			// Presents.
			On("player/present/count", r => new JsonObject { ["count"] = Arr(Document, "presents").Count });
			On("player/present/list", r => Page(r, "presents", "presents"));
			On("player/present/history/list", r => Page(r, "presentHistory", "history"));
			On("player/present/receive", PresentReceive);

			// Missions.
			On("player/mission/current/all/get", r => new JsonObject { ["missions"] = Missions(m => I(m, "status") != 3), ["missionBadge"] = MissionBadge() });
			On("player/mission/current/updates/get", r =>
			{
				var type = I(r, "type");
				return new JsonObject { ["missions"] = Missions(m => I(m, "status") != 3 && (type == 0 || I(m, "type") == type)), ["missionBadge"] = MissionBadge() };
			});
			On("player/mission/progress/update", r => new JsonObject { ["missions"] = Missions(m => I(m, "status") != 3) });
			On("player/mission/completed/get", r => new JsonObject { ["missions"] = Missions(m => I(m, "status") == 3) });
			On("player/mission/badge/sum", r => new JsonObject { ["missionBadge"] = MissionBadge() });
			On("player/mission/complete", MissionComplete);

			// Provider messages.
			On("provider/message/count", r =>
			{
				var messages = Arr(Document, "providerMessages");
				return new JsonObject { ["count"] = messages.Count, ["unread"] = messages.Count(m => I(m, "readAt") == 0) };
			});
			On("provider/message/read", r =>
			{
				var messages = Arr(Document, "providerMessages");
				var answer = new JsonObject { ["messages"] = Clone(messages) };
				foreach (JsonObject m in messages)
				{
					if (I(m, "readAt") == 0)
						m["readAt"] = Now;
				}
				return answer;
			});

			// Story progress: the document's story.parts as the client reads them: parts
			// {masterStoryPartId, completed, cleared, chapters}, chapters {masterStoryChapterId,
			// completed, cleared, episodes}, episodes {masterStoryEpisodeId, cleared,
			// questMissionStatus, bosses}.
			On("story/gets", r => new JsonObject { ["parts"] = Clone(Arr(Obj(Document, "story"), "parts")) });
			On("story/get", r =>
			{
				var id = I(r, "masterStoryPartId");
				var part = Find(Arr(Obj(Document, "story"), "parts"), "masterStoryPartId", id);
				return new JsonObject
				{
					["part"] = part?.DeepClone() ?? new JsonObject { ["masterStoryPartId"] = id, ["completed"] = false, ["cleared"] = false, ["chapters"] = new JsonArray() },
				};
			});

			// Gacha.
			On("gacha/info", r =>
			{
				var items = new JsonArray();
				foreach (var id in Ints(r, "masterGachaSpecIds"))
				{
					var spec = Find(Arr(Document, "gacha"), "masterGachaSpecId", id);
					items.Add(new JsonObject { ["masterGachaSpecId"] = id, ["count"] = I(spec, "count") });
				}
				return new JsonObject { ["items"] = items };
			});
			On("gacha/lot", GachaLot);
		}

		/// <summary>
		/// Once a server day (the client's JST day): each bonus kind moves on to the next day of its master rows
		/// (after the first call), and that day's reward goes to the gems (hc) or, for other categories, to the
		/// present box. A ticket bonus still to issue (issuingResult 1) adds its gems and goes out once.
		/// </summary>
		JsonObject LoginBonus(JsonObject r)
		{
			var kinds = new[] { "beginner", "week", "total", "special1", "special2", "special3" };
			var bonus = Obj(Document, "loginBonus");
			var day = (Now + 9 * 3600) / 86400;
			if (I(Document, "loginBonusDay") != day)
			{
				var advance = Document.ContainsKey("loginBonusDay");
				Document["loginBonusDay"] = day;
				foreach (var kind in kinds.Where(k => bonus[k] is JsonObject))
				{
					var entry = (JsonObject)bonus[kind];
					var rows = MasterRows("LoginBonus").Where(b => I(b, "type") == Array.IndexOf(kinds, kind) + 1).OrderBy(b => I(b, "requirement")).ToList();
					var today = rows.FirstOrDefault(b => I(b, "id") == I(entry, "progress"));
					if (advance && today != null)
						today = rows.FirstOrDefault(b => I(b, "requirement") > I(today, "requirement")) ?? rows[0];
					if (today == null)
						continue;
					entry["progress"] = I(today, "id");
					var category = I(today, "category");
					if (category == 2)
						Player["hc"] = I(Player, "hc") + I(today, "quantity");
					else
						AddPresent(category, I(today, "rewardId"), I(today, "quantity"), S(entry, "message"));
				}
			}
			var tickets = Clone(Arr(Document, "ticketBonuses"));
			foreach (var ticket in Arr(Document, "ticketBonuses").OfType<JsonObject>().Where(t => I(t, "issuingResult") == 1))
			{
				Player["hc"] = I(Player, "hc") + I(ticket, "quantity");
				ticket["issuingResult"] = 0;
			}
			// The client indexes all six kinds, so absent ones go out as null.
			var answer = (JsonObject)bonus.DeepClone();
			foreach (var kind in kinds)
			{
				if (!answer.ContainsKey(kind))
					answer[kind] = null;
			}
			return new JsonObject { ["loginBonus"] = answer, ["ticketBonuses"] = tickets };
		}

		JsonObject HomeGet()
		{
			var player = new JsonObject();
			foreach (var key in new[] { "name", "comment", "rank", "exp", "deckId", "sc", "gc", "hc", "basicTutorial", "advancedTutorial" })
				player[key] = Player[key]?.DeepClone();
			return new JsonObject
			{
				["player"] = player,
				["characters"] = Clone(Arr(Document, "characters")),
				["characterDeck"] = Clone(Arr(Document, "characterDeck")),
				["weapon"] = Clone(Arr(Document, "weapon")),
				["material"] = Clone(Arr(Document, "material")),
				["item"] = Clone(Arr(Document, "item")),
				["guild"] = MyGuild() is JsonObject g ? GuildJson(g) : new JsonObject(),
				["boost"] = Obj(Document, "boost").DeepClone(),
				["announcement"] = new JsonObject { ["isShow"] = I(Obj(Document, "announcement"), "isShow") != 0 },
				["missionBadge"] = MissionBadge(),
				["missions"] = Missions(m => I(m, "status") != 3),
			};
		}

		JsonObject ProfileGet(int target)
		{
			JsonObject player;
			if (target == 0 || target == MyId)
			{
				player = new JsonObject
				{
					["playerId"] = MyId,
					["name"] = S(Player, "name"),
					["comment"] = S(Player, "comment"),
					["rank"] = I(Player, "rank"),
					["lastAccessedAt"] = Now,
					["character"] = MyLeader(),
					["basicTutorial"] = I(Player, "basicTutorial"),
				};
			}
			else
			{
				var other = Find(Arr(Document, "players"), "playerId", target);
				if (other == null)
					return Err(1002);
				player = new JsonObject
				{
					["playerId"] = target,
					["name"] = S(other, "name"),
					["comment"] = S(other, "comment"),
					["rank"] = I(other, "rank"),
					["lastAccessedAt"] = I(other, "lastAccessedAt"),
					["character"] = OtherCharacter(other),
					["basicTutorial"] = I(other, "basicTutorial", 1000),
				};
			}
			return new JsonObject { ["player"] = player };
		}

		/// <summary>The first character of the current deck, in the summary shape friends and profiles use.</summary>
		JsonObject MyLeader()
		{
			var deck = Find(Arr(Document, "characterDeck"), "id", I(Player, "deckId")) ?? Arr(Document, "characterDeck").FirstOrDefault() as JsonObject;
			var id = Ints(deck, "characterIds").FirstOrDefault(i => i != 0);
			var c = Find(Arr(Document, "characters"), "id", id) ?? Arr(Document, "characters").FirstOrDefault() as JsonObject;
			var w = Find(Arr(Document, "weapon"), "id", I(c, "weaponId"));
			return new JsonObject
			{
				["playerObjectId"] = I(c, "id"),
				["masterObjectId"] = I(c, "masterObjectId"),
				["level"] = I(c, "level", 1),
				["hp"] = I(c, "hp"),
				["spCharge"] = I(c, "spCharge"),
				["attack"] = I(c, "attack"),
				["defense"] = I(c, "defense"),
				["critical"] = I(c, "critical"),
				["activeSkillLevel"] = I(c, "activeSkillLevel", 1),
				["passiveSkillLevel"] = I(c, "passiveSkillLevel", 1),
				["masterPassiveSkillIds"] = new JsonArray(),
				["weapon"] = new JsonObject
				{
					["masterWeaponId"] = I(w, "masterWeaponId"),
					["level"] = I(w, "level", 1),
					["passiveSkillLevel"] = I(w, "skillLevel", 1),
				},
			};
		}

		JsonObject WithCharacter(JsonObject r, bool consume, Action<JsonObject> change)
		{
			var c = Find(Arr(Document, "characters"), "id", I(r, "characterId"));
			if (c == null)
				return Err(1006);
			if (consume && Spend(r) is JsonObject refused)
				return refused;
			change(c);
			c["updatedAt"] = Now;
			return Ok();
		}

		JsonObject DeckSet(JsonObject r)
		{
			var deck = Find(Arr(Document, "characterDeck"), "id", I(r, "deckId"));
			var index = I(r, "index");
			var id = I(r, "characterId");
			if (deck == null || index < 0 || (id != 0 && Find(Arr(Document, "characters"), "id", id) == null))
				return Err(1003);
			var ids = Ints(deck, "characterIds");
			while (ids.Count <= index)
				ids.Add(0);
			// A character already in another slot takes this slot's occupant, as the client does.
			var other = ids.IndexOf(id);
			if (id != 0 && other >= 0)
				ids[other] = ids[index];
			ids[index] = id;
			deck["characterIds"] = ToArray(ids.Select(i => (JsonNode)i));
			return Ok();
		}

		JsonObject Equip(JsonObject r)
		{
			var characters = Arr(Document, "characters");
			var c = Find(characters, "id", I(r, "characterId"));
			var weaponId = I(r, "weaponId");
			if (c == null)
				return Err(1006);
			if (Find(Arr(Document, "weapon"), "id", weaponId) == null)
				return Err(4002);
			// The weapon's former holder takes this character's old weapon, as the client does.
			var holder = Find(characters, "weaponId", weaponId);
			if (holder != null && holder != c)
				holder["weaponId"] = I(c, "weaponId");
			c["weaponId"] = weaponId;
			return Ok();
		}

		JsonObject WeaponCompose(JsonObject r)
		{
			var weapons = Arr(Document, "weapon");
			var weapon = Find(weapons, "id", I(r, "weaponId"));
			var devoted = Ints(r, "devotedWeaponIds");
			if (weapon == null || devoted.Any(id => Find(weapons, "id", id) == null))
				return Err(4002);
			var spent = Spend(r);
			if (spent != null)
				return spent;
			foreach (var id in devoted)
				weapons.Remove(Find(weapons, "id", id));
			weapon["exp"] = I(r, "expAfter");
			weapon["level"] = I(r, "levelAfter");
			weapon["skillExp"] = I(r, "skillExpAfter");
			weapon["skillLevel"] = I(r, "skillLevelAfter");
			weapon["updatedAt"] = Now;
			var answer = new JsonObject { ["successDegree"] = 1 };
			foreach (var key in new[] { "expBefore", "expAfter", "levelBefore", "levelAfter", "skillExpBefore", "skillExpAfter", "skillLevelBefore", "skillLevelAfter" })
				answer[key] = I(r, key);
			return answer;
		}

		JsonObject WeaponSell(JsonObject r)
		{
			var weapons = Arr(Document, "weapon");
			var ids = Ints(r, "weaponIds");
			if (ids.Any(id => Find(weapons, "id", id) == null))
				return Err(4002);
			if (ids.Any(id => Find(Arr(Document, "characters"), "weaponId", id) != null))
				return Err(4003);
			var spent = Spend(r);
			if (spent != null)
				return spent;
			foreach (var id in ids)
				weapons.Remove(Find(weapons, "id", id));
			return Ok();
		}

		int AddQuantity(string collection, int masterItemId, int quantity)
		{
			var array = Arr(Document, collection);
			var entry = Find(array, "masterItemId", masterItemId);
			if (entry == null)
			{
				entry = new JsonObject { ["masterItemId"] = masterItemId, ["quantity"] = 0 };
				array.Add(entry);
			}
			entry["quantity"] = I(entry, "quantity") + quantity;
			return I(entry, "quantity");
		}

		int AddWeapon(int masterWeaponId)
		{
			var id = NextId();
			Arr(Document, "weapon").Add(new JsonObject
			{
				["id"] = id, ["masterWeaponId"] = masterWeaponId, ["level"] = 1, ["exp"] = 0,
				["skillLevel"] = 1, ["skillExp"] = 0, ["createdAt"] = Now, ["updatedAt"] = Now,
			});
			return id;
		}

		int AddCharacter(int masterObjectId, int weaponId)
		{
			var id = NextId();
			Arr(Document, "characters").Add(new JsonObject
			{
				["id"] = id, ["masterObjectId"] = masterObjectId, ["weaponId"] = weaponId,
				["attackLevel"] = 1, ["defenseLevel"] = 1, ["hpLevel"] = 1, ["spChargeLevel"] = 1, ["criticalLevel"] = 1,
				["activeSkillLevel"] = 1, ["passiveSkillLevel"] = 1, ["createdAt"] = Now, ["updatedAt"] = Now,
			});
			return id;
		}

		/// <summary>order 1 = oldest first, 2 = newest first; limit 0 = all.</summary>
		JsonObject Page(JsonObject r, string collection, string field)
		{
			var all = Arr(Document, collection).OfType<JsonObject>().OrderBy(p => I(p, "id")).ToList();
			if (I(r, "order") == 2)
				all.Reverse();
			var page = all.Skip(Math.Max(0, I(r, "offset")));
			if (I(r, "limit") > 0)
				page = page.Take(I(r, "limit"));
			return new JsonObject { [field] = ToArray(page.Select(p => p.DeepClone())), ["count"] = all.Count };
		}

		JsonObject PresentReceive(JsonObject r)
		{
			var presents = Arr(Document, "presents");
			var results = new JsonArray();
			foreach (var id in Ints(r, "presentIds"))
			{
				var present = Find(presents, "id", id);
				var result = new JsonObject
				{
					["id"] = id, ["errorCode"] = present == null ? 1004 : 0, ["isNew"] = false,
					["characters"] = new JsonArray(), ["materials"] = new JsonArray(), ["weaponIds"] = new JsonArray(),
				};
				results.Add(result);
				if (present == null)
					continue;
				int masterId = I(present, "masterId"), quantity = I(present, "quantity");
				switch (I(present, "category"))
				{
					case 1: Player["sc"] = I(Player, "sc") + quantity; break;
					case 2: Player["hc"] = I(Player, "hc") + quantity; break;
					case 7: Player["gc"] = I(Player, "gc") + quantity; break;
					case 3: AddQuantity("item", masterId, quantity); break;
					case 6: AddQuantity("material", masterId, quantity); break;
					case 4:
						result["isNew"] = Find(Arr(Document, "weapon"), "masterWeaponId", masterId) == null;
						for (var i = 0; i < Math.Max(1, quantity); i++)
							((JsonArray)result["weaponIds"]).Add(AddWeapon(masterId));
						break;
					case 5:
						// The character comes with its own weapon; the present names its master weapon.
						var weaponId = AddWeapon(I(present, "masterWeaponId"));
						((JsonArray)result["characters"]).Add(new JsonObject { ["id"] = AddCharacter(masterId, weaponId), ["weaponId"] = weaponId });
						result["isNew"] = true;
						break;
				}
				presents.Remove(present);
				present["receivedAt"] = Now;
				Arr(Document, "presentHistory").Add(present);
			}
			return new JsonObject { ["presents"] = results };
		}

		JsonArray Missions(Func<JsonObject, bool> filter)
		{
			return ToArray(Arr(Document, "missions").OfType<JsonObject>().Where(filter).Select(m => m.DeepClone()));
		}

		/// <summary>Accomplished (status 2) missions not yet completed, per type.</summary>
		JsonObject MissionBadge()
		{
			int Sum(int type) => Arr(Document, "missions").Count(m => I(m, "type") == type && I(m, "status") == 2);
			return new JsonObject { ["normalSum"] = Sum(1), ["dailySum"] = Sum(2), ["weeklySum"] = Sum(3), ["eventSum"] = Sum(4) };
		}

		JsonObject MissionComplete(JsonObject r)
		{
			var results = new JsonArray();
			foreach (var id in Ints(r, "masterMissionIds"))
			{
				var mission = Find(Arr(Document, "missions"), "masterMissionId", id);
				// 103000 not accomplished, 103001 already completed, 103002 out of period.
				var error = mission == null || I(mission, "status") == 1 ? 103000
					: I(mission, "status") == 3 ? 103001
					: I(mission, "expireAt") != 0 && I(mission, "expireAt") < Now ? 103002 : 0;
				if (error == 0)
				{
					mission["status"] = 3;
					mission["completedAt"] = Now;
					mission["isNew"] = false;
					var row = MasterRow("Mission", id);
					if (row != null)
						AddPresent(I(row, "rewardType"), I(row, "rewardId"), I(row, "rewardQuantity"), S(row, "title"));
				}
				results.Add(new JsonObject { ["masterMissionId"] = id, ["error"] = error });
			}
			return new JsonObject { ["missions"] = results };
		}

		/// <summary>
		/// Draws from the spec's pool in the document: {"masterObjectId","masterWeaponId"} is a
		/// character with its own weapon, {"masterWeaponId"} a weapon, {"masterItemId"} a material.
		/// </summary>
		JsonObject GachaLot(JsonObject r)
		{
			var specId = I(r, "gachaSpecId");
			var ticket = I(r, "masterItemId");
			var spec = ticket != 0
				? Arr(Document, "gacha").OfType<JsonObject>().FirstOrDefault(s => I(s, "masterItemId") == ticket)
				: Find(Arr(Document, "gacha"), "masterGachaSpecId", specId);
			var pool = spec?["pool"] as JsonArray;
			if (pool == null || pool.Count == 0)
				return Err(1004);
			if (ticket != 0)
			{
				var owned = Find(Arr(Document, "item"), "masterItemId", ticket);
				if (owned == null || I(owned, "quantity") < 1)
					return Err(1016);
				owned["quantity"] = I(owned, "quantity") - 1;
			}
			var spent = Spend(r);
			if (spent != null)
				return spent;
			spec["count"] = I(spec, "count") + 1;
			var items = new JsonArray();
			for (var n = 0; n < Math.Max(1, I(spec, "draws", 1)); n++)
			{
				var entry = pool[Random.Next(pool.Count)];
				int masterObjectId = I(entry, "masterObjectId"), masterWeaponId = I(entry, "masterWeaponId"), masterItemId = I(entry, "masterItemId");
				var item = new JsonObject { ["characterId"] = 0, ["masterObjectId"] = masterObjectId, ["weaponId"] = 0, ["masterWeaponId"] = 0, ["masterItemId"] = masterItemId, ["presentId"] = 0, ["isNew"] = false };
				if (masterObjectId != 0)
				{
					item["isNew"] = Find(Arr(Document, "characters"), "masterObjectId", masterObjectId) == null;
					var weaponId = AddWeapon(masterWeaponId);
					item["weaponId"] = weaponId;
					item["characterId"] = AddCharacter(masterObjectId, weaponId);
				}
				else if (masterWeaponId != 0)
				{
					item["isNew"] = Find(Arr(Document, "weapon"), "masterWeaponId", masterWeaponId) == null;
					item["masterWeaponId"] = masterWeaponId;
					item["weaponId"] = AddWeapon(masterWeaponId);
				}
				else if (masterItemId != 0)
				{
					AddQuantity("material", masterItemId, 1);
				}
				items.Add(item);
			}
			return new JsonObject { ["gachaSpecId"] = I(spec, "masterGachaSpecId"), ["items"] = items };
		}
	}
}
