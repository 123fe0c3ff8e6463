/*
 * Holds references to an enemy's HP gauge and its bar image.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class BattleEnemyGaugeWidget : Widget
	{
		public UIImage hpGaugeBar;
		public UIGauge hpGauge;
	}
}
