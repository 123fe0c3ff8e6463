/*
 * Shows the three per-unit bonus percentages and how many of three units remain, counted from bits
 * 1, 2 and 4 of the evaluation score. Initialize must run before SetRemainingStatus, because it
 * builds unitIcons.
 */
using System.Collections.Generic;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultRemainingUnitsWidget : Widget
	{
		public UIImage unitWindow;

		public UIText unitBnouses3;

		public UIImage disabler3;

		public RectTransform unit3;

		public UIText unitBnouses2;

		public UIImage disabler2;

		public RectTransform unit2;

		public UIText unitBnouses1;

		public UIImage disabler1;

		public RectTransform unit1;

		public UIText unitValue;

		public RectTransform unitsTitle;

		public UIImage unitIcon1;

		public UIImage unitIcon2;

		public UIImage unitIcon3;

		private List<UIImage> unitIcons;

		public void Initialize(BattleScene.EvaluationData masterData)
		{
			// The order is 3, 2, 1, so icons are grayed starting from unitIcon3.
			this.unitIcons = new List<UIImage>
			{
				this.unitIcon3,
				this.unitIcon2,
				this.unitIcon1
			};
			// bonus must have at least three entries.
			this.unitBnouses1.text = string.Format("+{0}%", masterData.bonus[0]);
			this.unitBnouses2.text = string.Format("+{0}%", masterData.bonus[1]);
			this.unitBnouses3.text = string.Format("+{0}%", masterData.bonus[2]);
			this.disabler1.gameObject.SetActive(false);
			this.disabler2.gameObject.SetActive(false);
			this.disabler3.gameObject.SetActive(false);
			this.SetRemainingStatus(masterData.score);
		}

		/// <summary>
		/// Counts the set bits among the low three and ignores the higher bits. For example, 5
		/// (binary 101) gives 2, so only unitIcon3 is grayed and the value reads "2". Nothing here
		/// restores an icon's color.
		/// </summary>
		public void SetRemainingStatus(int unitStatus)
		{
			int num = 0;
			if ((unitStatus & 1) != 0)
			{
				num++;
			}
			if ((unitStatus & 2) != 0)
			{
				num++;
			}
			if ((unitStatus & 4) != 0)
			{
				num++;
			}
			for (int i = 0; i < this.unitIcons.Count - num; i++)
			{
				this.unitIcons[i].color = UIUtility.OpaqueDisabledColor;
			}
			this.unitValue.text = string.Format("{0}", num);
		}
	}
}
