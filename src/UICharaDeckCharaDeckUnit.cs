/*
 * Fills a fixed row of character status widgets from a deck and forwards the show-status and
 * show-skill switches to all of them. Slots beyond the deck's count are initialised empty, and
 * every slot gets the same four callbacks.
 */
using Jalsato.Service.Noraneco.GameData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UICharaDeckCharaDeckUnit : MonoBehaviour
	{
		public CommonLordStatusWidget[] charaStatusUnits;

		public RectTransform rectTransform => base.transform as RectTransform;

		/// <summary>
		/// Yields the widgets lazily in array order; the array field is read when enumeration
		/// begins.
		/// </summary>
		public IEnumerable<CommonLordStatusWidget> GetCharacterUnits()
		{
			CommonLordStatusWidget[] array = charaStatusUnits;
			foreach (CommonLordStatusWidget unit in array)
			{
				yield return unit;
			}
		}

		/// <summary>
		/// Five widgets and a deck of three give characters with their weapons in slots 0 to 2 and
		/// empty slots 3 and 4. A null character inside the deck's range gets a null weapon, and
		/// callbacks are attached to empty slots too.
		/// </summary>
		public void Init(ICharacterDeck charaDeck, Action<int, ICharacter> onCharaChange, Action<int, IWeapon> onWeaponChange, Action<ICharacter> onCharaDetail, Action<IWeapon> onWeaponDetail)
		{
			int i = 0;
			for (int num = charaStatusUnits.Length; i < num; i++)
			{
				CommonLordStatusWidget commonLordStatusWidget = charaStatusUnits[i];
				if (i < charaDeck.Count())
				{
					IMyCharacter character = charaDeck.GetCharacter(i);
					commonLordStatusWidget.Init(i, character, (character != null) ? character.weapon : null);
				}
				else
				{
					commonLordStatusWidget.Init(i, null, null);
				}
				commonLordStatusWidget.SetOnCharaChange(onCharaChange);
				commonLordStatusWidget.SetOnWeaponChange(onWeaponChange);
				commonLordStatusWidget.SetOnCharaDetail(onCharaDetail);
				commonLordStatusWidget.SetOnWeaponDetail(onWeaponDetail);
			}
		}

		public void ShowCharacterStatus()
		{
			CommonLordStatusWidget[] array = charaStatusUnits;
			foreach (CommonLordStatusWidget commonLordStatusWidget in array)
			{
				commonLordStatusWidget.ShowCharacterStatus();
			}
		}

		public void ShowCharacterSkill()
		{
			CommonLordStatusWidget[] array = charaStatusUnits;
			foreach (CommonLordStatusWidget commonLordStatusWidget in array)
			{
				commonLordStatusWidget.ShowCharacterSkill();
			}
		}
	}
}
