/*
 * Compares the character now in a deck slot with a candidate replacement. It shows both stat
 * panels, an up or down arrow for each stat, the deck cost after the swap, and whether the decide
 * button can be used. Init binds the before and after inspector fields into two CharacterUnit
 * helpers, works out the swapped cost from the current deck, and fills each panel. Either
 * character may be null, which stands for an empty slot or no replacement. The attack shown and
 * compared always includes the equipped weapon's attack.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    //----------------------------------------------------------------------
    public class CharaDeckListCharaChangeStatusWidget : Widget
    {
        /// <summary>
        /// キャラクター本体の表示分岐を行うためのプライベートクラス
        /// </summary>
        class CharacterUnit
        {
            /// <summary>
            /// References to one side's inspector fields, given by the constructor so that the
            /// before and after panels share one filling routine.
            /// </summary>
            UIText                      description;
            RectTransform               statusRoot;
            UIText                      hp;
            UIText                      attack;
            UIText                      defense;
            UIText                      mpRecovery;
            CommonIconWidget            charaIcon;
            CommonIconWidget            weaponIcon;

            public CharacterUnit(UIText description, RectTransform statusRoot, UIText hp, UIText attack, UIText defense, UIText mpRecovery, CommonIconWidget charaIcon, CommonIconWidget weaponIcon)
            {
                this.description = description;
                this.statusRoot = statusRoot;
                this.hp = hp;
                this.attack = attack;
                this.defense = defense;
                this.mpRecovery = mpRecovery;
                this.charaIcon = charaIcon;
                this.weaponIcon = weaponIcon;
            }

            public void Setup(ICharacter chara)
            {
                // A null character shows the description text and hides the status block. The
                // icons are not touched in that case.
                bool beforeCharaNone = (chara == null);
                if (beforeCharaNone)
                {
                    description.gameObject.SetActive(true);
                    statusRoot.gameObject.SetActive(false);
                }
                else
                {
                    description.gameObject.SetActive(false);
                    SetHp(chara.hp);
                    // The displayed attack is base plus weapon. For example, 120 + 30 shows 150.
                    // This line requires a non-null weapon.
                    SetAttack(chara.attack + chara.weapon.attack);
                    SetDefense(chara.defense);
                    SetMpRecovery(chara.spCharge);
                    statusRoot.gameObject.SetActive(true);
                    charaIcon.InitializeCharacterMode(chara);
                    charaIcon.DisableTap();
                    weaponIcon.InitializeWeaponMode(chara.weapon);
                    // The scale is set absolutely, not multiplied, so repeated Setup calls do not
                    // shrink the icon further.
                    weaponIcon.gameObject.transform.localScale = new Vector3(0.62f, 0.62f, 0.62f);
                    weaponIcon.DisableTap();
                }
            }
            // ステータス部 HP
            public void SetHp(int value) { this.hp.text = value.ToString(); }
            // ステータス部 攻撃力
            public void SetAttack(int value) { this.attack.text = value.ToString(); }
            // ステータス部 防御力
            public void SetDefense(int value) { this.defense.text = value.ToString(); }
            // ステータス部 MP回復
            public void SetMpRecovery(float value) { this.mpRecovery.text = value.ToString(); }
        }

        /*************************************************************************/
        //      表示要素の対応付け
        /*************************************************************************/

        // 変更後ステータス
        public UIImage              afterCharaStatusBg;
        public UIText               allCostValue;
        public UIText               allCostTitle;
        public UIImage              cost;
        public CommonButtonWidget   decide;
        public CommonIconWidget     charaIconL2;
        public CommonIconWidget     weaponIconS2;
        public UIText               mpRecovery2Value;
        public UIText               defense2Value;
        public UIText               attack2Value;
        public UIText               hp2Value;
        public UIImage              statusArrowDownMpRecovery;
        public UIImage              statusArrowUpMpRecovery;
        public UIImage              statusArrowDownDefense;
        public UIImage              statusArrowUpDefense;
        public UIImage              statusArrowDownAttack;
        public UIImage              statusArrowUpAttack;
        public UIImage              statusArrowDownHp;
        public UIImage              statusArrowUpHp;
        public CommonButtonWidget   weaponChange2;
        public RectTransform        afterCharaStatus;
        public UIText               description;
        // 変更前ステータス
        public UIImage              beforeCharaStatusBg;
        public CommonIconWidget     charaIconL1;
        public CommonIconWidget     weaponIconS1;
        public UIText               mpRecovery1Value;
        public UIText               defense1Value;
        public UIText               attack1Value;
        public UIText               hp1Value;
        public CommonButtonWidget   weaponChange1;
        public RectTransform        beforeCharaStatus;
        public UIText               beforeCharaNone;
        // 矢印
        public UIImage              arrow;

        /*************************************************************************/
        //      本体変数
        /*************************************************************************/
        CharacterUnit               unitBefore;
        CharacterUnit               unitAfter;

        /*************************************************************************/
        //      public functions
        /*************************************************************************/
        /// <summary>
        /// どのようなキャラで遷移するかはこの時点でしか分からないため遅延Setup
        /// </summary>
        /// <param name="charaBefore">変更前のキャラクター</param>
        /// <param name="charaAfter">変更後のキャラクター</param>
        public void Init(ICharacter charaBefore, ICharacter charaAfter)
        {
            // New units are built on each Init, so Init can be called again for a different pair.
            unitBefore = new CharacterUnit(beforeCharaNone, beforeCharaStatus, hp1Value, attack1Value, defense1Value, mpRecovery1Value, charaIconL1, weaponIconS1);
            unitAfter = new CharacterUnit(description, afterCharaStatus, hp2Value, attack2Value, defense2Value, mpRecovery2Value, charaIconL2, weaponIconS2);

            ICharacterDeck deck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();

            int totalCost = CalculateCurrentCost(charaBefore, charaAfter);
            // The swap counts as over cost only when the total exceeds capacity. A total equal to
            // capacity is allowed: with capacity 50, a total of 50 passes and 51 fails.
            bool isOverCost = (deck.GetCapacity() < totalCost);
            // Decide needs a replacement character and a cost that fits, so choosing no
            // replacement never enables it here.
            decide.button.interactable = (charaAfter != null) && !isOverCost;

            unitBefore.Setup(charaBefore);
            unitAfter.Setup(charaAfter);

            SetTotalCost(totalCost, deck.GetCapacity());

            // Arrows are compared only when both characters exist. Otherwise all eight arrows are
            // hidden.
            if (charaBefore != null && charaAfter != null)
            {
                // Each stat uses two strict comparisons, so equal values show neither arrow.
                statusArrowUpHp.gameObject.SetActive(charaBefore.hp < charaAfter.hp);
                statusArrowDownHp.gameObject.SetActive(charaAfter.hp < charaBefore.hp);
                // Attack is compared on the same base-plus-weapon sum that the panels display.
                bool isUp = (charaBefore.attack + charaBefore.weapon.attack) < (charaAfter.attack + charaAfter.weapon.attack);
                statusArrowUpAttack.gameObject.SetActive(isUp);
                statusArrowDownAttack.gameObject.SetActive((charaAfter.attack + charaAfter.weapon.attack) < (charaBefore.attack + charaBefore.weapon.attack));
                statusArrowUpDefense.gameObject.SetActive(charaBefore.defense < charaAfter.defense);
                statusArrowDownDefense.gameObject.SetActive(charaAfter.defense < charaBefore.defense);
                statusArrowUpMpRecovery.gameObject.SetActive(charaBefore.spCharge < charaAfter.spCharge);
                statusArrowDownMpRecovery.gameObject.SetActive(charaAfter.spCharge < charaBefore.spCharge);
            }
            else
            {
                statusArrowUpHp.gameObject.SetActive(false);
                statusArrowDownHp.gameObject.SetActive(false);
                statusArrowUpAttack.gameObject.SetActive(false);
                statusArrowDownAttack.gameObject.SetActive(false);
                statusArrowUpDefense.gameObject.SetActive(false);
                statusArrowDownDefense.gameObject.SetActive(false);
                statusArrowUpMpRecovery.gameObject.SetActive(false);
                statusArrowDownMpRecovery.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The result is the current deck cost minus the outgoing character's cost plus the
        /// incoming one's. For example, a deck at 40 that drops a cost 8 character and adds a cost
        /// 12 one gives 44. A null on either side adds or removes nothing.
        /// </summary>
        public int CalculateCurrentCost(ICharacter charaBefore, ICharacter charaAfter)
        {
            ICharacterDeck deck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
            int totalCost = deck.GetCost();
            totalCost -= charaBefore == null ? 0 : charaBefore.masterObject.cost;
            totalCost += charaAfter == null ? 0 : charaAfter.masterObject.cost;

            return totalCost;
        }

        public void SetTotalCost(int currentCost, int maxCost)
        {
            // Over capacity, only the current value is tagged red. For example, 44 against 40
            // shows a red "44" followed by "/40".
            if (currentCost > maxCost)
            {
                this.allCostValue.text = (UIUtility.GetStringApendTagColorRGB(currentCost.ToString(), UnityEngine.Color.red) + "/" + maxCost.ToString());
            }
            else
            {
                this.allCostValue.text = string.Format("{0}/{1}", currentCost, maxCost);
            }
        }
	}
}
