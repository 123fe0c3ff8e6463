/*
 * Holds the four character status slots of one deck on the pre-battle deck screen and passes
 * setup, click handlers and view switches on to each of them. SetCharacterStatusUnit assigns the
 * slots one by one, and the broadcast methods expect all four to be set. Init fills the deck's own
 * characters first and gives the remaining slots to the helper.
 */
using Jalsato.Service.Noraneco.GameData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIBattleDeckSelectDeckUnit : MonoBehaviour
	{
		/// <summary>
		/// Always four slots; SetCharacterStatusUnit ignores an index of 4 or more.
		/// </summary>
		private UIBattleDeckSelectCharaStatusUnit[] charaStatusUnits = new UIBattleDeckSelectCharaStatusUnit[4];

		public RectTransform root
		{
			get
			{
				return base.transform as RectTransform;
			}
		}

		public void SetCharacterStatusUnit(int index, UIBattleDeckSelectCharaStatusUnit unit)
		{
			if (index < this.charaStatusUnits.Length)
			{
				this.charaStatusUnits[index] = unit;
			}
		}

		/// <summary>
		/// Yields all four entries in order, so a slot not yet assigned comes back as null.
		/// </summary>
		public IEnumerable<UIBattleDeckSelectCharaStatusUnit> GetCharacterUnits()
		{
			UIBattleDeckSelectCharaStatusUnit[] array = this.charaStatusUnits;
			for (int i = 0; i < array.Length; i++)
			{
				UIBattleDeckSelectCharaStatusUnit unit = array[i];
				yield return unit;
			}
			yield break;
		}

		/// <summary>
		/// Slots below the deck's count show its characters, and a null character there gets the
		/// empty view. Slots at or past the count show the helper. With a count of 3, slots 0 to 2
		/// hold own characters and slot 3 the helper. With a count of 4 or more, no helper is
		/// shown.
		/// </summary>
		public void Init(int deckIndex, ICharacterDeck charaDeck, Helper helper)
		{
			for (int i = 0; i < this.charaStatusUnits.Length; i++)
			{
				if (i < charaDeck.Count())
				{
					IMyCharacter character = charaDeck.GetCharacter(i);
					if (character != null)
					{
						this.charaStatusUnits[i].Init(i, character, character.weapon);
					}
					else
					{
						this.charaStatusUnits[i].Init(i, null, null);
					}
				}
				else
				{
					this.charaStatusUnits[i].InitForHelper(deckIndex, helper);
				}
			}
		}

		public void SetOnCharaDetail(Action<ICharacter> action, Action<Helper> actionForHelper)
		{
			for (int i = 0; i < this.charaStatusUnits.Length; i++)
			{
				this.charaStatusUnits[i].SetOnCharaDetail(action, actionForHelper);
			}
		}

		public void SetOnWeaponDetail(Action<IWeapon> action, Action<Weapon> actionForHelper)
		{
			for (int i = 0; i < this.charaStatusUnits.Length; i++)
			{
				this.charaStatusUnits[i].SetOnWeaponDetail(action, actionForHelper);
			}
		}

		public void ShowCharacterStatus()
		{
			UIBattleDeckSelectCharaStatusUnit[] array = this.charaStatusUnits;
			for (int i = 0; i < array.Length; i++)
			{
				UIBattleDeckSelectCharaStatusUnit uIBattleDeckSelectCharaStatusUnit = array[i];
				uIBattleDeckSelectCharaStatusUnit.ShowCharacterStatus();
			}
		}

		public void ShowCharacterSkill()
		{
			UIBattleDeckSelectCharaStatusUnit[] array = this.charaStatusUnits;
			for (int i = 0; i < array.Length; i++)
			{
				UIBattleDeckSelectCharaStatusUnit uIBattleDeckSelectCharaStatusUnit = array[i];
				uIBattleDeckSelectCharaStatusUnit.ShowCharacterSkill();
			}
		}
	}
}
