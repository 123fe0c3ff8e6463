/*
 * Displays a hit counter that counts up toward a target, pops in at full size and later fades out.
 * Set is fed the latest count and drives a state machine: CountUp, DisplayAnimation, Display,
 * HideAnimation, Hide. Update advances that state machine whenever the animationTime countdown
 * passes below zero. The count steps every 0.02 s, by 6 when more than 30 behind and by 1
 * otherwise. An exp multiplier other than 1 switches the number to a red font loaded from
 * Resources; only InitCount restores the white one.
 */
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class BattleHitCountWidget : Widget
	{
		public UIImage hitBg;
		public UIText hitValue;
		protected enum AnimationState
		{
			CountUp = 0,
			DisplayAnimation = 1,
			Display = 2,
			HideAnimation = 3,
			Hide = 4,
		}
		/// <summary>
		/// count is the number shown; toCount is the target, capped at maxNum.
		/// </summary>
		protected int count;
		protected int toCount;
		private readonly int defaultNum = 0;
		private readonly int maxNum = 999;
		/// <summary>
		/// Countdown for the current state; Update acts only on the tick where it drops below zero.
		/// </summary>
		private float animationTime = 0.0f;

		private float displayAnimationTime = 0.15f;
		private float countUpTime = 0.02f;
		private float hideAnimationTime = 0.3f;

		private const float EXP_DEFUALT = 1f;
		private AnimationState animationState = AnimationState.Hide;
		private Vector3 countUpScale = new Vector3(0.8f,0.8f,0.8f);
		private Vector3 comboStartScale = new Vector3(2.0f,2.0f,2.0f);

		private LTDescr scaleTween;
		private LTDescr alphaTween;
		private float specialExpPercent;
		private CanvasGroup canvasGroup;
		private LTDescr fadeout;
		private Font whiteFont;
		private Font redFont;
		private Material whiteFontMaterial;
		private Material redFontMaterial;

		public void Start () {
			canvasGroup = GetComponent<CanvasGroup> ();
			whiteFont = hitValue.font;
			whiteFontMaterial = hitValue.material;
			// Red font and material are loaded once here. The white ones are whatever the text
			// already uses in the scene.
			redFont = Resources.Load<Font>("Font/killChainRed");
			redFontMaterial = Resources.Load<Material>("Font/killChainRed");
			InitCount ();
			SetAlpha (0);
		}

		void Update () {
			if (animationState == AnimationState.Hide) {
				return;
			}
			// A timer already below zero means no transition is pending, so Display keeps the
			// number up until Set starts the hide.
			if (animationTime < 0) {
				return;
			}

			animationTime -= Time.deltaTime;
			if (animationTime >= 0) {
				return;
			}
			switch(animationState){
			case AnimationState.CountUp:
				animationTime = countUpTime;
				// Example, counting 0 to 100: steps of 6 reach 72 (still 34 behind at 66), then
				// steps of 1 finish, 40 ticks in all. Min keeps count from passing toCount.
				if (toCount - count > 30) {
					count+=6;
				} else {
					count+=1;
				}
				count = Mathf.Min (count, toCount);
				SetNum (count);
				if (toCount == count) {
					StartDisplayAnimation();
					ChangeAnimationState (AnimationState.DisplayAnimation);
				}
				break;
			case AnimationState.DisplayAnimation:
				ChangeAnimationState (AnimationState.Display);
				break;
		    // HideAnimation only waits out 0.3 s and then ends in Hide; the fade itself was
		    // started by Set.
		    case AnimationState.HideAnimation:
		        ChangeAnimationState (AnimationState.Hide);
		        break;
			}
		}

		/// <summary>
		/// A durationPercent of 0 or less while the number is displayed starts the 0.3 s fade-out.
		/// </summary>
		public void Set (int num, float durationPercent, float expPercent)
		{
			if (animationState == AnimationState.Display) {
				if (0 >= durationPercent) {
					ChangeAnimationState (AnimationState.HideAnimation);
					StartAlphaFade(1,0,hideAnimationTime);
				}
			}
			specialExpPercent = expPercent;
			if (num == toCount)return;
			// While hidden, a count of 0 resets the counter and the white font without showing
			// anything.
			if (animationState == AnimationState.Hide && num == defaultNum) {
				InitCount ();
				return;
			}
			// A drop below the target while visible is ignored. From Hide, a lower count such as
			// 10 after 50 jumps straight to 10 on the first tick, because Min clamps the stepped
			// count.
			if (num < toCount && animationState != AnimationState.Hide) {
				return;
			}
			// Targets above 999 are capped at 999.
			if (num > maxNum) {
				num = maxNum;
			}
			toCount = num;
			ChangeAnimationState (AnimationState.CountUp);
			// Any running pop or fade is cancelled, and the number is shown at half alpha and 0.8
			// scale while counting.
			CancelTween ();
			SetAlpha (0.5f);
			SetScale(countUpScale);
		}

		/// <summary>
		/// Pops the number from 2x to 1x scale with ease-out-expo while alpha fades from 0 to 1
		/// over 0.15 s. A zero duration shows it at once instead.
		/// </summary>
		private void StartDisplayAnimation () {
			if (displayAnimationTime == 0) {
				SetAlpha(1);
            	SetScale(Vector3.one);
				return;
			}
			StartAlphaFade(0,1,displayAnimationTime);
			SetAlpha (0.5f);
			SetScale(comboStartScale);
			scaleTween = LeanTween.scale (transform as RectTransform, Vector3.one, displayAnimationTime).setEase (LeanTweenType.easeOutExpo);
		}

		private void CancelTween () {
			if (scaleTween != null) {
				LeanTween.cancel (scaleTween.id);
			}
			if (alphaTween != null) {
				LeanTween.cancel (alphaTween.id);
			}
		}

		private void ChangeAnimationState (AnimationState state) {
			animationState = state;

			switch(state){
				case AnimationState.CountUp:
					animationTime = countUpTime;
					break;
				case AnimationState.DisplayAnimation:
					animationTime = displayAnimationTime;
					break;
				case AnimationState.HideAnimation:
		            animationTime = hideAnimationTime;
					break;
			}
		}

		private void SetNum (int num) {
			count = num;
			// Any multiplier other than exactly 1 turns the text red.
			if (specialExpPercent != EXP_DEFUALT) {
				hitValue.font = redFont;
				hitValue.material = redFontMaterial;
				hitValue.text = num.ToString();
			} else {
				hitValue.text = num.ToString();
			}
		}

		private void StartAlphaFade (float fromAlphaValue, float toAlphaValue, float time) {
			alphaTween = LeanTween.value (
				this.gameObject, 
				fromAlphaValue, 
				toAlphaValue,
				time
			).setOnUpdate(
				(float value)=>{
				canvasGroup.alpha = value;
				}
			);
		}

		/// <summary>
		/// Resets both counts to 0 and restores the white font captured in Start.
		/// </summary>
		private void InitCount () {
			count = defaultNum;
			toCount = defaultNum;
			hitValue.font = whiteFont;
			hitValue.material = whiteFontMaterial;
		}

		private void SetAlpha (float alphaValue) {
			canvasGroup.alpha = alphaValue;
		}

		private void SetScale (Vector3 scale) {
			this.transform.localScale = scale;
		}
	}
}
