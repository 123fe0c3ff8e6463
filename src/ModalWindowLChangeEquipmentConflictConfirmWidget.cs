/*
 * Shows two character status units side by side for a weapon exchange between two characters. Init
 * pairs character with the incoming weapon in charaUnitBefore. It pairs owner with character's
 * present weapon in charaUnitAfter, so the two units show both sides of the exchange.
 */
using UnityEngine;

using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class ModalWindowLChangeEquipmentConflictConfirmWidget : Widget
    {
        public UIText description;

        public UIImage arrow;

        public RectTransform character2;

        public UIImage illustration;
        public UIText weaponCriticalValue;
        public UIText weaponDefenseValue;
        public UIText weaponAttackValue;
        public CommonIconWidget weaponIcon;
        public UIText costValue;
        public UIText costLabel;
        public UIImage rare;
        public UIText charaName;
        public UIText criticalValue;
        public UIText criticalLabel;

        public UIText spChargeValue;
        public UIText spChargeLabel;

        public UIText defenseValue;
        public UIText defenseLabel;
        public UIText attackValue;
        public UIText attackLabel;

        public UIText hpValue;
        public UIText hpLabel;
        public UIText lvValue;

        public RectTransform status;
        public RectTransform character1;

        public UIImage footerLine;
        public CommonButtonWidget yes;
        public CommonButtonWidget no;


        public UICharaChangeConfirmCharaStatusUnit charaUnitBefore;
        public UICharaChangeConfirmCharaStatusUnit charaUnitAfter;

        /// <summary>
        /// アニメーション：出現演出
        /// </summary>
        public void OnEntryAnimation()
        {
            GetComponent<UnityEngine.Animator>().Play("ShowStart");
        }

        /// <summary>
        /// アニメーション：消失演出
        /// </summary>
        public void OnExitAnimation()
        {
            GetComponent<UnityEngine.Animator>().Play("HideStart");
        }

        /// <summary>
        /// character.weapon is read when Init runs, so owner is shown with whatever weapon
        /// character holds at that moment.
        /// </summary>
        public void Init(ICharacter character,ICharacter owner,IWeapon weapon) {
            charaUnitBefore.Init(0, character,weapon);
            charaUnitAfter.Init(0, owner, character.weapon);
        }
    }
}
