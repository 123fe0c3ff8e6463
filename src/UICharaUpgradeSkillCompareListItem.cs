/*
 * Holds two UISkillDetailListNode references, skillBefore and skillAfter, for one row.
 */
namespace Jalsato.Service.Noraneco
{
	using UnityEngine;

	public class UICharaUpgradeSkillCompareListItem : MonoBehaviour
	{
		public UISkillDetailListNode skillBefore;
		public UISkillDetailListNode skillAfter;
	}
}
