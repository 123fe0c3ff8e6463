/*
 * Holds the skillName and skillDescription texts for one skill list row.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	using UnityEngine;

	using UI = UnityEngine.UI;

	public class UICharaUpgradeSkillListItem : MonoBehaviour
	{
		public UIText skillName;
		public UIText skillDescription;
	}
}
