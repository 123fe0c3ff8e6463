/*
 * Holds the references for a character panel on the deck-select screen. These are the weapon
 * skill, special attack, passive skill and active skill names with their labels, two info buttons,
 * and one image per skill element. It has no logic of its own.
 */
namespace Jalsato.Service.Noraneco
{
    using Common;
    using UnityEngine;

    public class BattleDeckSelectCharacterWidget : Widget
    {
        public UIImage bg;
        public RectTransform frame;
        public UIText weaponSkillName;
        public UIText weaponSkillLabel;
        public CommonButtonWidget weaponSkillInfo;
        public UIText charaSpecialAttackName;
        public UIText charaSpecialAttackLabel;
        public UIText charaPassiveSkillName;
        public UIText charaPassiveSkillLabel;
        public UIText charaActiveSkillName;
        public UIImage skillElementFire;
        public UIImage skillElementWater;
        public UIImage skillElementThunder;
        public UIImage skillElementTree;
        public UIText charaActiveSkillLabel;
        public CommonButtonWidget charaSkillInfo;
        public RectTransform skill;
    }
}
