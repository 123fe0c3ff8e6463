/*
 * Draws a value against a maximum by scaling the mainBar transform's x between 0 and 1. It can
 * also slide the bar toward a new value over several frames and fade it out. SetValue uses the
 * inherited tween type to decide whether a change jumps or animates. Update then moves the bar by
 * 1.5 × max per second until it reaches the target, and runs the fade; both stop while
 * OverallEffect reports a pause.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map {
    public class FieldGeneralGauge : FieldGauge {

        public Transform mainBar;

        float currentValue = 0f;
        float currentMainValue = 0f;
        float targetValue = 0f;
        bool isTween = false;

        float maxValue;

        bool isFadeOut = false;
        float fadeRemainDuration;

        public void Init(TweenType type, float current, float max, float shownZPos, float hiddenZPos) {
            if(this.mainBar == null) return;

            this.Init(type, max, shownZPos, hiddenZPos);
            SetValue(current, true);
        }

        public override void Init(TweenType type, float max, float shownZPos, float hiddenZPos) {
            if(this.mainBar == null) return;

            Init(type, shownZPos, hiddenZPos);

            maxValue = max;

            // The -1 values make the SetValue(0, true) call below see a change, so the bar is
            // drawn empty.
            currentValue = -1;
            currentMainValue = -1;

            isFadeOut = false;
            this.SetAlpha(1f);

            this.SetValue(0, true);
        }

        public override void SetValue(float value, bool isImmediately) {
            if(currentValue != value) {
                isTween = !(isImmediately || !IsMeetsTweenCondition(currentMainValue, value));
                if(isTween == false) {
                    SetMainValue(value);
                }
                else {
                    // When tweening, the bar first snaps to the previous target, so the slide
                    // starts where the last change was headed.
                    SetMainValue(targetValue);
                }

                currentValue = value;
                targetValue = value;
            }
        }

        void SetMainValue(float value) {
            // maxValue is the divisor here, so Init must have set it. A value above max clamps to
            // a full bar.
            float scalor = Mathf.Clamp01(value / maxValue);
            mainBar.transform.localScale = new Vector3( scalor, mainBar.transform.localScale.y, mainBar.transform.localScale.z );
            currentMainValue = value;
        }

        public void FadeOut() {
            isFadeOut = true;
            if (this.fadeRemainDuration <= 0.0f) {
                this.fadeRemainDuration = FADE_DURATION;
            }
        }

        public void Update() {
            if (OverallEffect.SharedInstance().IsPause() == true) return;

            if(isTween) {
                // Each step is a fixed share of the full range: with max 100 at 60 fps, the bar
                // moves 1/60 × 100 × 1.5 = 2.5 per frame.
                float size = Time.deltaTime * maxValue * TWEEN_RETIO;
                float tweenedValue = Mathf.MoveTowards(currentMainValue, targetValue, size);
                isTween = tweenedValue != targetValue && IsMeetsTweenCondition(tweenedValue, targetValue);

                if(isTween == false) {
                    SetMainValue(targetValue);
                    currentValue = targetValue;
                }
                else {
                    SetMainValue(tweenedValue);
                }
            }

            if (isFadeOut && this.fadeRemainDuration > 0.0f) {
                this.fadeRemainDuration -= Time.deltaTime;
                float alpha = this.fadeRemainDuration / FADE_DURATION;
                this.SetAlpha(alpha);
            }
        }
   }
}
