/*
 * Lays out gacha results. Init clones the hidden unit template once per drawn item into root,
 * places each clone at the matching entry of itemPositions, and initialises it as a character or a
 * weapon result according to the result's mode. The matching detail callback is passed to each
 * unit.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class GachaResultWidget : Widget
    {
        public CommonButtonWidget goBattle;
        public UIText itemName;
        public UIImage rare3;
        public UIImage rare2;
        public UIImage rare1;
        public CommonIconWidget changeItem;
        public RectTransform overlap;
        public UIText stageNewLabel;
        public UIImage newBadge;
        public CommonIconWidget icon;
        public RectTransform resultUnit1;
        public CommonButtonWidget ok;

        /// <summary>
        /// One anchor per result slot; entry i gives the position of the i-th result.
        /// </summary>
        public RectTransform[] itemPositions;

        public UIGachaResultUnit unit;
        public RectTransform root;

        public void Init(GachaResult result, Action<int> onCharaDetail, Action<int> onWeaponDetail)
        {
            unit.gameObject.SetActive(false);
            // The count comes from whichever list matches the mode. itemPositions needs at least
            // that many entries or the loop indexes past it, so 11 weapon results need 11
            // positions.
            var count = result.gachaMode == GachaMode.Character ? result.characterList.Count : result.weaponList.Count;

            for(int i = 0; i < count; i++)
            {
                var o = Instantiate(unit.gameObject);
                o.transform.SetParent(root.transform, false);
                o.SetActive(true);
                RectTransform rectTransform = o.transform as RectTransform;
                rectTransform.anchoredPosition = itemPositions[i].anchoredPosition;
                var gachaResultUnit = o.GetComponent<UIGachaResultUnit>();

                if(result.gachaMode == GachaMode.Character)
                {
                    gachaResultUnit.InitCharacter(result.characterList[i], onCharaDetail);
                }
                else
                {
                    gachaResultUnit.InitWeapon(result.weaponList[i], onWeaponDetail);
                }
            }
        }
    }
}
