/*
 * Holds the default sort type and sort order for each list screen and maps the character and
 * weapon sort enums to localized labels and to integer keys the lists compare. Characters get keys
 * from two methods: one over ICharacter, and one over Character for expedition lists, which reads
 * ids and equipped weapons instead. Any enum value with no case logs an error and yields an empty
 * label or a key of 0. The Tutorial keys push one named character pair or one weapon to
 * int.MaxValue, past every creation timestamp.
 */
namespace Jalsato.Service.Noraneco
{
	using UnityEngine;
	using Jalsato.Service.Noraneco.Master;
	using Jalsato.Service.Noraneco.GameData;

	public class UISortMenuUtility
	{
		/// <summary>
		/// These defaults are public static fields, not constants, so any code can change them at
		/// runtime; fields with no initializer start at 0.
		/// </summary>
		public static int SORT_TYPE_DEFAULT_CHARA_DECK_LIST;
		public static int SORT_ORDER_DEFAULT_CHARA_DECK_LIST = 1;

		public static int SORT_TYPE_DEFAULT_CHARA_UPGRADE_LIST;
		public static int SORT_ORDER_DEFAULT_CHARA_UPGRADE_LIST = 1;

		public static int SORT_TYPE_DEFAULT_CHANGE_EQUIPMENT_LIST = 8;
		public static int SORT_ORDER_DEFAULT_CHANGE_EQUIPMENT_LIST = 1;

		public static int SORT_TYPE_DEFAULT_WEAPON_UPGRADE_LIST = 8;
		public static int SORT_ORDER_DEFAULT_WEAPON_UPGRADE_LISTT = 1;

		public static int SORT_TYPE_DEFAULT_WEAPON_EVOLVE_LIST = 8;
		public static int SORT_ORDER_DEFAULT_WEAPON_EVOLVE_LISTT = 1;

		public static int SORT_TYPE_DEFAULT_WEAPON_UPGRADE_MATERIAL_LIST = 8;
		public static int SORT_ORDER_DEFAULT_WEAPON_UPGRADE_MATERIAL_LIST = 1;

		public static int SORT_TYPE_DEFAULT_WEAPON_SALE_LIST = 8;
		public static int SORT_ORDER_DEFAULT_WEAPON_SALE_LIST = 1;

		public static int SORT_ORDER_DEFAULT_EXPEDITION_TEAM_LIST = 1;

		public static int SORT_TYPE_DEFAULT_EXPEDITION_TEAM_LIST;

