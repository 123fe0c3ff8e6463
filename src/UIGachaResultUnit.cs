/*
 * Fills one slot of the gacha result screen for either a character pull or a weapon pull. Both
 * paths bind the main icon, send its tap to the caller's detail callback with the pulled id, set
 * the name label and NEW markers, and light exactly one of three rarity images. A duplicate
 * character instead shows the limit-break item it converts into, with an arrow and a secondary
 * icon; weapons never show these.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Jalsato.Service.Common;
using System;

namespace Jalsato.Service.Noraneco
{
    public class UIGachaResultUnit : UnityEngine.EventSystems.UIBehaviour
    {
        public CommonIconWidget icon;
        public CommonIconWidget iconSub;
        public UIText itemName;
        public UIImage newBadge;
        public UIImage rare1;
        public UIImage rare2;
        public UIImage rare3;
        public UIImage arrow;

        public void InitCharacter(Noraneco.GameData.Gacha.Result result, Action<int> onCharaDetail)
        {
            icon.InitializeCharacterMode(result.masterObject);
            // The lambda captures result, so the tap reports this pull's id; a null callback makes
            // the tap do nothing.
            icon.button.onUpAction = () =>
            {
                if (onCharaDetail != null)
                {
                    onCharaDetail(result.masterObject.id);
                }
            };

            // 新規キャラ
            if (result.isNew)
            {
                // ShowNewIcon marks the main icon, in addition to the separate newBadge image.
                icon.ShowNewIcon();
                itemName.text = Noraneco.Master.MasterText.Localize(result.masterObject.name);
                newBadge.gameObject.SetActive(true);
                iconSub.gameObject.SetActive(false);
                arrow.gameObject.SetActive(false);
            }
            // 重複キャラ
            else
            {
                newBadge.gameObject.SetActive(false);
                iconSub.gameObject.SetActive(true);
                arrow.gameObject.SetActive(true);

                // The item id depends only on the character's rarity; that item's icon and
                // localized name replace the character name.
                int masterItemId = Noraneco.Master.MasterExchange.GetLimitBreakMasterItemIdByCharacterRarity(result.masterObject.rarity);
                Noraneco.Master.Item.Element masterItem = Noraneco.Master.MasterItem.Get(masterItemId);
                iconSub.InitializeItemMode(masterItemId);
                itemName.text = Noraneco.Master.MasterText.Localize(masterItem.name);
            }

            // レアリティ
            rare3.enabled = false;
            rare2.enabled = false;
            rare1.enabled = false;
            // Rarity 5 or above lights rare3, 4 lights rare2, and anything lower, such as 3,
            // lights rare1; all three are cleared first.
            if (result.masterObject.rarity >= 5)
            {
                rare3.enabled = true;
            }
            else if (result.masterObject.rarity >= 4)
            {
                rare2.enabled = true;
            }
            else
            {
                rare1.enabled = true;
            }
        }


        public void InitWeapon(Noraneco.GameData.Gacha.Result result, Action<int> onWeaponDetail)
        {
            icon.InitializeWeaponMode(result.masterWeapon.id);
            icon.button.onUpAction = () =>
            {
                if (onWeaponDetail != null)
                {
                    onWeaponDetail(result.masterWeapon.id);
                }
            };

            // The label is the weapon's own name, unlike the duplicate character path, and the sub
            // icon and arrow are hidden unconditionally.
            itemName.text = Noraneco.Master.MasterText.Localize(result.masterWeapon.name);
            iconSub.gameObject.SetActive(false);
            arrow.gameObject.SetActive(false);

            //新規武器="NEW"
            if (result.isNew)
            {
                icon.ShowNewIcon();
                newBadge.gameObject.SetActive(true);
            }
            else
            {
                newBadge.gameObject.SetActive(false);
            }

            // レアリティ
            rare3.enabled = false;
            rare2.enabled = false;
            rare1.enabled = false;
            if (result.masterWeapon.rarity >= 5)
            {
                rare3.enabled = true;
            }
            else if (result.masterWeapon.rarity >= 4)
            {
                rare2.enabled = true;
            }
            else
            {
                rare1.enabled = true;
            }
        }
    }
}
