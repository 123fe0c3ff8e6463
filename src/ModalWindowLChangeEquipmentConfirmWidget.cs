/*
 * Fills a confirmation panel for changing a character's weapon. Init writes the character's name,
 * weapon type, icon and skills. It loads the current weapon into weaponUnitBefore and the proposed
 * one into weaponUnitAfter, and shows the difference for each stat. The skill info button opens a
 * separate modal with the character's skill detail, while the entry and exit methods only start
 * Animator states.
 */
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class ModalWindowLChangeEquipmentConfirmWidget : Widget
    {
        public CommonButtonWidget cancel;
        public CommonButtonWidget ok;
        public UIImage footerLine;
        public UIText criticalDifferenceValue;
        public UIText criticalDifferenceLabel;
        public UIText defenseDifferenceValue;
        public UIText defenseDifferenceLabel;
        public UIText attackDifferenceValue;
        public UIText attackDifferenceLabel;
        public UIText statusDifferenceLabel;
        public RectTransform statusDifference;
        public RectTransform weaponStatus2;
        public UIImage arrow;
        public UIText passiveSkillValue;
        public UIText passiveSkillTitle;
        public CommonButtonWidget passiveSkillInfo;
        public CommonIconWidget weaponIconL;
        public UIText criticalValue;
        public UIText criticalLabel;
        public UIText defenseValue;
        public UIText defenseLabel;
        public UIText attackValue;
        public UIText attackLabel;
        public UIText weaponNameValue;
        public RectTransform weaponStatus1;
        public UIImage lineCol;
        public UIText charaPassiveSkillName;
        public UIText charaPassiveSkillLabel;
        public UIText charaActiveSkillName;
        public UIImage skillElement;
        public UIText charaActiveSkillLabel;
        public CommonButtonWidget charaSkillInfo;
        public UIText weaponTypeValue;
        public UIText charaNameValue;
        public CommonIconWidget charaIcon;
        public RectTransform charaStatus;
        public UIText description;

        public UIWeaponStatusUnit weaponUnitBefore;
        public UIWeaponStatusUnit weaponUnitAfter;

        /// <summary>
        /// アニメーション：出現演出
        /// </summary>
        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// アニメーション：消失演出
        /// </summary>
        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// 装備画面初期化
        /// </summary>
        /// <param name="chara"></param>
        /// <param name="weapon"></param>
        public void Init(ICharacter chara,IWeapon weapon) {
            SetCharaName(MasterText.Localize(chara.masterObject.name));
            // The type label comes from the weapon category in the character's master data, not
            // from the proposed weapon.
            SetWeaponType(chara.masterObject.GetWeapon().category);
            charaIcon.InitializeCharacterMode(chara);
            charaIcon.ShowLevel(chara.level, chara.GetLevelMax());
            charaIcon.DisableTap();
            weaponUnitBefore.Init(chara.weapon);
            weaponUnitAfter.Init(weapon);

            // Assigned rather than added, so each Init replaces the handler. The closure keeps the
            // character passed to this call.
            charaSkillInfo.button.onUpAction = () =>
            {
                ShowCharaSkillInfo(chara);
            };

            charaActiveSkillName.text = chara.masterObject.activeSkillName;
            charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(chara);

            // Each difference is the proposed value minus the current one: a new attack of 120
            // against a current 100 passes +20 to the formatter.
            attackDifferenceValue.text = UIUtility.GetCompareParameterString(weapon.attack - chara.weapon.attack);
            defenseDifferenceValue.text = UIUtility.GetCompareParameterString(weapon.defense - chara.weapon.defense);
            criticalDifferenceValue.text = UIUtility.GetCompareParameterString(weapon.critical - chara.weapon.critical);

            // The element icon name is built from the character's element and the size tag XS, and
            // is set before Initialize runs.
            skillElement.imageName = UIUtility.GetElementIconImageName(chara.masterObject.element,"XS");
            skillElement.Initialize();
        }

        private void SetCharaName(string value)
        {
            charaNameValue.text = value;
        }

        private void SetWeaponType(int category)
        {
            weaponTypeValue.text = UIUtility.GetWeaponCategoryName(category);
        }

        void ShowCharaSkillInfo(ICharacter chara)
        {
            // The modal's canvas sorting order is set explicitly here. A higher order draws above
            // lower ones.
            ModalWindowMController controller = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            controller.GetComponent<Canvas>().sortingOrder = 9012;
            controller.SetCharaSkillDetailMode(chara, () =>
            {
                // nothing...
            });
        }
    }
}
