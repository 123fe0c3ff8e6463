/*
 * Scrolling list of character icons for the upgrade screen, built on UIInfinityList with
 * CharaSortType as its sort key. InitializeListNode links the icon button to the node's press and
 * release actions. UpdateListNode redraws the icon for the node's character and labels it with the
 * stat the list is currently sorted by. GetSortKey leaves the ordering to UISortMenuUtility.
 */
namespace Jalsato.Service.Noraneco
{
	using GameData;

	using UnityEngine;

	public class UICharaUpgradeListData
	{
		public ICharacter chara;
		public bool organized;
	}

	// SortKeyの型を外で定義して参照するのも微妙だけど、うまい方法を思いつかないので仕方ないか
	public class UICharaUpgradeIconList : UIInfinityList<UICharaUpgradeListData, CommonIconWidget, CharaSortType>
	{
		protected override void InitializeListNode(ListNode node)
		{
			CommonIconWidget iconWidget = node.node;

			// A node without an icon widget is left untouched.
			if (iconWidget == null)
			{
				return;
			}

			iconWidget.button.onUpAction = node.onUpAction;
			iconWidget.button.onPressAction = node.onPressAction;
		}

		protected override void UpdateListNode(ListNode node, UICharaUpgradeListData data)
		{
			ICharacter chara = node.data.chara;
			CommonIconWidget iconWidget = node.node;

			if (iconWidget == null)
			{
				return;
			}

			iconWidget.InitializeCharacterMode(chara);
			iconWidget.ShowRarity(chara.masterObject.rarity);

			// The label follows sortType, so the shown value matches the current order. For
			// example, sorting by Attack shows chara.attack, and any sort type without a case here
			// shows the level and its maximum.
			switch (sortType)
			{
			case CharaSortType.Cost:
				iconWidget.ShowNumberLabel(chara.masterObject.cost);
				break;

			case CharaSortType.Hp:
				iconWidget.ShowNumberLabel(chara.hp);
				break;

			case CharaSortType.Attack:
				iconWidget.ShowNumberLabel(chara.attack);
				break;

			case CharaSortType.Defense:
				iconWidget.ShowNumberLabel(chara.defense);
				break;

			case CharaSortType.SpCharge:
				iconWidget.ShowNumberLabel(chara.spCharge);
				break;

			case CharaSortType.Critical:
				iconWidget.ShowNumberLabel(chara.critical);
				break;

			case CharaSortType.SkillNum:
				// The count is the number of passive skills on the master data of the character's
				// weapon.
				int skillNum = chara.weapon.masterWeapon.GetMasterPassiveSkills().Count;
				iconWidget.ShowNumberLabel(skillNum);
				break;

			default:
				iconWidget.ShowLevel(chara.level, chara.GetLevelMax());
				break;
			}
		}

		override protected int GetSortKey(UICharaUpgradeListData data, CharaSortType sortKey)
		{
			return UISortMenuUtility.GetCharacterSortKey(data.chara, sortKey);
		}
	}
}
