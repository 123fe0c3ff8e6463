/*
 * Shows a clear time counting up from zero and lights up to four bonus tiers whose time borders
 * the result meets. Initialize fills the tier labels from the evaluation data, dims them, then
 * calls SetClearTime. SetClearTime starts a two-second counter tween and a repeating LitIcon check
 * every 0.2 seconds. LitIcon walks the borders through currentIndex and ends the repeat at the
 * first border not met or after the last one.
 */
using Jalsato.Service.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
  public class BattleResultClearTimeWidget : Widget
  {
    public UIImage timeWindow;
    public UIImage timeAmountBg;
    public UIImage timeIcon4;
    public UIText timeValue4;
    public UIText timeBonuses4;
    public RectTransform time4;
    public UIImage timeIcon3;
    public UIText timeValue3;
    public UIText timeBonuses3;
    public RectTransform time3;
    public UIImage timeIcon2;
    public UIText timeValue2;
    public UIText timeBonuses2;
    public RectTransform time2;
    public UIImage timeIcon1;
    public UIText timeValue1;
    public UIText timeBonuses1;
    public RectTransform time1;
    public UIText timeValue;
    public RectTransform timeTitle;
    private List<int> thresholdList;
    private int currentIndex;
    private int totalClearTime;

    public void Initialize(BattleScene.EvaluationData masterData)
    {
      // Kept for LitIcon; the fixed tier labels below need at least four entries in both border
      // and bonus.
      thresholdList = masterData.border;
      timeBonuses1.text = string.Format("+{0}%", (object) masterData.bonus[0]);
      timeBonuses2.text = string.Format("+{0}%", (object) masterData.bonus[1]);
      timeBonuses3.text = string.Format("+{0}%", (object) masterData.bonus[2]);
      timeBonuses4.text = string.Format("+{0}%", (object) masterData.bonus[3]);
      timeValue1.text = UIUtility.GetTimeSimpleString(masterData.border[0]);
      timeValue2.text = UIUtility.GetTimeSimpleString(masterData.border[1]);
      timeValue3.text = UIUtility.GetTimeSimpleString(masterData.border[2]);
      timeValue4.text = UIUtility.GetTimeSimpleString(masterData.border[3]);
      // Every tier starts dim, so LitIcon only has to brighten the ones earned.
      timeBonuses1.color = (timeIcon1.color = UIUtility.OpaqueDisabledColor);
      timeBonuses2.color = (timeIcon2.color = UIUtility.OpaqueDisabledColor);
      timeBonuses3.color = (timeIcon3.color = UIUtility.OpaqueDisabledColor);
      timeBonuses4.color = (timeIcon4.color = UIUtility.OpaqueDisabledColor);
      SetClearTime(masterData.score);
    }

    private void LitIcon()
    {
      // A tier is earned when its border is at or above the clear time. Example: borders 300, 200,
      // 150, 100 and a time of 170 light the first two tiers on the first two ticks, then 150
      // fails and the repeat is cancelled, so later tiers stay dim.
      if (thresholdList[currentIndex] >= totalClearTime)
      {
        switch (currentIndex)
        {
          case 0:
            timeBonuses1.color = (timeIcon1.color = UIUtility.EnabledColor);
            break;
          case 1:
            timeBonuses2.color = (timeIcon2.color = UIUtility.EnabledColor);
            break;
          case 2:
            timeBonuses3.color = (timeIcon3.color = UIUtility.EnabledColor);
            break;
          case 3:
            timeBonuses4.color = (timeIcon4.color = UIUtility.EnabledColor);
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
    /// Tween callback; the cast truncates, so 123.7 is shown as 123.
    /// </summary>
    private void setClearTime(float clearTime) => timeValue.text = UIUtility.GetTimeSimpleString((int) clearTime);

    public void SetClearTime(int clearTime)
    {
      totalClearTime = clearTime;
      LeanTween.value(gameObject, 0.0f, (float) totalClearTime, 2f).setOnUpdate(setClearTime);
      // The first check runs at once, so tiers light over the first ticks while the counter is
      // still rising.
      InvokeRepeating("LitIcon", 0.0f, 0.2f);
    }
  }
}
