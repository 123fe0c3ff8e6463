/*
 * Animates experience gained after a battle: a gain counter, and a contribution gauge that fills
 * range by range with a rank-up popup at each range end. Initialize sets currentRank before
 * GetExpToNextLevel, which reads it to build rankUpList, one min and max pair per rank reached.
 * StartGauge tweens the gauge and sends each update to setContributionGauge. On reaching a range
 * max, that callback advances contribIndex and currentRank and starts the next range's tween.
 */
using Jalsato.Service.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
  public class BattleResultExpResultWidget : Widget
  {
    public RectTransform rankWindow;
    public UIImage expGaugeBar;
    public UIText expValue;
    public UIText rankValue;
    public UIGauge contributionGauge;
    public UIText contributionGainValue;
    public UIImage contributionGain;
    public UIImage levelUp;
    public UIText moneyGainValue;
    public UIImage moneyGain;
    private int currentContribExp;
    private int requiredContribExp;
    private LTDescr currentGaugeTween;
    /// <summary>
    /// Each entry holds a rank's required experience as x and the next rank's as y.
    /// </summary>
    private List<Vector2> rankUpList = new List<Vector2>();
    /// <summary>
    /// Index into rankUpList of the range the gauge is currently showing.
    /// </summary>
    private int contribIndex;
    private int currentRank;

    private void Start()
    {
      moneyGainValue.text = "0";
      contributionGainValue.text = "0";
      expValue.text = "0";
      contributionGauge.value = 0.0f;
      levelUp.gameObject.SetActive(false);
    }

    private void setMoneyAmount(float moneyAmount) => moneyGainValue.text = string.Format("{0:f0}", (object) moneyAmount);

    private void setContributionAmount(float contributionAmount) => contributionGainValue.text = string.Format("{0:f0}", (object) contributionAmount);

    public void setContributionGauge(float contributionAmount)
    {
      contributionGauge.value = contributionAmount;
      // Shows experience left to the range max; for example, max 200 and value 150 give 50.
      expValue.text = (rankUpList[contribIndex].y - contributionAmount).ToString();
      if (contributionAmount != (double) rankUpList[contribIndex].y)
        return;
      // Advances to the next range; GetExpToNextLevel adds a range for every max at or below expAfter,
      // so the next entry exists whenever this max was reached.
      ++contribIndex;
      ++currentRank;
      contributionGauge.minValue = rankUpList[contribIndex].x;
      contributionGauge.maxValue = rankUpList[contribIndex].y;
      contributionGauge.value = rankUpList[contribIndex].x;
      rankValue.text = currentRank.ToString();
      levelUp.gameObject.SetActive(true);
      // Resets the popup below its target so each rank-up replays the rise to -60.
      levelUp.transform.localPosition = new Vector3(700f, -100f, 0.0f);
      LeanTween.moveLocalY(levelUp.gameObject, -60f, 0.3f);
      // Fills the new range up to its max, or only to expAfter if that falls inside it. Example:
      // ranges (100,200) and (200,350) with expAfter 250 make this tween run from 200 to 250.
      StartGauge(rankUpList[contribIndex].x, requiredContribExp >= (double) rankUpList[contribIndex].y ? rankUpList[contribIndex].y : (float) requiredContribExp);
      expValue.text = rankUpList[contribIndex].y.ToString();
    }

    public void StartGauge(float to, float from)
    {
      if (currentGaugeTween != null)
      {
        // This is also reached from inside setContributionGauge, so the running tween is stopped
        // before the next range's tween replaces it.
        LeanTween.cancel(currentGaugeTween.id);
        currentGaugeTween.reset();
      }
      // Tweens from the first argument to the second over 0.5 seconds.
      currentGaugeTween = LeanTween.value(gameObject, to, from, 0.5f).setOnUpdate(setContributionGauge);
    }

    public void Initialize(BattleScene.PlayerData playerData, int customRank)
    {
      currentContribExp = playerData.expBefore;
      requiredContribExp = playerData.expAfter;
      // Must be set before GetExpToNextLevel, which builds the ranges from currentRank.
      currentRank = customRank;
      GetExpToNextLevel(currentContribExp, requiredContribExp);
      rankValue.text = currentRank.ToString();
      contributionGauge.minValue = rankUpList[contribIndex].x;
      contributionGauge.maxValue = rankUpList[contribIndex].y;
      contributionGauge.value = (currentContribExp - rankUpList[contribIndex].x) / (rankUpList[contribIndex].y - rankUpList[contribIndex].x);
      levelUp.gameObject.SetActive(false);
      LeanTween.value(gameObject, 0.0f, (float) (playerData.expAfter - playerData.expBefore), 2f).setOnUpdate(setContributionAmount);
      // With a single range no rank is gained, so the gauge fills only to expAfter.
      if (rankUpList.Count == 1)
        StartGauge(rankUpList[contribIndex].x, requiredContribExp);
      else
        StartGauge(rankUpList[contribIndex].x, rankUpList[contribIndex].y);
    }

    public void Initialize(BattleScene.PlayerData playerData)
    {
      currentContribExp = playerData.expBefore;
      requiredContribExp = playerData.expAfter;
      // Same steps as the overload above, with the rank read from the player in GameDataManager.
      currentRank = GameDataManager.Instance.player.rank;
      GetExpToNextLevel(currentContribExp, requiredContribExp);
      rankValue.text = currentRank.ToString();
      contributionGauge.minValue = rankUpList[contribIndex].x;
      contributionGauge.maxValue = rankUpList[contribIndex].y;
      contributionGauge.value = (currentContribExp - rankUpList[contribIndex].x) / (rankUpList[contribIndex].y - rankUpList[contribIndex].x);
      levelUp.gameObject.SetActive(false);
      LeanTween.value(gameObject, 0.0f, (float) (playerData.expAfter - playerData.expBefore), 2f).setOnUpdate(setContributionAmount);
      if (rankUpList.Count == 1)
        StartGauge(rankUpList[contribIndex].x, requiredContribExp);
      else
        StartGauge(rankUpList[contribIndex].x, rankUpList[contribIndex].y);
    }

    private Vector2 GetRequiredContributionMinMax(float currentRank)
    {
      // Returns the required experience for this rank and the next as min and max.
      int requiredExpToRank1 = GameDataManager.Instance.player.GetRequiredExpToRank((int) currentRank);
      int requiredExpToRank = GameDataManager.Instance.player.GetRequiredExpToRank((int) currentRank + 1);
      return new Vector2(requiredExpToRank1, requiredExpToRank);
    }

    /// <summary>
    /// Adds the current rank's range, then one more for each rank whose max is still at or below
    /// expAfter; the first argument is unused.
    /// </summary>
    public void GetExpToNextLevel(float currentContribMin, float currentContribMax)
    {
      Vector2 contributionMinMax = GetRequiredContributionMinMax(currentRank);
      int num = 0;
      rankUpList.Add(contributionMinMax);
      // Example: requirements 100, 200 and 350 for ranks 3 to 5 with expAfter 250 add (100,200),
      // then (200,350), and stop since 250 < 350. The last range's max is always above expAfter,
      // so the final tween ends there without another rank-up.
      while (currentContribMax >= contributionMinMax.y)
      {
        ++num;
        contributionMinMax = GetRequiredContributionMinMax(currentRank + num);
        rankUpList.Add(contributionMinMax);
      }
    }
  }
}
