/*
 * Draws the general weapon icon list. Each row shows the weapon icon, the portrait of the
 * character that owns it if there is one, and an equipped mark. The number under the icon follows
 * the list's current sort type, and rows sort by a key computed from the weapon and the sort type.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// 武器アイコンリスト
/// </summary>
public class UIWeaponIconList : UIInfinityList<IWeapon, UIWeaponIconListNode, WeaponSortType>
{
	protected override void InitializeListNode (ListNode listNode)
	{
		CommonIconWidget commonIcon = listNode.node.icon;
		if (commonIcon == null) return;

		commonIcon.button.onUpAction = listNode.onUpAction;
		commonIcon.button.onPressAction = listNode.onPressAction;
        commonIcon.button.buttonIntervalDuration = 0.1f;
	}

	protected override void UpdateListNode (ListNode listNode, IWeapon weapon)
	{
        // A null entry leaves the row as it was drawn before.
        if (weapon == null) { return; }

		CommonIconWidget commonIcon = listNode.node.icon;
		if (commonIcon == null) return;
		
		commonIcon.InitializeWeaponMode(weapon);

        if (weapon.my.GetOwner() != null)
        {
            // The owner's master object id is turned into an asset name, which selects both the
            // icon asset bundle and the image name inside it.
            var charaId = MasterObject.GetAssetName(weapon.my.GetOwner().masterObject.id);
            var iconAB = UIUtility.GetUICharacterIconAssetBundlePath(charaId);
            var iconImage = string.Format("charaIcon_{0:D3}", charaId);
            listNode.node.charaTumbnail.imageName = iconImage;
            listNode.node.charaTumbnail.LoadAssetBundleImageWithLoading(charaId.ToString(), iconAB);
            listNode.node.charaTumbnail.enabled = true;
        }
        else
        {
            listNode.node.charaTumbnail.enabled = false;
        }

		// Attack sort shows attack, skill-count sort shows the number of passive skills, and every
		// other sort shows level against max level.
		switch(sortType)
		{
			case WeaponSortType.Attack:
				commonIcon.ShowNumberLabel(weapon.attack);
				break;
			
			case WeaponSortType.SkillNum:
                var skillNum = weapon.masterWeapon.GetMasterPassiveSkills().Count;
				commonIcon.ShowNumberLabel(skillNum);
				break;
			
			default:
				commonIcon.ShowLevel(weapon.level, weapon.masterWeapon.maxLevel);
				break;
		}

        if (weapon.my.GetOwner() != null)
        {
            commonIcon.ShowEquipping();
        }
        else
        {
            commonIcon.HideEquipping();
        }
	}

	protected override int GetSortKey (IWeapon weapon, WeaponSortType sortKey)
	{
		return UISortMenuUtility.GetWeaponSortKey(weapon, sortKey);
	}
}

}
