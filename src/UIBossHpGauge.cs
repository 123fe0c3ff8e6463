/*
 * Shows a boss HP bar and a "current/max" label. Init sets the range and stores maxHp, which
 * UpdateHp reuses for the label, so Init must run first. Both methods do nothing when bossHPGauge
 * is unassigned.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIBossHpGauge : MonoBehaviour
	{
		public UIGauge bossHPGauge;

		public UIText bossHpValue;

		private int maxHp;

		public RectTransform rectTransorm
		{
			get;
			private set;
		}

		public void Init(int currentHp, int maxHp)
		{
			if (bossHPGauge != null)
			{
				bossHPGauge.minValue = 0f;
				bossHPGauge.maxValue = maxHp;
				bossHPGauge.value = currentHp;
				this.maxHp = maxHp;
				bossHpValue.text = $"{currentHp.ToString()}/{maxHp.ToString()}";
			}
		}

		public void UpdateHp(int currentHp)
		{
			if (bossHPGauge != null)
			{
				bossHPGauge.value = currentHp;
				bossHpValue.text = $"{currentHp.ToString()}/{maxHp.ToString()}";
			}
		}
	}
}
