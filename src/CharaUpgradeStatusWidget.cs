/*
 * Drives a character upgrade status panel with five stat rows: HP, attack, defense, SP charge and
 * critical. Each row has a cell gauge with current, pending, reachable, out-of-range and awakening
 * segments, its stat value and pending bonus, and its material cost; the panel also shows the
 * level line and the required SC. Init(ICharacter) stores the character that every other method
 * reads, then calls Refresh, which takes proposed per-stat levels and redraws everything from
 * them. StartUpgradeAnimation copies current and proposed levels and values into fields. The
 * private Init then turns these into index-ordered lists and timing, and OnFinishAnimation,
 * invoked 0.3 s later, tweens the gauges, numbers and level text. StartAwakeAnimation runs a
 * coroutine that dims the panel, brings one stat's unlock icon forward and plays OnAwakeAnimation
 * before calling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class CharaUpgradeStatusWidget : Widget
    {
        public UIImage charaStatusBg;

        public CommonButtonWidget execute;
        public CommonButtonWidget auto;
        public RectTransform button;

        public UIText requireScValue;

        public UIText requireScLabel;
        public UIText requiredTitleValue;

        public CommonIconWidget criticalMaterial3Icon;
        public UIText criticalRequired3NumValue;
        public RectTransform criticalMaterial3;

        public CommonIconWidget criticalMaterial2Icon;
        public UIText criticalRequired2NumValue;
        public RectTransform criticalMaterial2;

        public CommonIconWidget criticalMaterial1Icon;
        public UIText criticalRequired1NumValue;
        public RectTransform criticalMaterial1;

        public CommonButtonWidget criticalMinus;
        public CommonButtonWidget criticalPlus;

        /// <summary>
        /// Gauge bars for one stat, each measured in 19-unit cells: finished is the stored level,
        /// enable the pending levels placed just after it, disable the reachable maximum, invalid
        /// the cells beyond that up to 24, and awake the awakening cells at the end of disable.
        /// </summary>
        public UIImage criticalInvalid;
        public UIImage criticalDisable;
        public UIImage criticalEnable;
        public UIImage criticalFinished;
        public UIImage criticalAwake;

        public UIText unLockCriticalLimitBreakLabel;
        public UIButton unLockCriticalLimitBreak;
        public RectTransform lockCriticalLimitBreak;

        public CommonIconWidget spChargeMaterial3Icon;
        public UIText spChargeRequired3NumValue;
        public RectTransform spChargeMaterial3;

        public CommonIconWidget spChargeMaterial2Icon;
        public UIText spChargeRequired2NumValue;
        public RectTransform spChargeMaterial2;

        public CommonIconWidget spChargeMaterial1Icon;
        public UIText spChargeRequired1NumValue;
        public RectTransform spChargeMaterial1;

        public CommonButtonWidget spChargeMinus;
        public CommonButtonWidget spChargePlus;

        public UIImage spChargeInvalid;
        public UIImage spChargeDisable;
        public UIImage spChargeEnable;
        public UIImage spChargeFinished;
        public UIImage spChargeAwake;

        public UIText unLockSpChargeLimitBreakLabel;
        public UIButton unLockSpChargeLimitBreak;
        public RectTransform lockSpChargeLimitBreak;

        public CommonIconWidget defenseMaterial3Icon;
        public UIText defenseRequired3NumValue;
        public RectTransform defenseMaterial3;

        public CommonIconWidget defenseMaterial2Icon;
        public UIText defenseRequired2NumValue;
        public RectTransform defenseMaterial2;

        public CommonIconWidget defenseMaterial1Icon;
        public UIText defenseRequired1NumValue;
        public RectTransform defenseMaterial1;

        public CommonButtonWidget defenseMinus;
        public CommonButtonWidget defensePlus;

        public UIImage defenseInvalid;
        public UIImage defenseDisable;
        public UIImage defenseEnable;
        public UIImage defenseFinished;
        public UIImage defenseAwake;

        public UIText unLockDefenseLimitBreakLabel;
        public UIButton unLockDefenseLimitBreak;
        public RectTransform lockDefenseLimitBreak;

        public CommonIconWidget attackMaterial3Icon;
        public UIText attackRequired3NumValue;
        public RectTransform attackMaterial3;

        public CommonIconWidget attackMaterial2Icon;
        public UIText attackRequired2NumValue;
        public RectTransform attackMaterial2;

        public CommonIconWidget attackMaterial1Icon;
        public UIText attackRequired1NumValue;
        public RectTransform attackMaterial1;

        public CommonButtonWidget attackMinus;
        public CommonButtonWidget attackPlus;

        public UIImage attackInvalid;
        public UIImage attackDisable;
        public UIImage attackEnable;
        public UIImage attackFinished;
        public UIImage attackAwake;

        public UIText unLockAttackLimitBreakLabel;
        public UIButton unLockAttackLimitBreak;
        public RectTransform lockAttackLimitBreak;

        public CommonIconWidget hpMaterial3Icon;
        public UIText hpRequired3NumValue;
        public RectTransform hpMaterial3;

        public CommonIconWidget hpMaterial2Icon;
        public UIText hpRequired2NumValue;
        public RectTransform hpMaterial2;

        public CommonIconWidget hpMaterial1Icon;
        public UIText hpRequired1NumValue;
        public RectTransform hpMaterial1;

        public CommonButtonWidget hpMinus;
        public CommonButtonWidget hpPlus;

        public UIImage hpInvalid;
        public UIImage hpDisable;
        public UIImage hpEnable;
        public UIImage hpFinished;
        public UIImage hpAwake;

        public UIText unLockHpLimitBreakLabel;
        public UIButton unLockHpLimitBreak;
        public RectTransform lockHpLimitBreak;

        public UIText criticalAfterValue;
        public UIText criticalBeforeValue;
        public UIText criticalLabel;

        public UIText spChargeAfterValue;
        public UIText spChargeBeforeValue;
        public UIText spChargeLabel;

        public UIText defenseAfterValue;
        public UIText defenseBeforeValue;
        public UIText defenseLabel;

        public UIText attackAfterValue;
        public UIText attackBeforeValue;
        public UIText attackLabel;

        public UIText hpAfterValue;
        public UIText hpBeforeValue;
        public UIText hpLabel;

        public UIText lvResultValue;
        public UIImage lvArrow;
        public UIText lvCurrentValue;

        public RectTransform charaStatus;

        /// <summary>
        /// Per-stat lists are indexed hp=0, attack=1, defense=2, spCharge=3, critical=4, matching
        /// addLvList, currentLvList and the value arrays built in the private Init, so their
        /// element order must follow that order. OnFinishAnimation reads enableList, effectList,
        /// beforeTexts and afterTexts at every index of finishedList, so each of those lists needs
        /// at least as many entries.
        /// </summary>
        public List<UIImage> invalidList;
        public List<UIImage> disableList;
        public List<UIImage> awakeList;
        public List<UIImage> finishedList;
        public List<UIImage> enableList;
        public List<UIImage> effectList;
        public List<UIImage> awakeEffectList;
        public List<RectTransform> lockList;
        public List<UIImage> unlockList;
        public List<UIText> unlockTextList;
        public List<UIText> beforeTexts;
        public List<UIText> afterTexts;

        /// <summary>
        /// Count-up tweens of the before-value texts, recorded by OnFinishAnimation;
        /// PlayCountupSound polls them to know when to stop. The private Init creates the list, so
        /// it stays null until the first upgrade animation.
        /// </summary>
        private List<LTDescr> valueTween;

        public UIImage blackImage;

        public CanvasGroup canvasGroup;

        /// <summary>
        /// Cell width used by the tweens; it equals PROGRESS_GAUGE_UNIT_SIZE, which the static
        /// gauge setters use, so both draw on the same grid.
        /// </summary>
        private float squareWidth = 19;
        /// <summary>
        /// Total levels gained over all stats in the current animation, recomputed by the private
        /// Init as the sum of the per-stat gains.
        /// </summary>
        private int addLv;
        /// <summary>
        /// Largest single-stat level gain in the current animation.
        /// </summary>
        private int maxAddLv;
        /// <summary>
        /// Level count the animation time is divided by: the total gain when rows play in sequence,
        /// or the largest row gain when rows play together.
        /// </summary>
        private int performanceAddLv;
        /// <summary>
        /// Character level before the upgrade, set by StartUpgradeAnimation; the level text counts
        /// up from it.
        /// </summary>
        private int currentLv = 4;

        private int hpCurrentLv;
        private int hpAddLv = 20;

        private int attackCurrentLv = 1;
        private int attackAddLv = 19;

        private int defenseCurrentLv = 1;
        private int defenseAddLv = 19;

        private int spChargeCurrentLv = 1;
        private int spChargeAddLv = 19;

        private int criticalCurrentLv = 1;
        private int criticalAddLv = 19;

        /// <summary>
        /// Stat values before the upgrade; the block below holds each stat's gain.
        /// StartUpgradeAnimation fills both sets, and the private Init copies them into valueArray
        /// and valueAddArray.
        /// </summary>
        private float hpValue;
        private float attackValue;
        private float defenseValue;
        private float spChargeValue;
        private float criticalValue;

        private float hpAddValue;
        private float attackAddValue;
        private float defenseAddValue;
        private float spChargeAddValue;
        private float criticalAddValue;

        /// <summary>
        /// Per-stat snapshots in hp, attack, defense, spCharge, critical order, rebuilt by the
        /// private Init so OnFinishAnimation can loop over stats by index.
        /// </summary>
        private List<int> addLvList;
        private List<int> currentLvList;
        private float[] valueArray;
        private float[] valueAddArray;

        private const float PROGRESS_LIGHT_MARGIN = 0;
        private const float PROGRESS_DISABLE_MARGIN = 0f;

        /// <summary>
        /// Width in UI units of one level cell on every gauge.
        /// </summary>
        private const float PROGRESS_GAUGE_UNIT_SIZE = 19f;

        /// <summary>
        /// Time budget for the upgrade animation. The private Init sets it to 0.12 s per
        /// performanceAddLv, but never below minPerformanceDuration. OnFinishAnimation holds back
        /// 0.4 s of it, and the row tweens share the rest.
        /// </summary>
        private float performanceDuration = 1.3f;
        private float minPerformanceDuration = 1.3f;
        /// <summary>
        /// Total level gain above which all rows animate at once (isMultiple) instead of one after
        /// another.
        /// </summary>
        private int multipleSwitchNum = 20;
        private bool isMultiple = true;

        /// <summary>
        /// Base x position of the enable and awake bars; offsets of 19 units per cell are added to
        /// it so each bar starts at the right cell.
        /// </summary>
        private float enabledAnchordPosition = -38.5f;
        private float awakeAnchordPosition = -38.5f;

        private ICharacter character;

        /// <summary>
        /// Sets up the lists, bars and timing at once, then starts the tweens 0.3 s later through
        /// Invoke by method name, so OnFinishAnimation has to keep that exact name.
        /// </summary>
        public void OnEntryAnimation()
        {
            Init();
            Invoke("OnFinishAnimation", 0.3f);
        }

        /// <summary>
        /// Undoes the end state that OnAwakeAnimation leaves behind. Unlock icons go back to white
        /// at normal scale and their labels back to black, and the awake bars and effects become
        /// fully transparent. Init(ICharacter) calls it before each refresh.
        /// </summary>
        public void ResetAnimation()
        {
            for (int i = 0; i < unlockList.Count; i++)
            {
                unlockList[i].color = Color.white;
                unlockList[i].transform.localScale = Vector3.one;
            }
            for (int i = 0; i < unlockTextList.Count; i++)
            {
                unlockTextList[i].color = Color.black;
            }

            for (int i = 0; i < awakeEffectList.Count; i++)
            {
                awakeEffectList[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }

            for (int i = 0; i < awakeList.Count; i++)
            {
                awakeList[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }

        /// <summary>
        /// Plays the per-row upgrade tweens, then the level count-up. When isMultiple is false,
        /// each row is delayed until the rows before it have finished. Example: gains {3,2,0,0,0}
        /// give addLv 5, sequential mode, performanceAddLv 5 and performanceDuration 1.3. HP then
        /// runs 0.54 s from 0 s, and attack runs 0.36 s from 0.54 s.
        /// </summary>
        public void OnFinishAnimation()
        {
            // Makes sure one sound loop is started per call, at the first row whose value actually
            // increases.
            bool playedCountupSound = false;
            valueTween.Clear();
            float maxPerformanceDuration = 0;
            float delay = 0.0f;
            for (int i = 0; i < finishedList.Count; i++)
            {
                UIImage finished = finishedList[i];
                UIImage enabled = enableList[i];
                UIImage effect = effectList[i];
                UIText beforeText = beforeTexts[i];
                UIText afterText = afterTexts[i];

                // Each row's duration is proportional to its own level gain, so a row with no gain
                // gets zero duration and adds no delay.
                float currentPerformanceDuration = (performanceDuration - 0.4f) / performanceAddLv * addLvList[i];
                // Target cell count for the row; the pending bar shrinks as the finished bar grows
                // toward it.
                int finishedLv = addLvList[i] + currentLvList[i];
                if (addLvList[i] > 0)
                {
                    LeanTween.value(finished.gameObject, currentLvList[i], addLvList[i] + currentLvList[i], currentPerformanceDuration).setDelay(delay)
                        .setEase(LeanTweenType.easeOutQuad).setOnUpdate(value =>
                    {
                        // Rounds the tweened level so the finished bar grows a whole cell at a
                        // time; for example, 2 to 5 cells widens it from 38 to 95 units.
                        var finishedSizeDelta = finished.rectTransform.sizeDelta;
                        finishedSizeDelta.x = squareWidth * Mathf.RoundToInt(value);
                        finished.rectTransform.sizeDelta = finishedSizeDelta;

                        var enabledAnchors = enabled.rectTransform.anchoredPosition;
                        var enabledSizeDelta = enabled.rectTransform.sizeDelta;
                        // The enable bar covers only the cells still pending and moves right to
                        // sit just after the finished bar, so the two together span finishedLv
                        // cells.
                        int enabledLv = (finishedLv - Mathf.RoundToInt(value));
                        enabledAnchors.x = ((enabledAnchordPosition) + (squareWidth * Mathf.RoundToInt(value)));
                        enabledSizeDelta.x = squareWidth * Mathf.RoundToInt(enabledLv);
                        enabled.rectTransform.anchoredPosition = enabledAnchors;
                        enabled.rectTransform.sizeDelta = enabledSizeDelta;
                    });
                    // Pulses the row's effect image toward white and back, starting with the same
                    // delay as the row.
                    LeanTween.color(effect.rectTransform, Color.white, currentPerformanceDuration / 2).setDelay(delay)
                        .setEase(LeanTweenType.easeInSine).setLoopPingPong().setRepeat(2);
                }

                if (valueAddArray[i] > 0 && !playedCountupSound)
                {
                    StartCoroutine(PlayCountupSound());
                    playedCountupSound = true;
                }
                // Counts the shown stat value up from the old value to old plus gain; the tween
                // goes into valueTween so PlayCountupSound can tell when counting is done.
                LTDescr valTween = LeanTween.value(beforeText.gameObject, valueArray[i], valueArray[i] + valueAddArray[i], currentPerformanceDuration).setDelay(delay)
                    .setEase(LeanTweenType.easeOutCubic).setOnUpdate(value =>
                    {
                        beforeText.text = Mathf.RoundToInt(value).ToString("N0");
                    });
                valueTween.Add(valTween);
                // The '+gain' text counts down to zero while the value counts up. It hides once
                // the rounded remainder reaches 0, and again on completion.
                LeanTween.value(afterText.gameObject, valueAddArray[i], 0, currentPerformanceDuration).setDelay(delay)
                    .setEase(LeanTweenType.easeOutCubic).setOnUpdate(value =>
                    {
                        int roundValue = Mathf.RoundToInt(value);
                        afterText.text = "+" + roundValue.ToString("N0");
                        afterText.enabled = roundValue > 0;
                    }).setOnComplete(() =>
                    {
                        afterText.enabled = false;
                    });

                // Tracks the longest single row; the level tween below uses it as its length.
                maxPerformanceDuration = Mathf.Max(maxPerformanceDuration, currentPerformanceDuration);
                // Sequential mode: moves the next row's start past the end of this row.
                if (!isMultiple)
                {
                    delay += currentPerformanceDuration;
                }
            }

            // Counts the level text from currentLv to currentLv + addLv over the longest row's
            // time, starting with no delay. The completion passes the same value twice, so
            // SetLevel hides the arrow and result and shows 'Lv.N/max'.
            LeanTween.value(lvCurrentValue.gameObject, 0, addLv, maxPerformanceDuration).setEase(LeanTweenType.easeOutQuad).setOnUpdate(value =>
            {
                var lvValue = currentLv + Mathf.RoundToInt(value);
                SetLevel(currentLv, lvValue, character.GetLevelMax());
            }).setOnComplete(() =>
            {
                var lvValue = currentLv + addLv;
                SetLevel(lvValue, lvValue, character.GetLevelMax());
            });
        }

        /// <summary>
        /// Awakening effect for one stat index (hp=0 … critical=4). It extends the disable bar to
        /// the stat's full max, flashes the awake bar and pops the unlock icon and its label out of
        /// view while an overlay clears. onFinish runs when the awake bar finishes fading, 0.3 s in
        /// plus 0.6 s out, which is 0.9 s after the start; the overlay fade ends at 1.4 s.
        /// </summary>
        public void OnAwakeAnimation(int statusId, Action onFinish)
        {
            UIImage disable = disableList[statusId];
            UIImage awake = awakeList[statusId];
            UIImage unlock = unlockList[statusId];
            UIText unlockText = unlockTextList[statusId];
            UIImage awakeEffect = awakeEffectList[statusId];
            // Starts the awake bar and its effect transparent so the tweens below can fade them
            // in.
            awake.gameObject.SetActive(true);
            awake.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            awakeEffect.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            // The overlay starts half black and clears over 0.4 s after a 1 s hold.
            blackImage.color = new Color(0, 0, 0, 0.5f);
            LeanTween.color(blackImage.rectTransform, new Color(0, 0, 0, 0), 0.4f).setDelay(1.0f).setEase(LeanTweenType.easeInOutQuad);

            var awakeSize = awake.rectTransform.sizeDelta;
            // The awake bar is set to a fixed four cells here.
            awakeSize.x = squareWidth * 4;
            awake.rectTransform.sizeDelta = awakeSize;
            var maxLevels = new List<int> { character.GetHpLevelMax(), character.GetAttackLevelMax(), character.GetDefenseLevelMax(), character.GetSpChargeLevelMax(), character.GetCriticalLevelMax() };
            // The disable bar grows to the stat's full level max, after RunAwakeAnimation shrank
            // it by the awake count, which shows the newly reachable cells.
            SetGaugeValue(disable, maxLevels[statusId], 0);

            // Fades in, then out; the completion of the fade-out is what ends the animation for
            // the caller.
            LeanTween.color(awake.rectTransform, new Color(awake.color.r, awake.color.g, awake.color.b, 1.0f), 0.3f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                LeanTween.color(awake.rectTransform, new Color(awake.color.r, awake.color.g, awake.color.b, 0.0f), 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(onFinish);
            });
            // The unlock icon greys and then vanishes over 0.3 s while scaling to 1.8x;
            // ResetAnimation restores its colour and scale.
            LeanTween.color(unlock.rectTransform, new Color(0.7f, 0.7f, 0.7f, 1.0f), 0.15f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                LeanTween.color(unlock.rectTransform, new Color(0.5f, 0.5f, 0.5f, 0.0f), 0.15f).setEase(LeanTweenType.easeInOutQuad);
            });
            LeanTween.colorText(unlockText.rectTransform, new Color(0.2f, 0.2f, 0.2f, 1.0f), 0.15f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                LeanTween.alphaText(unlockText.rectTransform, 0.0f, 0.15f).setEase(LeanTweenType.easeInOutQuad);
            });
            LeanTween.scale(unlock.gameObject, Vector3.one * 1.8f, 0.30f).setEase(LeanTweenType.easeOutBack);

            LeanTween.color(awakeEffect.rectTransform, Color.white, 0.3f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                LeanTween.color(awakeEffect.rectTransform, new Color(awake.color.r, awake.color.g, awake.color.b, 0.0f), 0.3f).setEase(LeanTweenType.easeInOutQuad);
            });

            // The effect grows to 5x while it flashes white and fades.
            LeanTween.scale(awakeEffect.gameObject, Vector3.one * 5, 0.6f).setEase(LeanTweenType.easeInQuad);

            // An empty 0.1 s value tween serves as a timer, so the sound plays just after the
            // flash begins.
            LeanTween.value(0.0f, 1.0f, 0.10f).setOnComplete(() =>
            {
                NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f);
            });
        }

        /// <summary>
        /// Value from the last private Init; 0 before any upgrade animation has been started.
        /// </summary>
        public int GetMaxAddLv()
        {
            return maxAddLv;
        }

        /// <summary>
        /// Sum of the per-stat level gains from the last private Init.
        /// </summary>
        public int GetAddLv()
        {
            return addLv;
        }

        /// <summary>
        /// Prepares an upgrade animation from the fields StartUpgradeAnimation filled. It copies
        /// them into index-ordered lists, resets each finished bar to the current level, fills the
        /// texts with the old values and '+gain', and chooses the timing mode. Example: gains
        /// {10,10,5,0,0} sum to 25, above 20, so rows play together with performanceAddLv 10 and
        /// performanceDuration max(1.2, 1.3) = 1.3.
        /// </summary>
        private void Init()
        {
            addLvList = new List<int> {hpAddLv, attackAddLv, defenseAddLv, spChargeAddLv, criticalAddLv};
            currentLvList = new List<int> {hpCurrentLv, attackCurrentLv, defenseCurrentLv, spChargeCurrentLv, criticalCurrentLv};
            valueArray = new float[]{hpValue, attackValue, defenseValue, spChargeValue, criticalValue};
            valueAddArray = new float[]{hpAddValue, attackAddValue, defenseAddValue, spChargeAddValue, criticalAddValue};
            valueTween = new List<LTDescr>();
            addLv = 0;
            maxAddLv = 0;
            for (int i = 0; i < finishedList.Count; i++)
            {
                var finishedSize = finishedList[i].rectTransform.sizeDelta;
                finishedSize.x = squareWidth * (addLvList[i] + currentLvList[i]);
                // The finished bar starts at the current level; OnFinishAnimation grows it from
                // there.
                finishedList[i].rectTransform.sizeDelta = new Vector2(squareWidth * (currentLvList[i]), finishedSize.y);

                addLv += addLvList[i];
                maxAddLv = Mathf.Max(addLvList[i], maxAddLv);
            }
            for (int i = 0; i < beforeTexts.Count; i++)
            {
                beforeTexts[i].text = valueArray[i].ToString("N0");
            }
            for (int i = 0; i < afterTexts.Count; i++)
            {
                // A stat with no gain hides its '+' text from the start.
                afterTexts[i].enabled = valueAddArray[i] > 0;
                afterTexts[i].text = "+" + valueAddArray[i].ToString("N0");
            }

            // At most multipleSwitchNum total levels means sequential rows timed by the total
            // gain; above it, rows play in parallel, timed by the largest gain. Either way, the
            // longest stretch of row tweens lasts performanceDuration − 0.4 s.
            performanceAddLv = maxAddLv;
            if (addLv <= multipleSwitchNum)
            {
                performanceAddLv = Mathf.Max(addLv, performanceAddLv);
                isMultiple = false;
            }
            else
            {
                isMultiple = true;
            }
            performanceDuration = performanceAddLv * 0.12f;

            performanceDuration = Mathf.Max(performanceDuration, minPerformanceDuration);

            // Shows the final level as the pending result before the count-up starts.
            SetLevel(currentLv, currentLv + addLv, character.GetLevelMax());
        }

        /// <summary>
        /// Must be called before the other public methods, since they read the stored character. It
        /// clears any leftover awakening visuals, then refreshes with the character's current stat
        /// levels, so the enable bars are empty.
        /// </summary>
        public void Init(ICharacter character)
        {
            this.character = character;

            ResetAnimation();

            Refresh(character.attackLevel, character.defenseLevel, character.hpLevel, character.spChargeLevel, character.criticalLevel);
        }

        /// <summary>
        /// Material rows per stat, indexed attack=0, defense=1, hp=2, spCharge=3, critical=4, which
        /// differs from the gauge lists; each row has three icon, count and background slots.
        /// </summary>
        public UICharaUpgradeMaterial[] materials;

        /// <summary>
        /// For each row, asks for the materials needed when only that row's stat moves to its
        /// proposed level and the other four stay at the character's current levels, so each row
        /// shows that stat's own cost.
        /// </summary>
        public void UpdateRequiredMaterials(int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
        {
            for (var i = 0; i < materials.Length; i++)
            {
                var required = character.my.GetRequiredMaterialsToLevelUp(
                    i == 0 ? attackLevel : character.attackLevel,
                    i == 1 ? defenseLevel : character.defenseLevel,
                    i == 2 ? hpLevel : character.hpLevel,
                    i == 3 ? spChargeLevel : character.spChargeLevel,
                    i == 4 ? criticalLevel : character.criticalLevel);

                var m = materials[i];
                var icons = new[] {m.icon1, m.icon2, m.icon3};
                var nums = new[] {m.requireNum1, m.requireNum2, m.requireNum3};
                var bgs = new[] {m.bgImage1, m.bgImage2, m.bgImage3};

                int count = 0;
                // Fills up to three slots in order; entries with a non-positive item id or
                // quantity are skipped without using a slot.
                foreach (var kv in required)
                {
                    if (count >= 3)
                    {
                        break;
                    }
                    var itemId = kv.Key;
                    var requiredQuantity = kv.Value;

                    if (itemId <= 0 || requiredQuantity <= 0)
                    {
                        continue;
                    }

                    var icon = icons[count];
                    var num = nums[count];
                    var bg = bgs[count];
                    icon.SetVisible(true);
                    icon.InitializeItemMode(itemId);
                    icon.DisableTap();
                    num.enabled = true;
                    bg.enabled = true;
                    num.text = requiredQuantity.ToString();
                    // The count is drawn in the negative colour when the player owns fewer than
                    // required.
                    var owned = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(itemId);
                    if (owned.quantity < requiredQuantity)
                    {
                        num.text = UIUtility.AddColorTag(num.text, UIUtility.NegativeColor);
                    }
                    count++;
                }

                // Hides the slots left unused so icons from an earlier call do not stay visible.
                for (var j = count; j < 3; j++)
                {
                    icons[j].SetVisible(false);
                    nums[j].enabled = false;
                    bgs[j].enabled = false;
                }
            }
        }

        /// <summary>
        /// Redraws the panel for the proposed per-stat levels. It covers current values, base
        /// gauges from the character's stored levels, awakening icons, the level line, pending bars
        /// and bonuses, required SC and material costs. The proposed character level is the sum of
        /// the five arguments, so 3+2+4+1+1 gives 11.
        /// </summary>
        public void Refresh(int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
        {
            hpBeforeValue.text = character.hp.ToString("N0");
            attackBeforeValue.text = character.attack.ToString("N0");
            defenseBeforeValue.text = character.defense.ToString("N0");
            spChargeBeforeValue.text = character.spCharge.ToString("N0");
            criticalBeforeValue.text = character.critical.ToString("N0");

            // Per-stat level caps without the awakening allowance; SetProgressGauge adds that
            // allowance for stats not yet awakened.
            var hpMax = character.GetHpLevelMax();
            var atuMax = character.GetAttackLevelMax();
            var defenseMax = character.GetDefenseLevelMax();
            var spchargeMax = character.GetSpChargeLevelMax();
            var criticalMax = character.GetCriticalLevelMax();

            // HP
            SetProgressGauge(hpFinished, hpDisable, hpInvalid, hpAwake, character.hpLevel, character.hpAwakeningUnlocked, hpMax);

            // 攻撃力
            SetProgressGauge(attackFinished, attackDisable, attackInvalid, attackAwake, character.attackLevel, character.attackAwakeningUnlocked, atuMax);

            // 防御力
            SetProgressGauge(defenseFinished, defenseDisable, defenseInvalid, defenseAwake, character.defenseLevel, character.defenseAwakeningUnlocked, defenseMax);

            // SP消費軽減
            SetProgressGauge(spChargeFinished, spChargeDisable, spChargeInvalid, spChargeAwake, character.spChargeLevel, character.spChargeAwakeningUnlocked, spchargeMax);

            // 確率発動
            SetProgressGauge(criticalFinished, criticalDisable, criticalInvalid, criticalAwake, character.criticalLevel, character.criticalAwakeningUnlocked, criticalMax);

            // アイコンセット（開放しているかどうか）
            SetAwakeningLockIcon(unLockHpLimitBreak.transform as RectTransform, lockHpLimitBreak, character.hpAwakeningUnlocked, hpMax);
            SetAwakeningLockIcon(unLockAttackLimitBreak.transform as RectTransform, lockAttackLimitBreak, character.attackAwakeningUnlocked, atuMax);
            SetAwakeningLockIcon(unLockDefenseLimitBreak.transform as RectTransform, lockDefenseLimitBreak, character.defenseAwakeningUnlocked, defenseMax);
            SetAwakeningLockIcon(unLockSpChargeLimitBreak.transform as RectTransform, lockSpChargeLimitBreak, character.spChargeAwakeningUnlocked, spchargeMax);
            SetAwakeningLockIcon(unLockCriticalLimitBreak.transform as RectTransform, lockCriticalLimitBreak, character.criticalAwakeningUnlocked, criticalMax);

            // Compared with character.level in SetLevel to decide whether the arrow and result are
            // shown.
            int nextLevel = attackLevel + defenseLevel + hpLevel + spChargeLevel + criticalLevel;
            SetLevel(character.level, nextLevel, character.GetLevelMax());
            SetUpgradeLevel(attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);
            UpdateRequiredMaterials(attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);
        }

        /// <summary>
        /// Hides both icons once the stat has awakened. Otherwise it shows the unlock icon near the
        /// end of the stat's base range; maxLevel 20 puts it at x = 20 × 19 − 4 = 376.
        /// </summary>
        private void SetAwakeningLockIcon(RectTransform unlockIcon, RectTransform lockIcon, int awakeningCount, int maxLevel)
        {
            // すでに覚醒した場合は表示しない
            if (awakeningCount > 0)
            {
                unlockIcon.gameObject.SetActive(false);
                lockIcon.gameObject.SetActive(false);
                return;
            }

            // 素材足りてたら開放  現在は素材足りてなくてもアイコン表示

            var isUnlock = true;
            if (isUnlock)
            {
                // アンロック
                unlockIcon.gameObject.SetActive(true);
                lockIcon.gameObject.SetActive(false);
                var pos = unlockIcon.anchoredPosition;
                pos.x = (maxLevel * PROGRESS_GAUGE_UNIT_SIZE) - 4f; // 微調整
                unlockIcon.anchoredPosition = pos;
            }
            else
            {
                // アンロックしていない
                unlockIcon.gameObject.SetActive(false);
                lockIcon.gameObject.SetActive(true);
                var pos = lockIcon.anchoredPosition;
                pos.x = (maxLevel * PROGRESS_GAUGE_UNIT_SIZE);
                lockIcon.anchoredPosition = pos;
            }
        }

        private void UpdateListNode(CharaUpgradeMaterialListData data, UICharaUpgradeMaterialIconListNode node)
        {
            node.possesionNum.text = data.possesionNum.ToString();
            if (data.possesionNum < 0)
            {
                node.possesionNum.text = UIUtility.AddColorTag(node.possesionNum.text, UIUtility.NegativeColor);
            }
        }

        /// <summary>
        /// With a gain, shows 'Lv.N' plus an arrow and a positive-coloured 'after/max'. With none,
        /// meaning levelAfter is not above level, it shows 'Lv.N/max' alone and hides the result
        /// and arrow.
        /// </summary>
        public void SetLevel(int level, int levelAfter, int maxLevel)
        {
            lvCurrentValue.text = string.Format("Lv.{0}", level);
            var upgraded = level < levelAfter;
            if (upgraded)
            {
                lvResultValue.text = string.Format("{0}/{1}", UIUtility.AddColorTag(levelAfter.ToString(), UIUtility.PossitiveColor), maxLevel);
            }
            else
            {
                lvCurrentValue.text += string.Format("/{0}", maxLevel);
            }
            lvResultValue.enabled = upgraded;
            lvArrow.enabled = upgraded;
        }

        /// <summary>
        /// Updates each stat's pending bar and '+' bonus, then the SC cost of the whole proposed
        /// combination, coloured negative when it exceeds the player's SC.
        /// </summary>
        public void SetUpgradeLevel(int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
        {
            SetUpgradeHpLevel(hpLevel);
            SetUpgradeAttackLevel(attackLevel);
            SetUpgradeDefenseLevel(defenseLevel);
            SetUpgradeSpChargeLevel(spChargeLevel);
            SetUpgradeCriticalLevel(criticalLevel);

            int requiredSc = character.my.GetRequiredScToLevelUp(attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);
            if (requiredSc > GameDataManager.Instance.player.sc.amount)
            {
                requireScValue.text = UIUtility.AddColorTag(requiredSc.ToString("N0"), UIUtility.NegativeColor);
            }
            else
            {
                requireScValue.text = requiredSc.ToString("N0");
            }
        }
        /// <summary>
        /// Sets a bar's width to margin plus 19 units per level. A count of zero or below gives
        /// width 0, and the margin is dropped as well.
        /// </summary>
        public void SetGaugeValue(UIImage gauge, int value, float margin = 0)
        {
            float width = (value > 0) ? margin + (PROGRESS_GAUGE_UNIT_SIZE * value) : 0;
            var sizeDelta = gauge.rectTransform.sizeDelta;
            sizeDelta.x = width;
            gauge.rectTransform.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Lays out one stat's base gauge from its stored level. Example: level 5, levelMax 20,
        /// awake count 4, not yet awakened gives finished 5 cells, disable 24, invalid 0, and an
        /// awake bar covering cells 20–23.
        /// </summary>
        public void SetProgressGauge(UIImage finished, UIImage disable, UIImage invalid, UIImage awake, int level, int awakeningUnlocked, int levelMax)
        {
            int awakeCountMax = character.masterEnhancement.GetAwakeCountMax();
            int maxLevel = levelMax + (awakeningUnlocked == 0 ? awakeCountMax : 0);// 解放出来てない時は覚醒出来る回数分の余裕を作る
            SetGaugeValue(finished, level);
            SetGaugeValue(disable, maxLevel);
            SetGaugeValue(invalid, 24 - maxLevel); // 24は最大レベルプラスマスター分のレベル
            SetAwakeGaugeValue(awake, awakeCountMax, maxLevel);
        }

        /// <summary>
        /// The pending bar covers the cells from finishedValue to value. Finished 5 and proposed 8
        /// give 3 cells starting at x = −38.5 + 95; a proposal at or below the current level gives
        /// width 0.
        /// </summary>
        private void SetEnableGaugeValue(UIImage image, int value, int finishedValue)
        {
            int enabledValue = value - finishedValue;
            SetGaugeValue(image, enabledValue);
            image.rectTransform.anchoredPosition = new Vector2((enabledAnchordPosition) + (finishedValue * PROGRESS_GAUGE_UNIT_SIZE), image.rectTransform.anchoredPosition.y);
        }

        /// <summary>
        /// Places the awake bar so that its cells end at max; value 4 with max 24 starts it at cell
        /// 20.
        /// </summary>
        private void SetAwakeGaugeValue(UIImage image, int value, int max)
        {
            int disabledValue = max - value;
            SetGaugeValue(image, value);
            image.rectTransform.anchoredPosition = new Vector2((awakeAnchordPosition) + (disabledValue * PROGRESS_GAUGE_UNIT_SIZE), image.rectTransform.anchoredPosition.y);
        }

        /// <summary>
        /// Pending bar plus the '+' bonus for the proposed level; the bonus hides unless the
        /// proposed value is higher than the current one. The four methods below follow the same
        /// pattern for their own stats.
        /// </summary>
        public void SetUpgradeHpLevel(int value)
        {
            SetEnableGaugeValue(hpEnable, value, character.hpLevel);
            int afterValue = character.GetHpAtLevel(value);
            hpAfterValue.text = string.Format("+{0:N0}", (afterValue - character.hp));
            hpAfterValue.enabled = afterValue > character.hp;
        }
        
        public void SetUpgradeAttackLevel(int value)
        {
            SetEnableGaugeValue(attackEnable, value, character.attackLevel);
            int afterValue = character.GetAttackAtLevel(value);
            attackAfterValue.text = string.Format("+{0:N0}", (afterValue - character.attack));
            attackAfterValue.enabled = afterValue > character.attack;
        }

        public void SetUpgradeDefenseLevel(int value)
        {
            SetEnableGaugeValue(defenseEnable, value, character.defenseLevel);
            int afterValue = character.GetDefenseAtLevel(value);
            defenseAfterValue.text = string.Format("+{0:N0}", (afterValue - character.defense));
            defenseAfterValue.enabled = afterValue > character.defense;
        }

        public void SetUpgradeSpChargeLevel(int value)
        {
            SetEnableGaugeValue(spChargeEnable, value, character.spChargeLevel);
            int afterValue = character.GetSpChargeAtLevel(value);
            spChargeAfterValue.text = string.Format("+{0:N0}", (afterValue - character.spCharge));
            spChargeAfterValue.enabled = afterValue > character.spCharge;
        }
        
        public void SetUpgradeCriticalLevel(int value)
        {
            SetEnableGaugeValue(criticalEnable, value, character.criticalLevel);
            int afterValue = character.GetCriticalAtLevel(value);
            criticalAfterValue.text = string.Format("+{0:N0}", (afterValue - character.critical));
            criticalAfterValue.enabled = afterValue > character.critical;
        }
        
        /// <summary>
        /// Coroutine behind StartAwakeAnimation. It maps the parameter to a stat index, where an
        /// unmatched value stays 0 (HP), and shrinks that stat's disable bar by the awake count. It
        /// brings the overlay and the icon forward, waits delay seconds and runs OnAwakeAnimation.
        /// It then checks each frame until that callback fires, hides the overlay and calls
        /// onFinish.
        /// </summary>
        private IEnumerator RunAwakeAnimation(Player.CharacterParameter param, float delay, Action onFinish)
        {
            int statusId = 0;
            switch (param)
            {
                case Player.CharacterParameter.Hp:
                    statusId = 0;
                    break;
                case Player.CharacterParameter.Attack:
                    statusId = 1;
                    break;
                case Player.CharacterParameter.Defense:
                    statusId = 2;
                    break;
                case Player.CharacterParameter.SpCharge:
                    statusId = 3;
                    break;
                case Player.CharacterParameter.Critical:
                    statusId = 4;
                    break;
            }
            var maxLevelList = new List<int> { character.GetHpLevelMax(), character.GetAttackLevelMax(), character.GetDefenseLevelMax(), character.GetSpChargeLevelMax(), character.GetCriticalLevelMax() };
            SetGaugeValue(disableList[statusId], maxLevelList[statusId] - character.masterEnhancement.GetAwakeCountMax());
            blackImage.color = new Color(0, 0, 0, 0.5f);
            blackImage.gameObject.SetActive(true);
            // The overlay is moved last first and the icon's parent after it, so the icon is drawn
            // above the overlay when they share a parent.
            blackImage.transform.SetAsLastSibling();
            unlockList[statusId].gameObject.SetActive(true);
            unlockList[statusId].transform.parent.SetAsLastSibling();
            
            yield return new WaitForSeconds(delay);
            var finish = false;
            OnAwakeAnimation(statusId, () =>
            {
                finish = true;
            });
            while (!finish) yield return null;
            blackImage.gameObject.SetActive(false);
            onFinish();
        }

        /// <summary>
        /// Runs the awakening coroutine on this component; onFinish is called after the delay plus
        /// the awakening effect.
        /// </summary>
        public void StartAwakeAnimation(Player.CharacterParameter param, float delay, Action onFinish)
        {
            StartCoroutine(RunAwakeAnimation(param, delay, onFinish));
        }

        /// <summary>
        /// Records each stat's current level and value from the character, plus the gain toward the
        /// proposed levels; proposed hpLevel 8 against a stored 5 gives hpAddLv 3. It reads the old
        /// levels from the character, so it has to run before the character holds the new ones.
        /// </summary>
        public void StartUpgradeAnimation(int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
        {
            currentLv = character.level;
            var nextLevel = attackLevel + defenseLevel + hpLevel + spChargeLevel + criticalLevel;
            // Gain measured against the character level; the private Init replaces it with the sum
            // of the per-stat gains.
            addLv = nextLevel - currentLv;

            hpCurrentLv = character.hpLevel;
            hpAddLv = hpLevel - character.hpLevel;

            attackCurrentLv = character.attackLevel;
            attackAddLv = attackLevel - character.attackLevel;

            defenseCurrentLv = character.defenseLevel;
            defenseAddLv = defenseLevel - character.defenseLevel;

            spChargeCurrentLv = character.spChargeLevel;
            spChargeAddLv = spChargeLevel - character.spChargeLevel;

            criticalCurrentLv = character.criticalLevel;
            criticalAddLv = criticalLevel - character.criticalLevel;

            hpValue = character.hp;
            attackValue = character.attack;
            defenseValue = character.defense;
            spChargeValue = character.spCharge;
            criticalValue = character.critical;
            hpAddValue = character.GetHpAtLevel(hpLevel) - character.hp;
            attackAddValue = character.GetAttackAtLevel(attackLevel) - character.attack;
            defenseAddValue = character.GetDefenseAtLevel(defenseLevel) - character.defense;
            spChargeAddValue = character.GetSpChargeAtLevel(spChargeLevel) - character.spCharge;
            criticalAddValue = character.GetCriticalAtLevel(criticalLevel) - character.critical;

            OnEntryAnimation();
        }

        /// <summary>
        /// Plays the counter sound every 0.05 s until none of the value tweens in valueTween are
        /// running. The check comes after each wait, so the sound plays at least once.
        /// </summary>
        private IEnumerator PlayCountupSound()
        {
            while (true)
            {
                NoranecoSoundEngine.GetInstance().Play("se_common_counter_increase", false, 0.5f);
                yield return new WaitForSeconds(0.05f);
                bool finished = true;
                for (int i = 0; i < valueTween.Count; i++)
                {
                    if (LeanTween.isTweening(valueTween[i].id))
                    {
                        finished = false;
                    }
                }
                if (finished)
                {
                    yield break;
                }
            }
        }
    }
}
