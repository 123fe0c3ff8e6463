/*
 * Holds references to a boss's HP and SP gauges and its image, with no logic of its own.
 */
namespace Jalsato.Service.Noraneco
{
    public class BattleBossGaugeWidget : Common.Widget
    {
        public Common.UIImage hpGaugeBar;
        public Common.UIGauge hpGauge;
        public Common.UIImage spGaugeBar;
        public Common.UIGauge spGauge;
        public Common.UIImage boss;
    }
}
