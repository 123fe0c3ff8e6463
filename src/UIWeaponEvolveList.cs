/*
 * Defines the row data for the weapon evolve list and the list that draws it. Each row holds a
 * weapon, an evolve flag and up to three required materials, each with an item id, a required
 * quantity and the amount owned. InitializeListNode wires the weapon icon's taps to the list node
 * and turns off taps on the material icons. UpdateListNode draws the weapon, greys it out when it
 * cannot evolve, and fills each material slot. Rows sort by the weapon alone.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {
public class UIWeaponEvolveListData
{
    public IWeapon weapon;

    /// <summary>
    /// Material slots 1 to 3 are parallel: the itemId, quantity and possession fields with the same
    /// number describe one material.
    /// </summary>
    public int masterItemId1 = 0;
    public int masterItemId2 = 0;
    public int masterItemId3 = 0;

    public int quantity1 = 0;
    public int quantity2 = 0;
    public int quantity3 = 0;

    public int possession1 = 0;
    public int possession2 = 0;
    public int possession3 = 0;

    public bool canEvolve = false;
    public bool levelShortage = false;
}

/// <summary>
/// 武器エボルブリスト
/// </summary>
public class UIWeaponEvolveList : UIInfinityList<UIWeaponEvolveListData, UIWeaponEvolveListNode, WeaponSortType>
{
	protected override void InitializeListNode (ListNode listNode)
	{
        CommonIconWidget commonIcon = listNode.node.weaponIcon;
        if (commonIcon == null) return;
        
        // Only the weapon icon forwards taps; a node without one is left unwired here, and
        // UpdateListNode skips it too.
        commonIcon.button.onUpAction = listNode.onUpAction;
        commonIcon.button.onPressAction = listNode.onPressAction;
        commonIcon.button.buttonIntervalDuration = 0.1f;

        listNode.node.material1.DisableTap();
        listNode.node.material2.DisableTap();
        listNode.node.material3.DisableTap();
    }

	protected override void UpdateListNode (ListNode listNode, UIWeaponEvolveListData data)
	{
        CommonIconWidget commonIcon = listNode.node.weaponIcon;
        if (commonIcon == null) return;

        commonIcon.InitializeWeaponMode(data.weapon);

        // A weapon that cannot evolve is still shown, just disabled.
        if (data.canEvolve == true)
        {
            commonIcon.Enable();
        }
        else
        {
            commonIcon.Disable();
        }

        // A slot appears only when both its item id and its quantity are positive; otherwise its
        // icon and count are hidden, so unused slots stay at 0.
        if (data.masterItemId1 > 0 && data.quantity1 > 0)
        {
            listNode.node.material1.InitializeItemMode(data.masterItemId1);
            listNode.node.material1.SetVisible(true);
            listNode.node.materialNum1.enabled = true;

            var num1 = data.possession1.ToString();
            // Shows owned over required, and a shortfall colors the owned count: possession 2 and
            // quantity 5 give a colored 2 followed by /5, while 7 and 5 give a plain 7/5.
            if (data.quantity1 > data.possession1)
            {
                num1 = UIUtility.AddColorTag(num1, UIUtility.NegativeColor);
            }
            listNode.node.materialNum1.text = string.Format("{0}/{1}", num1, data.quantity1);
        }
        else
        {
            listNode.node.material1.SetVisible(false);
            listNode.node.materialNum1.enabled = false;
        }

        if (data.masterItemId2 > 0 && data.quantity2 > 0)
        {
            listNode.node.material2.InitializeItemMode(data.masterItemId2);
            listNode.node.material2.SetVisible(true);
            listNode.node.materialNum2.enabled = true;

            var num2 = data.possession2.ToString();
            if (data.quantity2 > data.possession2)
            {
                num2 = UIUtility.AddColorTag(num2, UIUtility.NegativeColor);
            }
            listNode.node.materialNum2.text = string.Format("{0}/{1}", num2, data.quantity2);
        }
        else
        {
            listNode.node.material2.SetVisible(false);
            listNode.node.materialNum2.enabled = false;
        }

        if (data.masterItemId3 > 0 && data.quantity3 > 0)
        {
            listNode.node.material3.InitializeItemMode(data.masterItemId3);
            listNode.node.material3.SetVisible(true);
            listNode.node.materialNum3.enabled = true;

            var num3 = data.possession3.ToString();
            if (data.quantity3 > data.possession3)
            {
                num3 = UIUtility.AddColorTag(num3, UIUtility.NegativeColor);
            }
            listNode.node.materialNum3.text = string.Format("{0}/{1}", num3, data.quantity3);
        }
        else
        {
            listNode.node.material3.SetVisible(false);
            listNode.node.materialNum3.enabled = false;
        }
	}

	protected override int GetSortKey (UIWeaponEvolveListData data, WeaponSortType sortKey)
	{
        return UISortMenuUtility.GetWeaponSortKey(data.weapon, sortKey);
	}
}

}
