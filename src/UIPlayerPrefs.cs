/*
 * Wraps Unity PlayerPrefs with the key names for remembered UI state: current episodes, difficulty
 * and page indexes, per-list sort type, sort order, filter and list type, a download flag and a
 * friend list. It also reads and writes integer lists stored as comma-separated strings. The list
 * helpers act only on keys whose text ends in "List"; for any other key they return an empty list
 * or write nothing. SetIntListToCSV calls PlayerPrefs.Save itself, while SetInt does not.
 */
namespace Jalsato.Service.Noraneco
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Jalsato.Service.Noraneco.Master;
	using Jalsato.Service.Noraneco.GameData;

	public class UIPlayerPrefs
	{
		/// <summary>
		/// The string values are the keys actually stored in PlayerPrefs, so changing one leaves
		/// values saved under the old text unreadable.
		/// </summary>
		public static readonly string PREFS_CURRENT_STORY_EPISODE_ID = "CurrentStoryEpisodeId";
		public static readonly string PREFS_CURRENT_EXPEDITON_EPISODE_ID = "CurrentExpeditionEpisodeId";
		public static readonly string PREFS_CURRENT_STORY_DIFFICULTY_INDEX = "CurrentStoryDifficultyIndex";
		public static readonly string PREFS_CURRENT_STORY_PAGE_INDEX = "CurrentStoryPageIndex";
		public static readonly string PREFS_CURRENT_STORY_PAGE_INDEX_HARD_MODE = "CurrentStoryPageIndexHardMode";
		public static readonly string PREFS_CURRENT_EXPEDITION_PAGE_INDEX = "CurrentExpeditionPageIndex";

		public static readonly string PREFS_SORT_TYPE_CHARA_DECK_LIST = "CharaDeckListSortType";
		public static readonly string PREFS_SORT_TYPE_CHARA_UPGRADE_LIST = "CharaUpgradeListSortType";
		public static readonly string PREFS_SORT_TYPE_CHANGE_EQUIPMENT_LIST = "ChangeEquipmentListSortType";
		public static readonly string PREFS_SORT_TYPE_WEAPON_UPGRADE_LIST = "WeaponUpgradeListSortType";
		public static readonly string PREFS_SORT_TYPE_WEAPON_UPGRADE_MATERIAL_LIST = "WeaponUpgradeMaterialListSortType";
		public static readonly string PREFS_SORT_TYPE_WEAPON_SALE_LIST = "WeaponSaleListSortType";
		public static readonly string PREFS_SORT_TYPE_WEAPON_EVOLVE_LIST = "WeaponEvolveListSortType";
		public static readonly string PREFS_SORT_TYPE_EXPEDITION_TEAM_LIST = "ExpeditionTeamListSortType";
		public static readonly string PREFS_SORT_TYPE_EXPEDITION_DECK_LIST = "ExpeditionDeckListSortType";

		public static readonly string PREFS_SORT_ORDER_CHARA_DECK_LIST = "CharaDeckListSortOrder";
		public static readonly string PREFS_SORT_ORDER_CHARA_UPGRADE_LIST = "CharaUpgradeListSortOrder";
		public static readonly string PREFS_SORT_ORDER_CHANGE_EQUIPMENT_LIST = "ChangeEquipmentListSortOrder";
		public static readonly string PREFS_SORT_ORDER_WEAPON_UPGRADE_LIST = "WeaponUpgradeListSortOrder";
		public static readonly string PREFS_SORT_ORDER_WEAPON_UPGRADE_MATERIAL_LIST = "WeaponUpgradeMaterialListSortOrder";
		public static readonly string PREFS_SORT_ORDER_WEAPON_SALE_LIST = "WeaponSaleListSortOrder";
		public static readonly string PREFS_SORT_ORDER_WEAPON_EVOLVE_LIST = "WeaponEvolveListSortOrder";
		public static readonly string PREFS_SORT_ORDER_EXPEDITION_TEAM_LIST = "ExpeditionTeamListSortOrder";
		public static readonly string PREFS_SORT_ORDER_EXPEDITION_DECK_LIST = "ExpeditionDeckListSortOrde";

		public static readonly string PREFS_FILTER_CHARA_UPGRADE_LIST = "CharaUpgradeListFilter";
		public static readonly string PREFS_FILTER_WEAPON_UPGRADE_LIST = "WeaponUpgradeListFilter";
		public static readonly string PREFS_FILTER_WEAPON_EVOLVE_LIST = "WeaponEvolveListFilter";
		public static readonly string PREFS_FILTER_WEAPON_SALE_LIST = "WeaponSaleListFilter";

		public static readonly string PREFS_LIST_TYPE_CHARA_UPGRADE_LIST = "CharaUpgradeListListType";
		public static readonly string PREFS_LIST_TYPE_WEAPON_UPGRADE_LIST = "WeaponUpgradeListListType";

		public static readonly string PREFS_FLAG_INIT_DOWNLOAD = "InitDownloadFlag";

		/// <summary>
		/// This is the only key here whose text ends in "List", so it is the only one the CSV
		/// helpers below accept.
		/// </summary>
		public static readonly string PREFS_REQUEST_FRIEND_EXTERNAL_LIST = "RequestFriendExternalList";
		
		/// <summary>
		/// PlayerPrefs returns defaultValue when the key has never been set.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		/// <summary>
		/// Splits the stored string on commas and keeps only the tokens that parse as int, so
		/// "3,,7,x" yields [3, 7]. An unset key reads as an empty string, which splits into one
		/// empty token that fails to parse, giving an empty list.
		/// </summary>
		public static List<int> GetIntListFromCSV(string key)
		{
			if (!key.EndsWith("List"))
			{
				return new List<int>();
			}

			string prefsListStr = PlayerPrefs.GetString(key, string.Empty);
			string[] prefsList = prefsListStr.Split(',');

			// Capacity is the token count, an upper bound on the number of parsed values.
			List<int> list = new List<int>(prefsList.Length);
			int value = 0;
			foreach (string str in prefsList)
			{
				if (int.TryParse(str, out value))
				{
					list.Add(value);
				}
			}

			return list;
		}

		/// <summary>
		/// Joins the values with commas and no trailing separator, so [3, 7] is stored as "3,7" and
		/// an empty list as an empty string, which reads back as an empty list. A null list or a
		/// key not ending in "List" leaves the stored value untouched.
		/// </summary>
		public static void SetIntListToCSV(string key, List<int> list)
		{
			if (!key.EndsWith("List") || list == null)
			{
				return;
			}

			string prefsList = string.Empty;
			int listCount = list.Count;
			for (int i = 0; i < listCount; ++i)
			{
				int id = list[i];
				prefsList += id.ToString();
				if (i < listCount - 1)
				{
					prefsList += ",";
				}
			}

			PlayerPrefs.SetString(key, prefsList);
			// Flushes to disk at once, so the list survives even if the app is killed before
			// PlayerPrefs would otherwise save.
			PlayerPrefs.Save();
		}
	}
}
