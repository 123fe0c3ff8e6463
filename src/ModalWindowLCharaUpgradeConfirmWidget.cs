using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Confirms a status level-up: the materials and sc that raising the character to the chosen
    /// levels consumes.
    /// </summary>
    public class ModalWindowLCharaUpgradeConfirmWidget : Widget
    {
        public UIText requireScValue;
        public CommonButtonWidget yes;
        public CommonButtonWidget no;

        public UICharaUpgradeMaterialIcon[] items;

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
        /// The levels are the targets of the upgrade, as CanLevelUp takes them.
        /// </summary>
        public void Init(ICharacter character, int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
        {
            Dictionary<int, int> materials = character.my.GetRequiredMaterialsToLevelUp(attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);
            int num = 0;
            foreach (KeyValuePair<int, int> material in materials)
            {
                // Materials beyond the number of item slots are not shown.
                if (num >= items.Length)
                {
                    break;
                }
                UICharaUpgradeMaterialIcon item = items[num];
                item.icon.InitializeItemMode(material.Key);
                item.icon.DisableTap();
                item.gameObject.SetActive(true);
                int quantity = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(material.Key).quantity;
                item.quantity.text = UIUtility.GetQuantityFormatString(quantity, material.Value);
                num++;
            }
            // Unused slots are hidden so icons from an earlier call do not show.
            for (int i = num; i < items.Length; i++)
            {
                items[i].gameObject.SetActive(false);
            }

            requireScValue.text = character.my.GetRequiredScToLevelUp(attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel).ToString("N0");
        }
    }
}
