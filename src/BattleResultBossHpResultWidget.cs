/*
 * Fills the boss HP result labels and gauge, then tweens a value from bossHp to bossMaxHp over one
 * second, writing each step to both labels. The result parameter is not read, and with both values
 * at 100 the labels stay at 100 throughout.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class BattleResultBossHpResultWidget : Widget
    {
        public RectTransform bossHpWindow;
        public UIImage bossHpGaugeBar;
        public UIText bossHpRestValue;
        public UIGauge bossHpGauge;
        public UIText bossHpValue;
        public UIText bossMaxHpValue;
        public UIText bossHpSeparateLabel;
        public UIImage bossHp;

        public void Initialize(BattleScene.ServerResult result)
        {
            int bossHp = 100;
            int bossMaxHp = 100;

            bossHpRestValue.text = bossHp.ToString();
            bossHpValue.text = bossHp.ToString();

            bossHpGauge.interactable = false;

            bossHpGauge.minValue = 0;
            bossHpGauge.value = bossHp;
        
            var tweenDescr = LeanTween.value(gameObject, (float)bossHp, bossMaxHp, 1.0f);
            // UpdateBossHp receives the tweened value on every step of the tween.
            tweenDescr.setOnUpdate(this.UpdateBossHp);

        }

        void UpdateBossHp(float hp)
        {
            // The cast truncates toward zero, so a tweened 99.7 shows as 99.
            int i = (int)hp;
            Debug.LogError(i);
            bossHpRestValue.text = i.ToString();
            bossHpValue.text = i.ToString();
        }
    }
}
