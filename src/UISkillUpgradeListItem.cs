/*
 * Holds text fields for a skill's name and description before and after an upgrade.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UISkillUpgradeListItem : MonoBehaviour
	{
		public UIText skillNameBefore;

		public UIText skillDescriptionBefore;

		public UIText skillNameAfter;

		public UIText skillDescriptionAfter;
	}
}
