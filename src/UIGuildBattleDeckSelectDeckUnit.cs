/*
 * Groups three character status units into one deck row for the guild battle deck selection. Units
 * are registered by index through SetCharacterStatusUnit before Init; Init then fills slots inside
 * the deck's count from the character deck and every later slot from the helper. The remaining
 * methods forward the detail callbacks and the status or skill page switch to each unit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class UIGuildBattleDeckSelectDeckUnit : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Fixed at three slots; every slot must be registered before Init or the forwarding
        /// methods, which index the array without null checks.
        /// </summary>
        private UIGuildBattleDeckSelectCharaStatusUnit[] charaStatusUnits = new UIGuildBattleDeckSelectCharaStatusUnit[3];

        public RectTransform root
        {
            get { return this.transform as RectTransform; }
        }

        public void SetCharacterStatusUnit(int index, UIGuildBattleDeckSelectCharaStatusUnit unit)
        {
            // Indices of three or more are ignored; a negative index would throw.
            if (index >= charaStatusUnits.Length)
            {
                return;
            }
            charaStatusUnits[index] = unit;
        }

        public IEnumerable<UIGuildBattleDeckSelectCharaStatusUnit> GetCharacterUnits()
        {
            foreach (var unit in charaStatusUnits)
                yield return unit;
        }

        public void Init(int deckIndex, ICharacterDeck charaDeck, Helper helper)
        {
            for (int i = 0; i < charaStatusUnits.Length; i++)
            {
                // E.g. a deck with Count 2 fills slots 0 and 1 and gives slot 2 to the helper; a
                // null deck character leaves that slot empty.
                if (i < charaDeck.Count())
                {
                    IMyCharacter chara = charaDeck.GetCharacter(i);
                    if (chara != null)
                    {
                        charaStatusUnits[i].Init(i, chara, chara.weapon);
                    }
                    else
                    {
                        charaStatusUnits[i].Init(i, null, null);
                    }
                }
                else
                {
                    charaStatusUnits[i].InitForHelper(deckIndex, helper);
                }
            }
        }

        public void SetOnCharaDetail(Action<ICharacter> action, Action<Helper> actionForHelper)
        {
            for (int i = 0; i < charaStatusUnits.Length; i++)
            {
                charaStatusUnits[i].SetOnCharaDetail(action, actionForHelper);
            }
        }

        public void SetOnWeaponDetail(Action<IWeapon> action, Action<GameData.Weapon> actionForHelper)
        {
            for (int i = 0; i < charaStatusUnits.Length; i++)
            {
                charaStatusUnits[i].SetOnWeaponDetail(action, actionForHelper);
            }
        }

        public void ShowCharacterStatus()
        {
            foreach (var unit in charaStatusUnits)
            {
                unit.ShowCharacterStatus();
            }
        }

        public void ShowCharacterSkill()
        {
            foreach (var unit in charaStatusUnits)
            {
                unit.ShowCharacterSkill();
            }
        }
    }
}
