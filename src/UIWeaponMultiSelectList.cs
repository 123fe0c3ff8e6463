/*
 * Draws a weapon list used for multiple selection. Each row's icon forwards taps to the list node.
 * UpdateListNode draws the weapon with a label that follows the sort type: attack, passive skill
 * count, or level by default. Rows show no owner portrait or equipped mark.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// 武器マルチ選択リスト
/// </summary>
public class UIWeaponMultiSelectList : UIInfinityList<IWeapon, UIWeaponMultiSelectListNode, WeaponSortType>
{
	protected override void InitializeListNode (ListNode listNode)
	{
		listNode.node.icon.button.onUpAction = listNode.onUpAction;
		listNode.node.icon.button.onPressAction = listNode.onPressAction;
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
