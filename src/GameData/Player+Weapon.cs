/*
 * Keeps the player's owned weapons: each weapon takes its exp cap and evolve materials from its
 * master record, checks whether it can be evolved or composed with other weapons, and applies the
 * result locally before queueing a server command. The collection creates and loads weapons, hands
 * every weapon the owning Player so the checks can read materials, characters and player_.sc, and
 * sells weapons. Evolve, Compose and Sell each run their matching Can check first and throw
 * NoranecoException on any code other than Ok, then change local state, then queue the command.
 * Only composition later overwrites exp and levels with the server's values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Jalsato.Service.Noraneco.Master;
using LitJson;

namespace Jalsato.Service.Noraneco.GameData
{
	public partial class Player
	{
		private class MyWeapon : Weapon, GameDataCollectionElementBase, IMyWeapon
		{
			/// <summary>
			/// Set by AttachPlayer; owner, CanEvolve, CanCompose, Evolve and Compose all read it,
			/// so a weapon must be attached before they are called.
			/// </summary>
			private Player player_;
			/// <summary>
			/// Item id to quantity needed to evolve, rebuilt by Reinitialize from up to three
			/// master slots.
			/// </summary>
			private Dictionary<int, int> materialsToEvolve = new Dictionary<int, int>();

			public MyWeapon()
				: base()
			{
			}

			public int maxSkillExp
			{
				// Skill exp needed to reach the top skill level; Compose caps skill exp at this
				// value.
				get { return GetRequiredSkillExpToLevel(MasterExchange.GetWeaponSkillLevelMax()); }
			}

			public int characterId { get; private set; }

			public Player.MyCharacter owner
			{
				// Looks the character up by characterId in the player's character collection;
				// CanCompose treats any nonzero characterId as equipped.
				get { return player_.characterCollection_.TryGet(characterId); }
			}

			public override Character GetOwner()
			{
				return owner;
			}

			public Dictionary<int, int> GetMaterialsToEvolve()
			{
				// Returns a copy, so callers can't change the dictionary that Evolve consumes.
				return new Dictionary<int, int>(materialsToEvolve);
			}

			void Initialize(int id, int masterWeaponId, int level, int exp, int skillLevel, int skillExp, int createdAt, int updatedAt)
			{
				SetId(id);
				SetSkillLevel(skillLevel);
				SetSkillExp(skillExp);
				SetCreatedAt(createdAt);
				SetUpdatedAt(updatedAt);

				// Reinitialize sets the master id, exp cap, level, exp and materials; evolving
				// calls it alone and leaves the id, skill values and timestamps as they are.
				Reinitialize(masterWeaponId, level, exp);
			}

			void Reinitialize(int masterWeaponId, int level, int exp)
			{
				SetMasterWeaponId(masterWeaponId);
				// maxExp is the exp needed for the master's maxLevel, or 0 when masterWeapon is
				// null; it is computed after the new master id is set.
				SetMaxExp(masterWeapon == null ? 0 : GetRequiredExpToLevel(masterWeapon.maxLevel));
				SetLevel(level);
				SetExp(exp);

				// Materials are rebuilt from scratch. A slot whose item id is 0 or less is
				// skipped, and if two slots name the same item, the later quantity replaces the
				// earlier one.
				materialsToEvolve.Clear();
				if (masterWeapon != null && masterWeapon.evolveMasterItemId1 > 0)
				{
					materialsToEvolve[masterWeapon.evolveMasterItemId1] = masterWeapon.evolveMaterialQuantity1;
				}
				if (masterWeapon != null && masterWeapon.evolveMasterItemId2 > 0)
				{
					materialsToEvolve[masterWeapon.evolveMasterItemId2] = masterWeapon.evolveMaterialQuantity2;
				}
				if (masterWeapon != null && masterWeapon.evolveMasterItemId3 > 0)
				{
					materialsToEvolve[masterWeapon.evolveMasterItemId3] = masterWeapon.evolveMaterialQuantity3;
				}
			}

			Master.Weapon.Element TryGetMasterWeapon(int masterWeaponId)
			{
				Master.Weapon.Element masterWeapon = null;

				// Ids of 0 or less skip the lookup and return null after the warning.
				if (masterWeaponId > 0)
				{
					masterWeapon = Master.Weapon.Get(masterWeaponId);
				}

				if (masterWeapon == null)
				{
					Debug.LogWarning("Not found MasterWeapon by id={0}", masterWeaponId);
				}

				return masterWeapon;
			}

			public void LoadData(JsonData data)
			{
				this.Initialize(
					Utils.TryGetInt(data, "id"),
					Utils.TryGetInt(data, "masterWeaponId"),
					Utils.TryGetInt(data, "level"),
					Utils.TryGetInt(data, "exp"),
					Utils.TryGetInt(data, "skillLevel"),
					Utils.TryGetInt(data, "skillExp"),
					Utils.TryGetInt(data, "createdAt"),
					Utils.TryGetInt(data, "updatedAt")
				);
			}

			public void Init(int id, int masterWeaponId)
			{
				int now = ServerTime.now;
				// A new weapon starts at level 1, exp 0, skill level 1 and skill exp 0, with both
				// timestamps set to the current server time.
				this.Initialize(id, masterWeaponId, 1, 0, 1, 0, now, now);
			}

			public void AttachPlayer(Player player)
			{
				player_ = player;
			}

			public ErrorCode CanEvolve()
			{
				// Checks run in this order and the first failure is returned: ownership, an evolve
				// target id of 0 (ExceedLimit), level below maxLevel, each material quantity, then
				// the evolveSc cost.
				if (!player_.weaponCollection.Contains(this)) return ErrorCode.NotOwn;
				if (masterWeapon.evolveToMasterWeaponId == 0) return ErrorCode.ExceedLimit;

				if (level < masterWeapon.maxLevel) return ErrorCode.LevelShortage;

				foreach (var materialPair in materialsToEvolve)
				{
					if (!player_.materialCollection_.Contains(materialPair.Key, materialPair.Value)) return ErrorCode.MaterialShortage;
				}

				if (player_.sc.amount < masterWeapon.evolveSc) return ErrorCode.ScShortage;

				return ErrorCode.Ok;
			}

			public void Evolve()
			{
				ErrorCode errorCode = CanEvolve();
				if (errorCode != ErrorCode.Ok)
				{
					throw new NoranecoException(string.Format("Cannot evolve weapon: {0},{1}.", this.id, errorCode));
				}

				// Materials and cost are taken, and the weapon becomes level 1, exp 0 of the
				// evolved master, before the server answers; a failed response is only logged.
				foreach (var materialPair in materialsToEvolve)
				{
					player_.materialCollection_.Consume(materialPair.Key, materialPair.Value);
				}

				ServerAPI.PlayerWeaponEvolve command = new ServerAPI.PlayerWeaponEvolve();

				player_.sc.Subtract(masterWeapon.evolveSc);
				command.UpdateAfter();
				Reinitialize(masterWeapon.evolveToMasterWeaponId, 1, 0);

				command.request.weaponId = this.id;
				command.onReceiveResponse = (response) =>
				{
					if (!response.success)
					{
						Debug.LogError("unexpected response error code : " + response.error);
						return;
					}
				};

				CommunicationEngine.GetInstance().AddCommand(command);
			}

			public ErrorCode CanCompose()
			{
				if (!player_.weaponCollection.Contains(this)) return ErrorCode.NotOwn;
				// Returns ExceedLimit only when both level and skill level are at their caps; if
				// either is below its cap, composing is still allowed.
				if (level >= masterWeapon.maxLevel && skillLevel >= MasterExchange.GetWeaponSkillLevelMax()) return ErrorCode.ExceedLimit;

				return ErrorCode.Ok;
			}

			public ErrorCode CanCompose(IList<IWeapon> devotedWeapons)
			{
				ErrorCode errorCode = CanCompose();
				if (errorCode != ErrorCode.Ok) return errorCode;

				// Each devoted weapon must be a MyWeapon, not this weapon, owned and unequipped
				// (characterId 0); an empty list passes these checks.
				foreach (IWeapon devotedWeapon in devotedWeapons)
				{
					MyWeapon myWeapon = devotedWeapon as MyWeapon;
					if (myWeapon == null) return ErrorCode.NotOwn;
					if (devotedWeapon == this) return ErrorCode.InvalidOperation;
					if (!player_.weaponCollection.Contains(devotedWeapon)) return ErrorCode.NotOwn;
					if (myWeapon.characterId != 0) return ErrorCode.Equipping;
				}

				if (player_.sc.amount < GetScToCompose(devotedWeapons)) return ErrorCode.ScShortage;

				return ErrorCode.Ok;
			}

			public void Compose(IList<IWeapon> devotedWeapons, Action<ErrorCode, DegreeOfSuccess> onFinish)
			{
				ServerAPI.PlayerWeaponCompose command = new ServerAPI.PlayerWeaponCompose();
				// Read first, so the event bonuses used for the exp below match the time the
				// request carries.
				int eventTime = command.request.eventTime;

				// Validation throws before any state changes.
				ErrorCode errorCode = CanCompose(devotedWeapons);
				if (errorCode != ErrorCode.Ok)
				{
					throw new NoranecoException(string.Format("cannot compose weapon: {0},{1}.", this.id, errorCode));
				}

				int scToCompose = GetScToCompose(devotedWeapons);
				int[] devotedWeaponIds = new int[devotedWeapons.Count];
				int count = 0;
				foreach (IWeapon devotedWeapon in devotedWeapons)
				{
					MyWeapon myWeapon = devotedWeapon as MyWeapon;
					if (myWeapon == null) throw new NoranecoException(string.Format("cannot compose things not Weapon: {0}", devotedWeapon));
					devotedWeaponIds[count++] = myWeapon.id;
					// Devoted weapons leave the collection here, but the list still holds them for
					// the exp sums below.
					player_.weaponCollection_.Remove(myWeapon);
				}
				float devotedExpToCompose = GetDevotedExpToCompose(devotedWeapons, eventTime);
				// The float devoted exp is truncated and the total is capped at maxExp. Example:
				// exp 80 plus devoted 45.7 gives 125, and a maxExp of 120 reduces that to 120.
				int expAfter = Math.Min(exp + (int)devotedExpToCompose, maxExp);
				int levelAfter = GetLevelAtExp(expAfter);

				int skillExpToCompose = GetDevotedSkillExpToCompose(devotedWeapons);
				int skillExpAfter = Math.Min(skillExp + skillExpToCompose, maxSkillExp);
				int skillLevelAfter = GetSkillLevelAtExp(skillExpAfter);

				// Before values are captured now because the response runs later and is compared
				// against them.
				int expBefore = exp;
				int levelBefore = level;
				int skillExpBefore = skillExp;
				int skillLevelBefore = skillLevel;

				player_.sc.Subtract(scToCompose);
				command.UpdateAfter();

				command.request.weaponId = this.id;
				command.request.devotedWeaponIds = devotedWeaponIds;
				command.request.expBefore = expBefore;
				command.request.expAfter = expAfter;
				command.request.levelBefore = levelBefore;
				command.request.levelAfter = levelAfter;
				command.request.skillExpBefore = skillExpBefore;
				command.request.skillExpAfter = skillExpAfter;
				command.request.skillLevelBefore = skillLevelBefore;
				command.request.skillLevelAfter = skillLevelAfter;

				command.onReceiveResponse = (response) =>
				{
					errorCode = ErrorCode.Unknown;
					DegreeOfSuccess successDegree = DegreeOfSuccess.None;
					if (response.success)
					{
						// The server must report the same before values, and after values at least
						// as high as these; otherwise a warning is logged, but the server's values
						// are applied either way.
						if (response.expBefore != expBefore
						|| response.levelBefore != levelBefore
						|| response.skillExpBefore != skillExpBefore
						|| response.skillLevelBefore != skillLevelBefore
						|| response.expAfter < expAfter
						|| response.levelAfter < levelAfter
						|| response.skillExpAfter < skillExpAfter
						|| response.skillLevelAfter < skillLevelAfter)
						{
							Debug.LogWarning("Weapon composition not synced: exp={0}/{1} -> {2}/{3}, level={4}/{5} -> {6}/{7}, skillExp={8}/{9} -> {10}/{11}, skillLevel={12}/{13} -> {14}/{15}",
								expBefore, response.expBefore, expAfter, response.expAfter,
								levelBefore, response.levelBefore, levelAfter, response.levelAfter,
								skillExpBefore, response.skillExpBefore, skillExpAfter, response.skillExpAfter,
								skillLevelBefore, response.skillLevelBefore, skillLevelAfter, response.skillLevelAfter);
						}

						errorCode = ErrorCode.Ok;
						successDegree = (DegreeOfSuccess)(int)response.successDegree;

						SetExp(response.expAfter);
						SetLevel(response.levelAfter);

						SetSkillExp(response.skillExpAfter);
						SetSkillLevel(response.skillLevelAfter);
					}
					else
					{
						Debug.LogError("unexpected response error code : " + response.error);
						errorCode = ErrorCode.Unknown;
					}

					// onFinish gets Ok with the server's degree on success, or Unknown with None
					// on a failed response.
					if (onFinish != null)
					{
						onFinish(errorCode, successDegree);
					}
				};

				CommunicationEngine.GetInstance().AddCommand(command);
			}

			public int GetScToCompose(IList<IWeapon> devotedWeapons)
			{
				// Cost is the sum of expBase times level over the devoted weapons, times
				// weapon_compose_sc_exp_factor, times this weapon's level raised to the level
				// exponent, rounded half away from zero. Example: expBase 10 at level 3 plus
				// expBase 20 at level 1 gives 50; factor 0.5, level 4 and exponent 1 give 100.
				// Both parameters default to 0, which makes the cost 0.
				int totalExpOfDevotedWeapons = 0;
				foreach (IWeapon weapon in devotedWeapons)
				{
					totalExpOfDevotedWeapons += weapon.masterWeapon.expBase * weapon.level;
				}
				double expFactor = Master.MasterParameter.GetValue<double>("weapon_compose_sc_exp_factor", 0.0d);
				double levelExponent = Master.MasterParameter.GetValue<double>("weapon_compose_sc_base_weapon_level_exponent", 0.0d);
				return (int)Math.Round(totalExpOfDevotedWeapons * expFactor * Math.Pow(level, levelExponent), MidpointRounding.AwayFromZero);
			}

			public int GetDevotedExpToCompose(IList<IWeapon> devotedWeapons)
			{
				// Rounds the float sum up at the current server time, whereas Compose truncates it
				// at its request's eventTime.
				return (int)Mathf.Ceil(GetDevotedExpToCompose(devotedWeapons, ServerTime.now));
			}

			public float GetDevotedExpToCompose(IList<IWeapon> devotedWeapons, int eventTime)
			{
				float categoryBonusMagnification = this.GetEventParameter("weapon_compose_category_bonus", this.masterWeapon.id, eventTime);
				float expBoostMagnification = this.GetEventParameter("weapon_compose_exp_boost", this.masterWeapon.id, eventTime);

				// Event values are percentages added to 100. Example: with a category bonus of 50
				// and a boost of 20, a same-category weapon of expBase 10 at level 2 gives 20 ×
				// 1.5 = 30. A different-category one of expBase 10 at level 1 gives 10. The total
				// of 40 then becomes 48.
				float rateOfCategoryBonus = 100.0f + categoryBonusMagnification;
				float rateOfExpBoost = 100.0f + expBoostMagnification;

				float totalExpOfDevotedWeapons = 0;
				foreach (IWeapon weapon in devotedWeapons)
				{
					float expBonus = weapon.masterWeapon.expBase * weapon.level;
					if (weapon.masterWeapon.category == this.masterWeapon.category)
					{
						expBonus = expBonus * rateOfCategoryBonus / 100.0f;
					}
					totalExpOfDevotedWeapons += expBonus;
				}

				totalExpOfDevotedWeapons = totalExpOfDevotedWeapons * rateOfExpBoost / 100.0f;
				return totalExpOfDevotedWeapons;
			}

			public int GetLevelAfterCompose(IList<IWeapon> devotedWeapons)
			{
				// Uses the rounded-up exp at the current time with no maxExp cap; GetLevelAtExp
				// still stops at maxLevel.
				int devotedExp = GetDevotedExpToCompose(devotedWeapons);
				int expAfterCompose = this.exp + devotedExp;
				return GetLevelAtExp(expAfterCompose);
			}

			int GetLevelAtExp(int exp)
			{
				// Walks up from the current level, so the result is never below it. Example: at
				// level 3, with thresholds of 100 for level 4 and 200 for level 5, exp 150 gives
				// level 4.
				int currentLevel = this.level;
				while (currentLevel < this.masterWeapon.maxLevel && exp >= GetRequiredExpToLevel(currentLevel + 1))
				{
					++currentLevel;
				}
				return currentLevel;
			}

			public int GetRequiredExpToLevel(int level)
			{
				double factorExponent = Master.MasterParameter.GetValue<double>("weapon_exp_factor_exponent", 0);
				int attackMax = this.masterWeapon.attackMax;
				return GetRequiredExpToLevel(level, attackMax, factorExponent);
			}

			public int GetRequiredExpToLevel(int level, int attackMax, double factorExponent)
			{
				// Level 1 and below need no exp.
				if (level <= 1) return 0;

				var element = MasterExchange.GetMaxByTypeAndFromValue(Master.Exchange.Type.WeaponLevelToRequiredExpBase, level);
				// With no matching exchange row, the base is 1.
				int baseValue = element == null ? 1 : element.toValue;

				// Divides attackMax by ten, rounding halves up: 47 gives 5 and 44 gives 4.
				int factor = attackMax / 10 + (attackMax % 10 < 5 ? 0 : 1);
				// The exponent is floored to a multiple of 1/1024. Example: base 2, level 3,
				// factor 5 and exponent 1.5 give floor(2 × 15^1.5) = floor(116.2) = 116; any
				// result below 1 becomes 1.
				double factorAfterPow = Math.Pow(level * factor, Math.Floor(factorExponent * 1024) / 1024);
				return Math.Max(1, (int)Math.Floor(baseValue * factorAfterPow));
			}

			public int GetDevotedSkillExpToCompose(IList<IWeapon> devotedWeapons)
			{
				int composeSkillExp = 0;
				foreach (IWeapon devotedWeapon in devotedWeapons)
				{
					// Adds one skill exp for each devoted weapon that shares this weapon's
					// evolveOriginMasterWeaponId.
					if (devotedWeapon.masterWeapon.evolveOriginMasterWeaponId == this.masterWeapon.evolveOriginMasterWeaponId)
					{
						++composeSkillExp;
					}
				}
				return composeSkillExp;
			}

			public int GetRequiredSkillExpToLevel(int skillLevel)
			{
				if (skillLevel <= 1) return 0;

				return MasterExchange.GetMaxToValueByTypeAndFromValue(Master.Exchange.Type.WeaponSkillLevelToRequiredExp, skillLevel);
			}

			int GetSkillLevelAtExp(int skillExp)
			{
				// Like GetLevelAtExp, it climbs from the current skill level and stops at the top
				// skill level.
				int currentSkillLevel = this.skillLevel;
				while (currentSkillLevel < MasterExchange.GetWeaponSkillLevelMax() && skillExp >= GetRequiredSkillExpToLevel(currentSkillLevel + 1))
				{
					++currentSkillLevel;
				}
				return currentSkillLevel;
			}

			public int GetSellingPrice()
			{
				// The multiplier is a percentage looked up by how many times the master has
				// evolved. Example: sellSc 100, level 5 and a multiplier of 120 give 600, with any
				// fraction truncated.
				int magnification = MasterExchange.GetMaxToValueByTypeAndFromValue(
					Master.Exchange.Type.WeaponEvolvedCountToSellingScFactor, 
					masterWeapon.GetEvolvedCount()
				);
				return (int)(masterWeapon.sellSc * level * magnification / 100.0d);
			}

			float GetEventParameter(string key, int masterId, int eventTime)
			{
				// Starts at 0 and keeps the largest value among the matching entries, so no
				// entries, or only negative ones, give 0.
				float parameter = 0f;
				List<Master.EventParameter.Element> eventParameters =
					Master.MasterEventParameter.GetByKeyAndMasterId(key, masterId, eventTime);
				foreach (Master.EventParameter.Element element in eventParameters)
				{
					parameter = Mathf.Max(parameter, element.GetValue<float>());
				}
				return parameter;
			}

			public void SetCharacterId(int characterId)
			{
				this.characterId = characterId;
			}
		}

		private class WeaponCollection
			: GameDataCollectionBase<WeaponCollection, int, MyWeapon, IWeapon>, IWeaponCollection
		{
			private Player player_;

			public WeaponCollection()
			{
			}

			/// <summary>
			/// 武器最大保存可能数
			/// </summary>
			public int capacity
			{
				get
				{
					// Read from the master parameter on every access; it is 0 when the parameter
					// is missing.
					return Master.MasterParameter.GetValue<int>("weapon_box_capacity", 0);
				}
			}

			public void AttachPlayer(Player player)
			{
				player_ = player;

				// Weapons loaded before attaching get the player too, since their checks read it.
				foreach (MyWeapon weapon in collection.Values)
				{
					weapon.AttachPlayer(player);
				}
			}

			public int AppendByMasterWeaponId(int id, int masterWeaponId)
			{
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(masterWeaponId);
				// A null master record makes Append add nothing.
				return Append(id, masterWeapon);
			}

			public int Append(int id, Master.Weapon.Element masterWeapon)
			{
				// Returns 1 when a weapon was added, or 0 for an existing id or a null master
				// record.
				if (this.collection.ContainsKey(id))
				{
					Debug.LogWarning("Player already has weapon id={0}.", id);
					return 0;
				}
				else
				{
					if (masterWeapon != null)
					{
						MyWeapon weapon = new MyWeapon();
						weapon.Init(id, masterWeapon.id);
						weapon.AttachPlayer(player_);
						// Keyed by GetKey, which Remove also uses.
						collection.Add(weapon.GetKey(), weapon);
						return 1;
					}
					return 0;
				}
			}

			public void Remove(IWeapon weapon)
			{
				collection.Remove(weapon.GetKey());
			}

			public ErrorCode CanSell(IList<IWeapon> weapons)
			{
				// The first weapon that is not owned, or that has an owner, decides the result; an
				// empty list is Ok.
				foreach (IWeapon weapon in weapons)
				{
					if (!Contains(weapon))
					{
						return ErrorCode.NotOwn;
					}
					else if (weapon.my.GetOwner() != null)
					{
						return ErrorCode.Equipping;
					}
				}
				return ErrorCode.Ok;
			}

			public int GetSellingPrice(IList<IWeapon> weapons)
			{
				int sellingPrice = 0;
				foreach (IWeapon weapon in weapons)
				{
					sellingPrice += weapon.my.GetSellingPrice();
				}
				return sellingPrice;
			}

			public void Sell(IList<IWeapon> weapons)
			{
				ErrorCode errorCode = CanSell(weapons);
				if (errorCode != ErrorCode.Ok)
				{
					throw new NoranecoException("cannot sell weapons");
				}

				// The price is summed before the weapons leave the collection.
				int sellingPrice = GetSellingPrice(weapons);

				List<int> weaponIds = new List<int>();
				foreach (IWeapon weapon in weapons)
				{
					MyWeapon myWeapon = weapon as MyWeapon;
					weaponIds.Add(myWeapon.id);
					Remove(weapon);
				}

				ServerAPI.PlayerWeaponSell command = new ServerAPI.PlayerWeaponSell();

				// The price is added before the server answers; a failed response is only logged.
				player_.sc.Add(sellingPrice);
				command.UpdateAfter();

				command.request.weaponIds = weaponIds.ToArray();
				command.onReceiveResponse = (response) =>
				{
					if (!response.success)
					{
						Debug.LogError("unexpected response error code : " + response.error);
						return;
					}
				};

				CommunicationEngine.GetInstance().AddCommand(command);
			}
		}
	}
}