		public static int SORT_ORDER_DEFAULT_EXPEDITION_DECK_LIST = 1;
		public static int SORT_TYPE_DEFAULT_EXPEDITION_DECK_LIST;
		/// <summary>
		/// TimeStamp and Tutorial use the same text key, so the tutorial ordering is shown under
		/// the same label as acquisition order.
		/// </summary>
		public static string GetCharaSortTypeName(CharaSortType sortType)
		{
			switch (sortType)
			{
			case CharaSortType.TimeStamp: return MasterText.Localize("ui_sort_type_name_early_get");
			case CharaSortType.Deck: return MasterText.Localize("ui_sort_type_name_deck");
			case CharaSortType.WeaponCategory: return MasterText.Localize("ui_sort_type_name_weapon_category");
			case CharaSortType.Rarity: return MasterText.Localize("ui_sort_type_name_rarity");
			case CharaSortType.Cost: return MasterText.Localize("ui_sort_type_name_cost");
			case CharaSortType.Level: return MasterText.Localize("ui_sort_type_name_level");
			case CharaSortType.Element: return MasterText.Localize("ui_sort_type_name_attribute");
			case CharaSortType.Hp: return MasterText.Localize("ui_sort_type_name_hp");
			case CharaSortType.Attack: return MasterText.Localize("ui_sort_type_name_attack");
			case CharaSortType.Defense: return MasterText.Localize("ui_sort_type_name_defense");
			case CharaSortType.SpCharge: return MasterText.Localize("ui_sort_type_name_sp_charge");
			case CharaSortType.Critical: return MasterText.Localize("ui_sort_type_name_critical");
			case CharaSortType.SkillNum: return MasterText.Localize("ui_sort_type_name_weapon_passive_skill_num");
			case CharaSortType.Tutorial: return MasterText.Localize("ui_sort_type_name_early_get");
			default:
				Debug.LogError("undefined sortType:" + sortType);
				break;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns one comparable int per character for the chosen sort type, read from the
		/// instance for level and stats and from the master object for rarity, cost and element.
		/// </summary>
		public static int GetCharacterSortKey(ICharacter character, CharaSortType sortKey)
		{
			switch (sortKey)
			{
			case CharaSortType.TimeStamp:
				{
					return character.createdAt;
				}
			case CharaSortType.Deck:
				{
					// Every character gets 0 here, so this key alone never separates two
					// characters.
					return 0;
				}
			case CharaSortType.WeaponCategory:
				{
					return character.masterObject.GetWeapon().category;
				}
			case CharaSortType.Rarity:
				{
					return character.masterObject.rarity;
				}
			case CharaSortType.Cost:
				{
					return character.masterObject.cost;
				}
			case CharaSortType.Level:
				{
					return character.level;
				}
			case CharaSortType.Element:
				{
					return character.masterObject.element;
				}
			case CharaSortType.Hp:
				{
					return character.hp;
				}
			case CharaSortType.Attack:
				{
					return character.attack;
				}
			case CharaSortType.Defense:
				{
					return character.defense;
				}
			case CharaSortType.SpCharge:
				{
					return character.spCharge;
				}
			case CharaSortType.Critical:
				{
					return character.critical;
				}
			case CharaSortType.SkillNum:
				{
					// Counts only non-null skill entries, so a list [a, null, b] gives 2; empty
					// slots add nothing to the key.
					var skills = character.my.GetMasterPassiveSkills();

					int num = 0;
					foreach (var skill in skills)
					{
						if (skill != null) ++num;
					}

					return num;
				}
			case CharaSortType.Tutorial:
				{
					// The two listed character ids return int.MaxValue, above any createdAt, so
					// they fall at the far end of the order; a character with createdAt 500 keeps
					// key 500.
					if (character.masterObject.id == Tutorial1101Event.CHARACTER_ID_YUGO ||
					    character.masterObject.id == Tutorial1101Event.CHARACTER_ID_YUGO_EVOLVED)
					{
						return int.MaxValue;
					}
					return character.createdAt;
				}
			default: Debug.LogError("undefined sortType:" + sortKey);
				break;
			}

			return 0;
		}

		/// <summary>
		/// Expedition variant over Character: TimeStamp and Tutorial both use the character id
		/// instead of createdAt, with no special case for tutorial characters, and weapon category
		/// comes from the equipped weapon.
		/// </summary>
		public static int GetExpeditionCharaSortKey(Character character, CharaSortType sortKey)
		{
			switch (sortKey)
			{
			case CharaSortType.TimeStamp:
				{
					return character.id;
				}
			case CharaSortType.Deck:
				{
					return 0;
				}
			case CharaSortType.WeaponCategory:
				{
					return character.weapon.masterWeapon.category;
				}
			case CharaSortType.Rarity:
				{
					return character.masterObject.rarity;
				}
			case CharaSortType.Cost:
				{
					return character.masterObject.cost;
				}
			case CharaSortType.Level:
				{
					return character.level;
				}
			case CharaSortType.Element:
				{
					return character.masterObject.element;
				}
			case CharaSortType.Hp:
				{
					return character.hp;
				}
			case CharaSortType.Attack:
				{
					return character.attack;
				}
			case CharaSortType.Defense:
				{
					return character.defense;
				}
			case CharaSortType.SpCharge:
				{
					return character.spCharge;
				}
			case CharaSortType.Critical:
				{
					return character.critical;
				}
			case CharaSortType.SkillNum:
				{
					// Counts every id in the list, with no null filtering unlike the ICharacter
					// path.
					return character.masterPassiveSkillIds.Count;
				}
			case CharaSortType.Tutorial:
				{
					return character.id;
				}
			default: Debug.LogError("undefined sortType:" + sortKey);
				break;
			}

			return 0;
		}
		/// <summary>
		/// The Id label is a fixed Japanese literal rather than localized text, so it reads the
		/// same in every language.
		/// </summary>
		public static string GetWeaponSortTypeName(WeaponSortType sortType)
		{
			switch (sortType)
			{
			case WeaponSortType.TimeStamp: return MasterText.Localize("ui_sort_type_name_early_get");
			case WeaponSortType.Deck: return MasterText.Localize("ui_sort_type_name_deck");
			case WeaponSortType.Category: return MasterText.Localize("ui_sort_type_name_weapon_category");
			case WeaponSortType.Rarity: return MasterText.Localize("ui_sort_type_name_rarity");
			case WeaponSortType.Level: return MasterText.Localize("ui_sort_type_name_level");
			case WeaponSortType.Attack: return MasterText.Localize("ui_sort_type_name_attack");
			case WeaponSortType.Defense: return MasterText.Localize("ui_sort_type_name_defense");
			case WeaponSortType.Critical: return MasterText.Localize("ui_sort_type_name_critical");
			case WeaponSortType.SkillNum: return MasterText.Localize("ui_sort_type_name_weapon_passive_skill_num");
			case WeaponSortType.Id: return "ID順";
			case WeaponSortType.Tutorial: return MasterText.Localize("ui_sort_type_name_early_get");
			default:
				Debug.LogError("undefined sortType:" + sortType);
				break;
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Returns one comparable int per weapon; Id uses the master weapon id, so copies of the
		/// same weapon tie on that key.
		/// </summary>
		public static int GetWeaponSortKey(IWeapon weapon, WeaponSortType sortKey)
		{
			switch (sortKey)
			{
			case WeaponSortType.Id:
				{
					return weapon.masterWeapon.id;
				}
			case WeaponSortType.TimeStamp:
				{
					return weapon.createdAt;
				}
			case WeaponSortType.Deck:
				{
					return 0;
				}
			case WeaponSortType.Tutorial:
				{
					// The weapon with this master id returns int.MaxValue, above any createdAt, so
					// it falls at the far end; every other weapon keeps its createdAt.
					if (weapon.masterWeaponId == 10000110)
					{
						return int.MaxValue;
					}
					return weapon.createdAt;
				}
			case WeaponSortType.Category:
				{
					return weapon.masterWeapon.category;
				}
			case WeaponSortType.Rarity:
				{
					return weapon.masterWeapon.rarity;
				}
			case WeaponSortType.Level:
				{
					return weapon.level;
				}
			case WeaponSortType.Attack:
				{
					return weapon.attack;
				}
			case WeaponSortType.Defense:
				{
					return weapon.defense;
				}
			case WeaponSortType.Critical:
				{
					return weapon.critical;
				}
			case WeaponSortType.SkillNum:
				{
					// Counts the passive skills listed on the master weapon, so every copy of a
					// weapon gets the same value whatever its level.
					return weapon.masterWeapon.GetMasterPassiveSkills().Count;
				}
			default: Debug.LogError("undefined sortType:" + sortKey);
				break;
			}

			return 0;
		}
	}
}
