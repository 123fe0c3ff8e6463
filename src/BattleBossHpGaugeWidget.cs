/*
 * Holds the bar image and gauge that show a boss's HP, with no logic of its own.
 */
namespace Jalsato.Service.Noraneco
{
    public class BattleBossHpGaugeWidget : Common.Widget
    {
        public Common.UIImage hpGaugeBar;
        public Common.UIGauge hpGauge;
    }
}
