/*
 * Shows a kill count that counts up toward the latest target and then pops into full view, along
 * with a time gauge and a bonus score label. Set supplies the target, gauge value and bonus, and
 * Update advances a small state machine (CountUp, then DisplayAnimation, then Display;
 * HideAnimation, then Hide) using animationTime as a countdown that ChangeAnimationState reloads.
 * Scale and alpha tweens are kept so that a new count-up can cancel them. Init must run first,
 * because it caches the CanvasGroup and sets up the gauge bar.
 */
using UnityEngine;
using System.Linq;
using Jalsato.Service.Common;


namespace Jalsato.Service.Noraneco
{
    public class BattleKillCountWidget : Widget
    {
        public UIImage killBg;
        public UIText killValue;
        public RectTransform addKillCount;
        public UIText killTitle, killBonus;
        public UIGauge killTimeGauge;
        public RectTransform killTime;

        /// <summary>
        /// Targets above 999 are clamped to 999 by Set.
        /// </summary>
        readonly int maxNum = 999;
        readonly int defaultNum = 0;
        protected int count=0, toCount=0;

        protected enum AnimationState{
            CountUp,
            DisplayAnimation,
            Display, 
            HideAnimation, 
            Hide,
        }
        /// <summary>
        /// Starting hidden keeps Update idle until Set begins a count-up.
        /// </summary>
        AnimationState animationState = AnimationState.Hide;
        float animationTime=0;
        float displayAnimationTime = 0.15f, countUpTime=0.02f, hideAnimationTime = 0.3f;
        Vector3 countUpScale = new Vector3(0.8f, 0.8f, 0.8f);
        Vector3 comboStartScale = new Vector3(1.2f, 1.5f, 1.5f);
        const float EXP_DEFUALT = 1.0f;
        LTDescr scaleTween, alphaTween;
        float specialExpPercent = 0;
        CanvasGroup canvasGroup;

        LTDescr fadeout;

        Font whiteFont;
        Material whiteFontMaterial;

        public void Init()
        {
            canvasGroup = this.GetComponent<CanvasGroup >();
            killValue.color = Color.white;

            // Slider拡縮設定
            RectTransform rt = this.killTimeGauge.transform.FindChild("killTimeGaugeBar").GetComponent<RectTransform >();
            rt.anchorMin = new Vector2(0.0f, 0.0f);
            rt.anchorMax = new Vector2(1.0f, 1.0f);
            rt.pivot = new Vector2(0, 0.5f);
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
            this.killTimeGauge.fillRect = rt;
            InitCount();
            SetAlpha(0);
        }

        void Update()
        {
            if(animationState == AnimationState.Hide)
            {
                return ;
            }

            // Entering Display leaves animationTime below zero, so Update idles here until Set
            // changes the state.
            if(animationTime < 0)
            {
                return ;
            }

            if((animationTime -= Time.deltaTime) < 0)
            {
                switch (animationState) {
                case AnimationState.CountUp:
                    animationTime = countUpTime;
                    // One tick every 0.02 s adds 6 while more than 30 behind and 1 otherwise; from
                    // 0 to 40 it goes 6, 12, 13, then one at a time, about 30 ticks or 0.6 s in
                    // total.
                    if(toCount-count > 30){
                        count+=6;
                    } else{
                        count++;
                    }
                    count = Mathf.Min(count, toCount);
                    SetNum(count);
                    // Reaching the target starts the pop-in, which settles into Display after 0.15
                    // s.
                    if (toCount == count)
                    {
                        StartDisplayAnimation();
                        ChangeAnimationState(AnimationState.DisplayAnimation);
                    }
                    break;
                case AnimationState.DisplayAnimation:
                    ChangeAnimationState(AnimationState.Display);
                    break;
                case AnimationState.HideAnimation:
                    ChangeAnimationState(AnimationState.Hide);
                    break;
                }
            }
        }

