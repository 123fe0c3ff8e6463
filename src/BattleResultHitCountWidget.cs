/*
 * Shows a hit count counting up from zero and lights up to four bonus tiers whose hit borders the
 * count reaches. Initialize fills and dims the tier labels, then SetHitCount starts a two-second
 * counter tween. It also starts a LitIcon check every 0.2 seconds, which stops at the first border
 * not reached or after the last.
 */
using Jalsato.Service.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
  public class BattleResultHitCountWidget : Widget
  {
    public UIImage hitWindow;
    public UIText hitBonuses4;
    public UIText hitValue4;
    public RectTransform hit4;
    public UIText hitBonuses3;
    public UIText hitValue3;
    public RectTransform hit3;
    public UIText hitBonuses2;
    public UIText hitValue2;
    public RectTransform hit2;
    public UIText hitBonuses1;
    public UIText hitValue1;
    public RectTransform hit1;
    public UIText hitValue;
    public RectTransform hitTitle;
    private List<int> thresholdList;
    private int currentIndex;
    private int totalHitCount;

    public void Initialize(BattleScene.EvaluationData masterData)
    {
      // Needs at least four entries in both border and bonus for the fixed labels below.
      thresholdList = masterData.border;
      hitBonuses1.text = string.Format("+{0}%", (object) masterData.bonus[0]);
      hitBonuses2.text = string.Format("+{0}%", (object) masterData.bonus[1]);
      hitBonuses3.text = string.Format("+{0}%", (object) masterData.bonus[2]);
      hitBonuses4.text = string.Format("+{0}%", (object) masterData.bonus[3]);
      hitValue1.text = masterData.border[0].ToString();
      hitValue2.text = masterData.border[1].ToString();
      hitValue3.text = masterData.border[2].ToString();
      hitValue4.text = masterData.border[3].ToString();
      // Here the value label, not an icon, is dimmed along with the bonus.
      hitBonuses1.color = (hitValue1.color = UIUtility.OpaqueDisabledColor);
      hitBonuses2.color = (hitValue2.color = UIUtility.OpaqueDisabledColor);
      hitBonuses3.color = (hitValue3.color = UIUtility.OpaqueDisabledColor);
      hitBonuses4.color = (hitValue4.color = UIUtility.OpaqueDisabledColor);
      SetHitCount(masterData.score);
    }

    private void LitIcon()
    {
      // Unlike the clear-time check, a tier is earned when the count is at or above its border.
      // Example: borders 10, 30, 50, 80 and 42 hits light the first two, then 50 fails and the
      // repeat is cancelled.
      if (thresholdList[currentIndex] <= totalHitCount)
      {
        switch (currentIndex)
        {
          case 0:
            hitBonuses1.color = (hitValue1.color = UIUtility.EnabledColor);
            break;
          case 1:
            hitBonuses2.color = (hitValue2.color = UIUtility.EnabledColor);
            break;
          case 2:
            hitBonuses3.color = (hitValue3.color = UIUtility.EnabledColor);
            break;
          case 3:
            hitBonuses4.color = (hitValue4.color = UIUtility.EnabledColor);
            break;
        }
      }
      else
      {
        CancelInvoke();
        return;
      }
      ++currentIndex;
      if (currentIndex < thresholdList.Count)
        return;
      CancelInvoke();
    }

    /// <summary>
    /// Formatted with no decimals while the tween runs.
    /// </summary>
    private void setHitCount(float hitCount) => hitValue.text = string.Format("{0:f0}", (object) hitCount);

    public void SetHitCount(int hitCount)
    {
      totalHitCount = hitCount;
      LeanTween.value(gameObject, 0.0f, (float) hitCount, 2f).setOnUpdate(setHitCount);
      InvokeRepeating("LitIcon", 0.0f, 0.2f);
    }
  }
}
