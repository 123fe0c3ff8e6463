/*
 * Fills a gacha feature panel from master data, for either a character or a weapon. SetCharacter
 * and SetWeapon each look up their record, and if it is missing they log a warning and leave the
 * panel as it was. Otherwise they switch between the character stat block (parameter) and the
 * weapon stat block (parameterWeapon). Both then share SetRarity and SetWeaponCategory for the
 * name row, and only characters get the element color tint.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class GachaFeatureInfoWidget : Widget
    {
        public UIImage subMenuDeckWeaponBg;
        public UIText atkValue;
        public UIText atkLabel;
        public UIText hpValue;
        public UIText hpLabel;
        public UIText weaponAtkValue;
        public UIText weaponAtkLabel;
        public UIText weaponDefValue;
        public UIText weaponDefLabel;
        public RectTransform parameter;
        public RectTransform parameterWeapon;
        public UIImage featureInfoLine;
        public CommonButtonWidget openDetail;
        public UIImage rareStar;
        public UIText featureName;
        public UIImage weaponElementColor;
        public UIImage weaponTypeIcon;
        public RectTransform nameAndWeaponType;
        public RectTransform featureInfoArrow;
        public UIButton featureInfoBack;
        public UIButton featureInfoNext;

        public void SetCharacter(int masterObjectId)
        {
            Master.Object.Element objectElement = Master.Object.Get(masterObjectId);

            if(objectElement == null)
            {
                Debug.LogWarning("not found feature character id:" + masterObjectId);
                return;
            }

            // The weapon record is looked up only to check that it exists: a character whose
            // masterWeaponId has no weapon entry is rejected with a warning and nothing on the
            // panel changes.
            Master.Weapon.Element weaponElement = Master.Weapon.Get(objectElement.masterWeaponId);

            if(weaponElement == null)
            {
                Debug.LogWarning("not found master weappn id:" + objectElement.masterWeaponId);
                return;
            }

            // Only one of the two stat blocks is active at a time; SetWeapon flips them the other
            // way, so the panel's look depends on which setter ran last.
            parameter.gameObject.SetActive(true);
            parameterWeapon.gameObject.SetActive(false);
            featureName.text = MasterText.Localize(objectElement.name);
            SetRarity(objectElement.rarity);
            SetHpMax(objectElement.hpMax);
            SetAttackMax(objectElement.attackMax);
            SetWeaponCategory(objectElement.weaponCategory);
            
            weaponElementColor.enabled = true;
            weaponElementColor.color = UIUtility.GetElementColor(objectElement.element);
        }

        public void SetWeapon(int masterWeaponId)
        {
            Master.Weapon.Element weaponElement = Master.Weapon.Get(masterWeaponId);

            if(weaponElement == null)
            {
                Debug.LogWarning("not found feature weappn id:" + masterWeaponId);
                return;
            }

            parameter.gameObject.SetActive(false);
            parameterWeapon.gameObject.SetActive(true);
            featureName.text = MasterText.Localize(weaponElement.name);
            SetRarity(weaponElement.rarity);
            SetWeaponCategory(weaponElement.category);
            // N0 formats with group separators and no decimals, so 12345 shows as 12,345 under a
            // culture that uses commas.
            weaponAtkValue.text = weaponElement.attackMax.ToString("N0");
            weaponDefValue.text = weaponElement.defenseMax.ToString("N0");

            // Weapons get no element tint, so the color image is hidden rather than left showing a
            // previous character's color.
            weaponElementColor.enabled = false;
        }

        /// <summary>
        /// Sets the star image width to 68 units per rarity level and keeps its height; rarity 3
        /// gives width 204 and rarity 0 gives 0.
        /// </summary>
        public void SetRarity(int value)
        {
            var size = rareStar.rectTransform.sizeDelta;
            size.x = value * 68;
            rareStar.rectTransform.sizeDelta = size;
        }

        public void SetAttackMax(int value)
        {
            atkValue.text = value.ToString("N0");
        }

        public void SetHpMax(int value)
        {
            hpValue.text = value.ToString("N0");
        }

        /// <summary>
        /// Picks the weapon type sprite by name and reloads it with Initialize. A category outside
        /// the four cases keeps the previous imageName, but Initialize still runs.
        /// </summary>
        public void SetWeaponCategory(int category)
        {
            switch((Master.Weapon.Category)category)
            {
                case Master.Weapon.Category.DoubleSword:
                    weaponTypeIcon.imageName = "doubleSwordIcon";
                    break;
                case Master.Weapon.Category.LargeSword:
                    weaponTypeIcon.imageName = "largeSwordIcon";
                    break;
                case Master.Weapon.Category.Knuckle:
                    weaponTypeIcon.imageName = "knuckleIcon";
                    break;
                case Master.Weapon.Category.Hammer:
                    weaponTypeIcon.imageName = "hammerIcon";
                    break;
            }

            weaponTypeIcon.Initialize(null);
        }
    }
}