        public void Set(int num, int durationPercent, int bonus)
        {
            // A fully shown counter whose time has run out fades out over 0.3 s; Update then moves
            // it to Hide.
            if (animationState == AnimationState.Display && durationPercent <= 0)
            {
                ChangeAnimationState(AnimationState.HideAnimation);
                StartAlphaFade(1, 0, this.hideAnimationTime);
            }

            // Gauge and bonus are updated on every call, before any early return below.
            specialExpPercent = bonus;
            killTimeGauge.value = durationPercent;
            killBonus.text = bonus > 0 ? string.Format("スコア +{0}%", bonus) : string.Empty;
            if (num > maxNum)
            {
                num = maxNum;
            }
            // A repeated target changes nothing.
            if (num == toCount)
            {
                return;
            }
            // A zero target while hidden resets the counters without showing anything.
            if (animationState == AnimationState.Hide && num == defaultNum)
            {
                InitCount();
                return;
            }
            // While the counter is visible, a lower target is ignored, so the shown count never
            // goes down.
            if(num < toCount && animationState != AnimationState.Hide)
            {
                return;
            }

            toCount = num;
            ChangeAnimationState(AnimationState.CountUp);

            // Stops the display tweens so they do not fight the half-alpha, 0.8-scale count-up
            // look.
            CancelTween();
            SetAlpha(0.5f);
            SetScale(countUpScale);
        }

        /// <summary>
        /// A zero display time snaps to full alpha and scale; otherwise the widget fades from 0 to
        /// 1 while shrinking from (1.2, 1.5, 1.5) to 1.
        /// </summary>
        void StartDisplayAnimation()
        {
            if(this.displayAnimationTime == 0)
            {
                SetAlpha(1);
                SetScale(Vector3.one);
                return;
            }

            StartAlphaFade(0, 1, this.displayAnimationTime);
            SetAlpha(0.5f);
            SetScale(comboStartScale);

            var tweenDescr = this.transform as RectTransform;
            scaleTween = LeanTween.scale(tweenDescr, Vector3.one, displayAnimationTime).setEase( LeanTweenType.easeOutExpo);
        }

        void CancelTween()
        {
            if (scaleTween != null)
            {
                LeanTween.cancel(scaleTween.id);
            }

            if (alphaTween != null)
            {
                LeanTween.cancel(alphaTween.id);
            }
        }

        /// <summary>
        /// Display and Hide leave animationTime unchanged.
        /// </summary>
        void ChangeAnimationState(AnimationState state)
        {
            animationState = state;
            switch (state) {
            case AnimationState.CountUp:
                animationTime = countUpTime;
                break;
            case AnimationState.DisplayAnimation:
                animationTime = this.displayAnimationTime;
                break;
            case AnimationState.HideAnimation:
                animationTime = hideAnimationTime;
                break;
            }
        }

        void SetNum(int num)
        {
            count = num;
            if (this.specialExpPercent != EXP_DEFUALT)
                killValue.text = num.ToString();
            else
                killValue.text = num.ToString();

            SetupDigitNumber(num);
        }

        void StartAlphaFade(float fromAlphaValue, float toAlphaValue, float time)
        {
            alphaTween = LeanTween.value(gameObject, fromAlphaValue, toAlphaValue, time).setOnUpdate(
                delegate(float value) {
                canvasGroup.alpha = value;
                }
            );
        }

        /// <summary>
        /// The gauge range of 0 to 100 matches the durationPercent passed to Set.
        /// </summary>
        void InitCount()
        {
            count = defaultNum;
            toCount = defaultNum;
            killTimeGauge.minValue = 0;
            killTimeGauge.maxValue = 100;
        }

        void SetAlpha(float alphaValue)
        {
            canvasGroup.alpha = alphaValue;
        }

        void SetScale(Vector3 scale)
        {
            this.transform.localScale = scale;
        }

        void SetupDigitNumber(int killCount)
        {
        }

        /// <summary>
        /// Counts decimal digits as floor(log10) + 1: 42 gives 1.62 + 1, which is 2; zero and
        /// negatives give 0.
        /// </summary>
        int GetDigitNumber(int killCount)
        {
            if (killCount <= 0)
            {
                return 0;
            }
            else
            {
                return (int)(Mathf.Log10(killCount) + 1);
            }
        }
    }
}
