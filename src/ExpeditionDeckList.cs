/*
 * Drives a scrolling list of expedition deck slots. The list base calls InitializeListData,
 * InitializeListNode, UpdateListNode and GetSortKey on it. An entry whose character is null stands
 * for a "remove" slot rather than a character. For each row, UpdateListNode either shows the
 * remove button or shows a character icon with an HP gauge and a stat label that follows the
 * current sortType.
 */
using UnityEngine;

using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
public class UIExpeditionListData{
	public Character character;
	public bool enabled;
	public bool orgnaized;

	/// <summary>
	/// The enabled and orgnaized flags are left at false here; only the character is set.
	/// </summary>
	public UIExpeditionListData(Character chara){
		character = chara;
	}
}

public class UIExpeditionDeckList : UIInfinityList<UIExpeditionListData, UIExpeditionDeckListNode, CharaSortType>{
	private enum SortGroup{ Icon = 0, Remove = 1 }

	/// <summary>
	/// Tags each entry with a group: an entry with no character gets Remove (1), and any other
	/// entry gets Icon (0).
	/// </summary>
	protected override void InitializeListData(ListData data){
		if(data.data.character == null)
			data.sortGroup = (int)SortGroup.Remove;
		else
			data.sortGroup = (int)SortGroup.Icon;
	}

	/// <summary>
	/// Returns before any wiring if the node has no icon, so in that case the remove button is not
	/// hooked up either. Otherwise the remove button and the icon share the node's up action, and
	/// only the icon gets the press action.
	/// </summary>
	protected override void InitializeListNode(ListNode node)
	{
		var iconNode = node.node.icon;
		if(iconNode == null) return;
		
		node.node.removeButton.onUpAction = node.onUpAction;
		
		iconNode.button.onUpAction = node.onUpAction;
		iconNode.button.onPressAction = node.onPressAction;
	}
	
	protected override void UpdateListNode(ListNode node, UIExpeditionListData data){
		// A null character makes this row the remove slot: the remove button is turned on, and the
		// icon and HP gauge are hidden.
		if(data.character == null)
		{
			node.node.removeButton.image.enabled = true;
			node.node.removeButton.enabled = true;
			node.node.removeButtonLabel.enabled = true;
			
			node.node.icon.SetVisible(false);
			node.node.hpGauge.gameObject.SetActive(false);
		}
		else
		{
			var character = data.character;
			var icon = node.node.icon;
			
			node.node.removeButton.image.enabled = false;
			node.node.removeButton.enabled = false;
			node.node.removeButtonLabel.enabled = false;
			
			icon.SetVisible(true);
			icon.InitializeCharacterMode( character.masterObject.id, true );
			icon.ShowRarity(character.masterObject.rarity);
			node.node.hpGauge.gameObject.SetActive(true);

			// A character at 0 HP or below is greyed out, cannot be tapped, and shows an empty
			// gauge.
			if(character.hp > 0)
			{
				icon.Enable();
				icon.EnableTap();
			
				// Guards the division. With hp 30 and hpMax 120 the gauge reads 0.25; with hpMax 0
				// it reads 0. The colour is only set to green on the ratio path.
				if(character.hpMax > 0)
				{
					node.node.hpGauge.value = (float)character.hp / character.hpMax;
					node.node.hpGauge.targetGraphic.color = Color.green;
				}
				else
				{
					node.node.hpGauge.value = 0;
				}
			}
			else
			{
				icon.Disable();
				icon.DisableTap();
				node.node.hpGauge.value = 0;
			}

			// The label shows the stat being sorted on. Level has no case of its own, so it falls
			// to the default, which shows the level against the enhancement level cap.
			switch(sortType)
			{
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
				case CharaSortType.SkillNum:
					icon.ShowNumberLabel( character.masterPassiveSkillIds.Count );
					break;
				default:
					icon.ShowLevel(character.level, character.masterObject.GetCharacterEnhancement().GetLevelMax() );
					break;
			}
		}
	}
	
	protected override int GetSortKey(UIExpeditionListData data, CharaSortType sortKey)
	{
		// Remove slots get key 0; characters take their key from the expedition-specific helper.
		if(data.character == null)
		{
			return 0;
		}

		return UISortMenuUtility.GetExpeditionCharaSortKey(data.character, sortKey);
	}
}

public class UIExpeditionDeckListNode : MonoBehaviour {
	public CommonIconWidget icon;
	public UIButton removeButton;
	public UIText removeButtonLabel;
	public UIGauge hpGauge;
}
}
