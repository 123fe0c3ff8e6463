/*
 * Drives an infinitely scrolling character icon list in which a null character stands for a remove
 * entry. Each data item is tagged with a sort group, and each node's buttons are wired to the
 * list's callbacks. Each refresh shows either the remove button or the character icon, with a
 * label chosen by the current sort type.
 */
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class UICharaIconList : UIInfinityList<UICharaIconListData, UICharaIconListNode, CharaSortType>
	{
		private enum SortGroup
		{
			Icon,
			Remove
		}

		/// <summary>
		/// Remove entries get group 1 and character entries group 0, matching the SortGroup values
		/// Remove and Icon.
		/// </summary>
		protected override void InitializeListData(ListData data)
		{
			if (data.data.character == null)
			{
				data.sortGroup = 1;
			}
			else
			{
				data.sortGroup = 0;
			}
		}

		/// <summary>
		/// The remove button and the icon share the node's up handler; a node without an icon is
		/// left unwired.
		/// </summary>
		protected override void InitializeListNode(ListNode node)
		{
			CommonIconWidget icon = node.node.icon;
			if (!(icon == null))
			{
				node.node.removeButton.onUpAction = node.onUpAction;
				icon.button.onUpAction = node.onUpAction;
				icon.button.onPressAction = node.onPressAction;
			}
		}

		protected override void UpdateListNode(ListNode node, UICharaIconListData data)
		{
			UICharaIconListNode charaIconNode = node.node;
			// A remove entry shows the button and its label, hides the icon, and returns before
			// any character data is read.
			if (data.character == null)
			{
				charaIconNode.removeButton.image.enabled = true;
				charaIconNode.removeButton.enabled = true;
				charaIconNode.removeButtonLabel.enabled = true;
				charaIconNode.icon.SetVisible(false);
				return;
			}
			ICharacter character = data.character;
			CommonIconWidget icon = node.node.icon;
			charaIconNode.removeButton.image.enabled = false;
			charaIconNode.removeButton.enabled = false;
			charaIconNode.removeButtonLabel.enabled = false;
			icon.SetVisible(true);
			icon.Enable();
			icon.EnableTap();
			icon.InitializeCharacterMode(character);
			icon.ShowRarity(character.masterObject.rarity);
			// The label shows the stat being sorted by: sorting by Attack shows the character's
			// attack, and any unlisted sort type shows the level against its maximum.
			switch (sortType)
			{
			case CharaSortType.Cost:
				icon.ShowNumberLabel(character.masterObject.cost);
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
			case CharaSortType.SkillNum:
			{
				IEnumerable<Master.PassiveSkill.Element> masterPassiveSkills = character.my.GetMasterPassiveSkills();
				int num = 0;
				// Counts only non-null passive skill entries.
				foreach (Master.PassiveSkill.Element item in masterPassiveSkills)
				{
					if (item != null)
					{
						num++;
					}
				}
				icon.ShowNumberLabel(num);
				break;
			}
			default:
				icon.ShowLevel(character.level, character.GetLevelMax());
				break;
			}
		}

		protected override int GetSortKey(UICharaIconListData data, CharaSortType sortKey)
		{
			ICharacter character = data.character;
			// Remove entries get sort key 0.
			if (character == null)
			{
				return 0;
			}
			return UISortMenuUtility.GetCharacterSortKey(character, sortKey);
		}
	}
}
