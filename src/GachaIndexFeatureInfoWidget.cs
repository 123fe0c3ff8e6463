/*
 * Shows the name and rarity of a featured character or weapon on the gacha index, looking each up
 * in master data. A missing record is logged as a warning and leaves the name and stars unchanged.
 * Unlike GachaFeatureInfoWidget, it shows no stats and does not check the character's weapon.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Master;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;


namespace Jalsato.Service.Noraneco
{
    public class GachaIndexFeatureInfoWidget : Widget
    {
        public UIImage subMenuDeckWeaponBg;
        public UIImage rareStar;
        public UIText featureName;

        public void SetCharacter(int masterObjectId)
        {
            Master.Object.Element objectElement = Master.Object.Get(masterObjectId);

            if(objectElement == null)
            {
                Debug.LogWarning("not found feature character id:" + masterObjectId);
                return;
            }

            featureName.text = MasterText.Localize(objectElement.name);
            SetRarity(objectElement.rarity);
        }

        public void SetWeapon(int masterWeaponId)
        {
            Master.Weapon.Element weaponElement = Master.Weapon.Get(masterWeaponId);

            if(weaponElement == null)
            {
                Debug.LogWarning("not found feature weappn id:" + masterWeaponId);
                return;
            }

            featureName.text = MasterText.Localize(weaponElement.name);
            SetRarity(weaponElement.rarity);
        }

        /// <summary>
        /// Sets the star image width to 68 units per rarity level and keeps its height, so rarity 4
        /// gives width 272.
        /// </summary>
        private void SetRarity(int value)
        {
            Vector2 size = rareStar.rectTransform.sizeDelta;
            size.x = value * 68;
            rareStar.rectTransform.sizeDelta = size;
        }
    }
}
