/*
 * Holds references for two parallel groups, skill and status, each with an on image and label, a
 * switch button and label, a batch mark and a badge.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaUpgradeSwitchButtonWidget : Widget
	{
		public RectTransform frame;

		public UIText onSkillLabel;

		public UIImage onSkill;

		public UIText switchSkillLabel;

		public UIButton switchSkill;

		public UIText batchSkillMark;

		public UIImage badgeSkill;

		public UIText onStatusLabel;

		public UIImage onStatus;

		public UIText switchStatusLabel;

		public UIButton switchStatus;

		public UIText batchStatusMark;

		public UIImage badgeStatus;
	}
}
