/*
 * Lists team characters through the ICharacter interface inside the same infinity-list framework.
 * Each row wires its icon buttons, draws the character icon and shows a number that follows
 * sortType; sorting keys come from the general character sort helper.
 */
using UnityEngine;

using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
public class UIExpeditionTeamListData{
	public ICharacter chara;
}

public class UIExpeditionTeamList : UIInfinityList<UIExpeditionTeamListData, UIExpeditionTeamListNode, CharaSortType>{
	protected override void InitializeListNode(ListNode listNode)
	{
		// No null check here, so every node must have an icon assigned. Repeat taps are throttled
		// to a 0.1 second interval.
		listNode.node.icon.button.onUpAction = listNode.onUpAction;
		listNode.node.icon.button.onPressAction = listNode.onPressAction;
		listNode.node.icon.button.buttonIntervalDuration = 0.1f;
	}
	
	protected override void UpdateListNode(ListNode node, UIExpeditionTeamListData data){
		var icon = node.node.icon;
		var character = data.chara;
		icon.InitializeCharacterMode(data.chara);

		switch(sortType)
		{
			case CharaSortType.Level:
				icon.ShowLevel(character.level, character.GetLevelMax() );
				break;
			case CharaSortType.Hp:
				icon.ShowNumberLabel(character.hp);
				break;
			case CharaSortType.Attack:
				icon.ShowNumberLabel(character.attack);
				break;
			case CharaSortType.Defense:
				icon.ShowNumberLabel(character.defense);
				break;
			case CharaSortType.SpCharge:
				icon.ShowNumberLabel(character.spCharge);
				break;
			case CharaSortType.Critical:
				icon.ShowNumberLabel(character.critical);
				break;
			// The skill count here is the number of passive skills on the equipped weapon's master
			// data, whereas the deck list counts the character's own passive skill ids.
			case CharaSortType.SkillNum:
				int cnt = character.weapon.masterWeapon.GetMasterPassiveSkills().Count;
				
				icon.ShowNumberLabel( cnt );
				break;
			// Same output as the Level case.
			default:
				icon.ShowLevel(character.level, character.GetLevelMax() );
				break;
		}
	}
	
	protected override int GetSortKey(UIExpeditionTeamListData data, CharaSortType sortKey)
	{
		return UISortMenuUtility.GetCharacterSortKey(data.chara, sortKey);
	}
}

public class UIExpeditionTeamListNode : MonoBehaviour {
	public CommonIconWidget icon;
	/// <summary>
	/// The number, selected and mask fields are not touched by this list.
	/// </summary>
	public UIText number;
	public UIImage selected;
	public UIImage mask;
}

}
