/*
 * Draws the list of weapons to upgrade. Each row's icon forwards taps to the list node.
 * UpdateListNode draws the weapon, the owner's portrait and an equipped mark, with a number label
 * chosen by the current sort type. Rows sort by a key from the weapon and the sort type.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// 武器強化リスト
/// </summary>
public class UIWeaponUpgradeList : UIInfinityList<IWeapon, UIWeaponUpgradeListNode, WeaponSortType>
{
    protected override void InitializeListNode (ListNode listNode)
	{
		CommonIconWidget commonIcon = listNode.node.icon;
		if (commonIcon == null) return;

		commonIcon.button.onUpAction = listNode.onUpAction;
		commonIcon.button.onPressAction = listNode.onPressAction;
        commonIcon.button.buttonIntervalDuration = 0.1f;
	}
	/// <summary>
	/// A weapon-upgrade twin of UIWeaponIconList, except that a null weapon is logged before
	/// returning early.
	/// </summary>
	protected override void UpdateListNode (ListNode listNode, IWeapon weapon)
	{
		CommonIconWidget commonIcon = listNode.node.icon;
		if (commonIcon == null) return;
		
        // A null entry logs the list node as an error, hides the portrait and returns before the
        // icon label and equipped mark are touched, so those keep what they showed before.
        if (weapon != null)
        {
            commonIcon.InitializeWeaponMode(weapon);
            if (weapon.my.GetOwner() != null)
            {
                // The owner's asset name chooses both the icon bundle and the image name.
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
        }
        else
        {
            Debug.LogError(listNode);
            listNode.node.charaTumbnail.enabled = false;
            return;
        }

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

        // Ownership drives both the portrait above and the equipped mark, so a weapon without an
        // owner shows neither.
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
