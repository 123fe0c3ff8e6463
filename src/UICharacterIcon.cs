/*
 * Wraps a character icon object together with the character it shows and precomputed sort keys.
 * The constructor stores the object and data, computes the primary key for the requested sort
 * type, then fills a table with the key for every sort type so callers can break ties through
 * GetSubSortingOrder without recomputing. When character data is null, the primary key is 0, the
 * table stays null and no icon widget is bound.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Service.Noraneco.GameData;



namespace Jalsato.Service.Noraneco
{
	public class UICharacterIcon
	{
		public UICharacterIcon (GameObject obj, GameData.ICharacter charaData, CharaSortType sortType)
		{
			this.obj = obj;
			this.charaData = charaData;

			// The null check guards GetSortingOrderValue, which dereferences charaData for most
			// sort types.
			sortingOrder = charaData != null ? GetSortingOrderValue (sortType) : 0;
			// Must come after charaData is assigned, since the setup reads it and returns early
			// when it is null.
			SetupSubSortingOrderValues ();

			if (charaData != null) {
				// Passing true also searches inactive children; only the first widget found is
				// bound, and if there is none, icon stays null.
				CommonIconWidget[] widgets = obj.transform.GetComponentsInChildren<CommonIconWidget> (true);
				if (widgets.Length > 0) {
					icon = widgets [0];
					icon.InitializeCharacterMode (charaData);
				}
			}
		}

		public GameObject obj {
			private set;
			get;
		}

		public GameData.ICharacter charaData {
			private set;
			get;	
		}

		public CommonIconWidget icon{
			private set;
			get;
		}

		/// <summary>
		/// The public setter lets callers overwrite the primary key after construction.
		/// </summary>
		public int sortingOrder {
			set;
			get;
		}

		public int GetSubSortingOrder(CharaSortType sortType){
			// A null table (no character data) and an out-of-range sort type both fall back to 0.
			if (subSortingOrders != null && (int)sortType < subSortingOrders.Length) {
				return subSortingOrders[(int)sortType];
			} else {
				return 0;
			}
		}

		private int GetSortingOrderValue (CharaSortType sortType)
		{
			switch (sortType) {
			case CharaSortType.TimeStamp:
				return 0;
			case CharaSortType.Deck:
				return 0;
			case CharaSortType.Element:
				return (int)charaData.masterObject.element;
			case CharaSortType.WeaponCategory:
				return (int)charaData.masterObject.GetWeapon().category;
			case CharaSortType.Rarity:
				return (int)charaData.masterObject.rarity;
			case CharaSortType.Cost:
				return (int)charaData.masterObject.cost;
			case CharaSortType.Level:
				return (int)charaData.level;
			case CharaSortType.Hp:
				return (int)charaData.hp;
			case CharaSortType.Attack:
				return (int)charaData.attack;
			case CharaSortType.Defense:
				return (int)charaData.defense;
			case CharaSortType.SpCharge:
				return (int)charaData.spCharge;
			case CharaSortType.Critical:
				return (int)charaData.critical;
                case CharaSortType.SkillNum:
                    // Counts only the non-null entries, so a sequence of three skills with one
                    // null gives 2.
                    System.Collections.Generic.IEnumerable<Noraneco.Master.PassiveSkill.Element> passiveSkills = charaData.my.GetMasterPassiveSkills();
                    int passiveSkillCountInt = 0;
                    foreach (var skill in passiveSkills) {
                        if (skill != null) {
                            passiveSkillCountInt = passiveSkillCountInt + 1;
                        }
                    }
                    return passiveSkillCountInt;

			default:
				Debug.LogError("undefined sortType:"+sortType);
				return 0;
			}
		}

		private int[] subSortingOrders;

		private void SetupSubSortingOrderValues(){
			if (charaData == null) {
				return;
			}
			// The array is sized by the enum's member count and indexed by each member's integer
			// value, so this requires the values to run contiguously from 0.
			subSortingOrders = new int[System.Enum.GetValues (typeof(CharaSortType)).Length];
			foreach (var sortTypeValue in System.Enum.GetValues(typeof(CharaSortType))) {
				subSortingOrders[(int)sortTypeValue] = GetSortingOrderValue((CharaSortType)sortTypeValue);
			}
		}
	}
}
