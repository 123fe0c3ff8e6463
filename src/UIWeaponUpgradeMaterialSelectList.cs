/*
 * Draws the list for picking upgrade materials. Each row's icon forwards taps to the list node
 * with the press sound turned off. UpdateListNode draws the weapon with a label chosen by the sort
 * type: attack, passive skill count, or level against max level.
 */
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// 武器強化素材選択リスト
/// </summary>
public class UIWeaponUpgradeMaterialSelectList : UIInfinityList<IWeapon, UIWeaponUpgradeMaterialSelectListNode, WeaponSortType>
{
	protected override void InitializeListNode (ListNode listNode)
	{
		listNode.node.icon.button.onUpAction = listNode.onUpAction;
		listNode.node.icon.button.onPressAction = listNode.onPressAction;
        // Only this list turns off the press sound on its icons.
        listNode.node.icon.button.shouldSoundOnPress = false;
        listNode.node.icon.button.buttonIntervalDuration = 0.1f;
	}
	protected override void UpdateListNode (ListNode listNode, IWeapon weapon)
	{
		listNode.node.icon.InitializeWeaponMode(weapon);

		switch(sortType)
		{
			case WeaponSortType.Attack:
				listNode.node.icon.ShowNumberLabel(weapon.attack);
				break;
			
			case WeaponSortType.SkillNum:
                var skillNum = weapon.masterWeapon.GetMasterPassiveSkills().Count;
				listNode.node.icon.ShowNumberLabel(skillNum);
				break;
			
			default:
				listNode.node.icon.ShowLevel(weapon.level, weapon.masterWeapon.maxLevel);
				break;
		}
	}

	protected override int GetSortKey (IWeapon weapon, WeaponSortType sortKey)
	{
		return UISortMenuUtility.GetWeaponSortKey(weapon, sortKey);
	}
}

}
