namespace Jalsato.Service.Noraneco {

	using UnityEngine;
	using UnityEngine.UI;
	using Jalsato.Service.Common;
	
	/// <summary>
	/// BattleSubBossGaugeWidget.
	/// </summary>
	public class BattleSubBossGaugeWidget : Widget {

		/// <summary>
		/// サブゲージバー
		/// </summary>
		public UIImage hpGaugeBar;

		/// <summary>
		/// サブゲージ
		/// </summary>
		public UIGauge hpGauge;

		/// <summary>
		/// サブゲージバー
		/// </summary>
		public UIImage spGaugeBar;

		/// <summary>
		/// サブゲージ
		/// </summary>
		public UIGauge spGauge;
	}
}
