/*
 * Reads object rows by id and hands out single fields from them: the asset name and id, the active
 * skill, the special attacks, the weapon and two gimmick parameters. Each getter does its own
 * lookup, logs an error on a missing id and returns a neutral value: 0 for ints, null for the
 * asset name and an empty list for the special attack ids. GetAssetName chains into MasterAsset,
 * and MasterItem reaches assets through GetAssetId.
 */
using System;
using System.Collections.Generic;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterObject : MasterWrapperBase<Object, Object.Element, int>
	{
		public static string GetAssetName(int id)
		{
			Object.Element element = Get(id);
			if(element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				return null;
			}

			// This is a second lookup: the object row stores only an asset id, which MasterAsset
			// turns into a name.
			return MasterAsset.GetAssetNameById(element.masterAssetId);
		}

		public static int GetAssetId(int id)
		{
			Object.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				return 0;
			}

			return element.masterAssetId;
		}

		public static int GetActiveSkillId(int id)
		{
			Object.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				return 0;
			}

			return element.masterCharacterActiveSkillId;
		}

		public static int GetSpecialAttackId(int id)
		{
			Object.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				return 0;
			}

			return element.masterCharacterSpecialAttackId;
		}

		/// <summary>
		/// Gathers up to four special attack ids in slot order and skips slots at 0 or below, so
		/// slots 12, 0, 30, 0 give [12, 30].
		/// </summary>
		public static List<int> GetSpecialAttackIds(int id)
		{
			List<int> ids = new List<int>();
			Object.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				// Returns an empty list rather than null, so callers can iterate the result
				// without a null check.
				return ids;
			}

			if(element.masterCharacterSpecialAttackId > 0)
				ids.Add(element.masterCharacterSpecialAttackId);
			if(element.masterCharacterSpecialAttack2Id > 0)
				ids.Add(element.masterCharacterSpecialAttack2Id);
			if(element.masterCharacterSpecialAttack3Id > 0)
				ids.Add(element.masterCharacterSpecialAttack3Id);
			if(element.masterCharacterSpecialAttack4Id > 0)
				ids.Add(element.masterCharacterSpecialAttack4Id);

			return ids;
		}

		public static int GetWeaponId(int id)
		{
			Object.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				return 0;
			}

			return element.masterWeaponId;
		}

		/// <summary>
		/// Spawn point ids are stored in gimmickParameter1, so this method is an alias for
		/// GetGimmickParameter1.
		/// </summary>
		public static int GetMasterSpawnPointId(int id)
		{
			return GetGimmickParameter1(id);
		}

		public static int GetGimmickParameter1(int id)
		{
			Object.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				return 0;
			}

			return element.gimmickParameter1;
		}

		public static int GetGimmickParameter2(int id)
		{
			Object.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterObject:Data Not Found: id: " + id);
				return 0;
			}

			return element.gimmickParameter2;
		}
	}
}
