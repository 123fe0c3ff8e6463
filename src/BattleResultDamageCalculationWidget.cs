/*
 * Plays the damage-result sequence: an evaluation percentage counts up, then a bonus and a total
 * damage count up and the rank badge appears. Start zeroes every readout, and Initialize writes
 * fixed values and calls SetTotalBonus(100). When the evaluation tween reaches bonusAmount,
 * setTotalBonus starts SetResultAmount, whose delayed total tween reveals overallRank on
 * completion.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
  public class BattleResultDamageCalculationWidget : Widget
  {
    public UIImage overallRank;
    public UIImage damageBg;
    public UIText totalDamageValue;
    public UIText damageBonusValue;
    public UIText baseDamageMult;
    public UIText baseDamageValue;
    public RectTransform damageNumbers;
    public UIImage rankGaugeBar;
    public UIGauge totalRankGauge;
    public RectTransform gaugeDeco;
    public UIText evaluation;
    private int bonusAmount;

    private void Start()
    {
      baseDamageValue.text = "0";
      totalRankGauge.value = 0.0f;
      evaluation.text = "0";
      damageBonusValue.text = "0";
      totalDamageValue.text = "0";
      overallRank.gameObject.SetActive(false);
    }

    public void Initialize(BattleScene.ResultData masterData)
    {
      baseDamageValue.text = "100";
      totalRankGauge.maxValue = 100f;
      totalRankGauge.minValue = 0.0f;
      bonusAmount = 100;
      overallRank.gameObject.SetActive(false);
      overallRank.Initialize();
      SetTotalBonus(100);
    }

    private void showRankBadge()
    {
      overallRank.imageName = "rankBadge";
      overallRank.Initialize();
    }

    /// <summary>
    /// Shows the bonus on top of a 100% base, so a bonus of 100 reads "200%".
    /// </summary>
    private void setBonusAmount(float bonus) => damageBonusValue.text = string.Format("{0:f0}%", (object) (bonus + 100f));

    private void setTotalAmount(float total) => totalDamageValue.text = string.Format("{0:f0}", (object) total);

    private void SetResultAmount(int bonus, int total)
    {
      LeanTween.value(gameObject, 100f, (float) bonus, 1f).setOnUpdate(setBonusAmount);
      // Starts half a second after the bonus tween; the badge is shown only after the total
      // finishes.
      LeanTween.value(gameObject, 0.0f, (float) total, 1f).setDelay(0.5f).setOnUpdate(setTotalAmount).setOnComplete((System.Action) (() => overallRank.gameObject.SetActive(true)));
    }

    private void setTotalBonus(float totalBonus)
    {
      evaluation.text = string.Format("{0:f0}%", (object) totalBonus);
      // The cast truncates, so 99.6 does not match 100; the result tweens start only once the
      // value reaches bonusAmount.
      if ((int) totalBonus != bonusAmount)
        return;
      SetResultAmount(bonusAmount, 100);
    }

    public void SetTotalBonus(int totalBonus) => LeanTween.value(gameObject, 0.0f, (float) totalBonus, 2f).setOnUpdate(setTotalBonus);
  }
}
