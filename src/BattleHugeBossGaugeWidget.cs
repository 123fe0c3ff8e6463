using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Holds references only; the gauge is driven from outside this class.
	/// </summary>
	public class BattleHugeBossGaugeWidget : Widget
	{
		/// <summary>
		/// 大型Boss HPゲージ画像(mask content)
		/// </summary>
		public UIImage hpGaugeBar;

		/// <summary>
		/// 大型Boss HPゲージ
		/// </summary>
		public UIGauge hpGauge;

		/// <summary>
		/// 大型Boss アイコン
		/// </summary>
		public UIImage boss;
	}
}
