/*
 * Draws a two-bar HP gauge. The main bar jumps straight to each new value, while the sub bar lags
 * behind and is moved toward the target in Update, which leaves a trailing strip between the two
 * bars. Init must run before SetValue or Update, because it sets maxValue and resets the -1
 * markers that SetValue compares against. When fade-out is enabled, reaching zero or calling
 * FadeOut starts a countdown that lowers alpha on each unpaused frame.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class FieldHpGauge : FieldGauge
    {
        public Transform mainBar;
        public Transform subBar;
        private float maxValue;
        private float currentValue;
        private float currentMainValue;
        private float currentSubValue;
        /// <summary>
        /// The value the sub bar is moving toward. It is reassigned after every SetValue call that
        /// passes the equality check.
        /// </summary>
        private float targetValue;
        private bool isTween;
        private bool isFadeOut;
        private float fadeRemainDuration;

        public void Init(TweenType type, float current, float max, float shownZPos, float hiddenZPos, bool fadeOut)
        {
            if (mainBar == null || subBar == null)
            {
                return;
            }
            // This is set before the four-argument Init so that the SetValue calls inside it
            // already see the flag. A starting value of zero or less then begins the fade at once.
            isFadeOut = fadeOut;
            Init(type, max, shownZPos, hiddenZPos);
            SetValue(current, true);
        }

        public override void Init(TweenType type, float max, float shownZPos, float hiddenZPos)
        {
            if (mainBar == null || subBar == null)
            {
                return;
            }
            Init(type, shownZPos, hiddenZPos);
            this.maxValue = max;
            // The -1 markers make the SetValue(max) call below pass its equality check even when
            // the gauge is reused at the same value.
            this.currentValue = -1;
            this.currentMainValue = -1;
            this.currentSubValue = -1;
            this.fadeRemainDuration = 0;
            this.SetAlpha(1);
            this.SetValue(this.maxValue, true);
        }

        public override void SetValue(float value, bool isImmediately)
        {
            // A value that both currentValue and the main bar already hold is ignored entirely,
            // including its isImmediately flag.
            if (this.currentValue != value || this.currentMainValue != value)
            {
                this.SetMainValue(value);
                // If a tween is running and the call is not immediate, only the main bar and
                // targetValue change, so the running tween simply heads for the new target.
                if (!this.isTween || isImmediately)
                {
                    // The sub bar tweens only when the call is not immediate and the base-class
                    // condition holds between the sub bar's position and the new value.
                    this.isTween = !(isImmediately || !this.IsMeetsTweenCondition(this.currentSubValue, value));
                    if (!this.isTween)
                    {
                        this.SetSubValue(value);
                    }
                    else
                    {
                        // targetValue still holds the previous value at this point. The sub bar
                        // therefore snaps to the old target first, and Update then carries it to
                        // the new one.
                        this.SetSubValue(this.targetValue);
                    }
                    this.currentValue = this.currentSubValue;
                }
                this.targetValue = value;
            }
        }

        private void SetMainValue(float value)
        {
            // For example, a value of 30 with a max of 120 gives an x scale of 0.25. Values
            // outside the range are clamped to 0 or 1.
            var rate = Mathf.Clamp01(value / this.maxValue);
            this.mainBar.transform.localScale = new Vector3(rate, this.mainBar.transform.localScale.y, this.mainBar.transform.localScale.z);
            this.currentMainValue = value;
            if (this.isFadeOut && this.fadeRemainDuration <= 0 && this.currentMainValue <= 0)
            {
                this.fadeRemainDuration = FADE_DURATION;
            }
        }

        private void SetSubValue(float value)
        {
            var rate = Mathf.Clamp01(value / this.maxValue);
            this.subBar.transform.localScale = new Vector3(rate, this.subBar.transform.localScale.y, this.subBar.transform.localScale.z);
            this.currentSubValue = value;
        }

        public void FadeOut()
        {
            this.isFadeOut = true;
            if (this.fadeRemainDuration <= 0)
            {
                this.fadeRemainDuration = FADE_DURATION;
            }
        }

        public void Update()
        {
            if (OverallEffect.SharedInstance().IsPause())
            {
                return;
            }

            if (this.isTween)
            {
                // Each second the bar moves by maxValue times TWEEN_RETIO. The speed is a fixed
                // share of the full bar, however large the gap is.
                var current = Time.deltaTime * this.maxValue * TWEEN_RETIO;
                var next = Mathf.MoveTowards(this.currentSubValue, this.targetValue, current);
                this.isTween = next != this.targetValue && this.IsMeetsTweenCondition(next, this.targetValue);
                if (!this.isTween)
                {
                    this.SetSubValue(this.targetValue);
                    this.currentValue = this.targetValue;
                }
                else
                {
                    this.SetSubValue(next);
                }
            }

            if (this.isFadeOut && this.fadeRemainDuration > 0)
            {
                this.fadeRemainDuration -= Time.deltaTime;
                // Alpha falls linearly with the remaining time, so halfway through the fade it is
                // 0.5.
                var alpha = this.fadeRemainDuration / FADE_DURATION;
                this.SetAlpha(alpha);
            }
        }
    }
}
