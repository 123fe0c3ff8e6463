/*
 * Answers per-quest questions from the quest table: which weapons and items the quest's drops can
 * yield, which object sits in a given gimmick, soldier or officer slot, and scalar settings such
 * as battle type, time limit, timeZone, weather, heatHaze, stage level and stage id. The two drop
 * collectors walk the quest's five drop-table slots and its four treasure box slots. They ask
 * MasterDropItem for each slot's weapon or item ids and merge the results into one set. Slot
 * lookups go through the row's own TryGetId by field name. The scalar getters log an error and
 * return 0 for an unknown quest.
 */
using System.Collections.Generic;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterQuest : MasterWrapperBase<Quest, Quest.Element, int>
	{
		public const int OFFICER_KIND = 7;
		public const int SOLDIER_KIND = 5;
		public const int GIMMICK_KIND = 10;

		/// <summary>
		/// The flags filter drop slots 2 to 5 only: hasNormal gates slot 2, hasBoss slot 3,
		/// hasSubBoss slot 4 and hasGimmick slot 5, while slot 1 and every treasure box slot are
		/// always read. The method returns false with a null set only when the quest is missing;
		/// otherwise it returns true, even if the set ends up empty.
		/// </summary>
		public static bool TryGetAllMasterDropWeaponIds(int id, out HashSet<int> masterWeaponIds, bool hasBoss = true, bool hasSubBoss = true, bool hasNormal = true, bool hasGimmick = true)
		{
			// Set before the lookup so that the out parameter is assigned on the failure path.
			masterWeaponIds = null;
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return false;
			}

			masterWeaponIds = new HashSet<int>();
			// Slot 1 has no flag and is always included.
			int masterDropItemdId = element.masterDropItemId1;

			HashSet<int> ids;
			// An id of 0 or below marks an empty slot, which is skipped without a lookup.
			if(0 < masterDropItemdId)
			{
				// A drop table that yields no weapon ids is skipped silently, and the quest still
				// returns true.
				if(MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					// UnionWith drops duplicates, so a weapon reachable from several slots appears
					// only once.
					masterWeaponIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId2;
			if(0 < masterDropItemdId && hasNormal)
			{
				if(MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId3;
			// For example, with hasBoss false, a boss table id of 40 in slot 3 is never looked up.
			if(0 < masterDropItemdId && hasBoss)
			{
				if (MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId4;
			if (0 < masterDropItemdId && hasSubBoss)
			{
				if (MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId5;
			if (0 < masterDropItemdId && hasGimmick)
			{
				if (MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}

			// treasureBoxDropItemId0~ は全て
			masterDropItemdId = element.treasureBoxDropItemId0;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.treasureBoxDropItemId1;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.treasureBoxDropItemId2;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.treasureBoxDropItemId3;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterWeaponIds(masterDropItemdId, out ids))
				{
					masterWeaponIds.UnionWith(ids);
				}
			}

			return true;
		}

		/// <summary>
		/// Uses the same slot walk and flag rules as TryGetAllMasterDropWeaponIds, but collects
		/// item ids through MasterDropItem.TryGetMasterItemIds; change both methods together when
		/// the slots change.
		/// </summary>
		public static bool TryGetAllMasterItemIds(int id, out HashSet<int> masterItemIds, bool hasBoss = true, bool hasSubBoss = true, bool hasNormal = true, bool hasGimmick = true)
		{
			masterItemIds = null;
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return false;
			}

			masterItemIds = new HashSet<int>();
			int masterDropItemdId = element.masterDropItemId1;

			HashSet<int> ids;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId2;
			if (0 < masterDropItemdId && hasNormal)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId3;
			if (0 < masterDropItemdId && hasBoss)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId4;
			if (0 < masterDropItemdId && hasSubBoss)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.masterDropItemId5;
			if (0 < masterDropItemdId && hasGimmick)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}

			// treasureBoxDropItemId0~ は全て
			masterDropItemdId = element.treasureBoxDropItemId0;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.treasureBoxDropItemId1;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.treasureBoxDropItemId2;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}
			masterDropItemdId = element.treasureBoxDropItemId3;
			if (0 < masterDropItemdId)
			{
				if (MasterDropItem.TryGetMasterItemIds(masterDropItemdId, out ids))
				{
					masterItemIds.UnionWith(ids);
				}
			}

			return true;
		}

		/// <summary>
		/// The field name string is passed to the row's TryGetId together with index, which picks
		/// the slot to read.
		/// </summary>
		public static bool TryGetGimmickObjectId(int id, int index, out int objectId)
		{
			return TryGetId(id, "masterObjectIdGimmick", index, out objectId);
		}

		public static bool TryGetSoldierObjectId(int id, int index, out int objectId)
		{
			return TryGetId(id, "masterObjectIdSoldier", index, out objectId);
		}

		public static bool TryGetOfficerObjectId(int id, int index, out int objectId)
		{
			return TryGetId(id, "masterObjectIdOfficer", index, out objectId);
		}

		/// <summary>
		/// Shared by the three slot getters; unlike the other lookups here, it does not log a
		/// missing quest and just returns false with objectId 0.
		/// </summary>
		private static bool TryGetId(int id, string fieldName, int index, out int objectId)
		{
			objectId = 0;
			Quest.Element element = Get(id);
			if (element == null)
			{
				return false;
			}

			// objectId is passed by ref, already set to 0, so it stays 0 unless the row's TryGetId
			// writes it.
			return element.TryGetId(fieldName, index, ref objectId);
		}

		/// <summary>
		/// Logs an error and returns 0 for an unknown quest, as do the other scalar getters below.
		/// </summary>
		public static int GetBattleType(int id)
		{
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.battleType;
		}

		/// <summary>
		/// バトル最大時間（秒）
		/// </summary>
		public static int GetTimeLimit(int id)
		{
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.timeLimit;
		}

		public static int GetTimeZone(int id)
		{
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.timeZone;
		}

		public static int GetWeather(int id)
		{
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.weather;
		}

		public static int GetHeatHaze(int id)
		{
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.heatHaze;
		}

		public static int GetStageLevel(int id)
		{
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.stageLevel;
		}

		public static int GetStageId(int id)
		{
			Quest.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.stageId;
		}
	}
}
