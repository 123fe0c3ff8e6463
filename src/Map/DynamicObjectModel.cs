/*
 * Tracks an animated map object's speed, pause and culling state, and runs tinted color effects
 * over time through overridable color setters. Speed changes are stored as a ratio and multiplied
 * into the animator's speed, so pause, resume and reset can divide them back out. Before motion
 * sound and voice events reach the sound engine or voice player, they are gated by the destroyed
 * flag and by the disable flags. There are two color effects: a prioritized additive flash with a
 * hold and a fade-out, and a buff or debuff tint that fades in, fades out, then waits. These
 * advance only when UpdateBlinkState, UpdateAdditionalColor and UpdateBuffColor are called with
 * the elapsed time, and UpdateColorState decides which effect wins when a flash and a tint
 * overlap.
 */
using Jalsato.Service.Noraneco.Sound;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// 動的オブジェクトモデルのクラス
	/// </summary>
	public class DynamicObjectModel : ObjectModel
	{
		/// <summary>
		/// 色変更のプライオリティ
		/// </summary>
		public enum ChangedColorPriority
		{
			/// <summary>
			/// ChangeAdditionalColor compares these numeric values and drops a request only when
			/// the current priority is strictly greater, so a request of equal priority replaces
			/// the running one.
			/// </summary>
			Low = 0,
			Damage = 1,
			Charge = 40,
			Dodge = 50,
			/// <summary>
			/// This is the level used by blink pulses, so while a blink is running only another
			/// request at this level can replace it.
			/// </summary>
			invincible = 99
		}

		/// <summary>
		/// Stored as an int in buffFadeState. FadeIn, FadeOut and Wait count as a running tint in
		/// UpdateColorState, while Reset is a one-shot request for UpdateBuffColor to restore white
		/// multiplicative color.
		/// </summary>
		public enum BuffColorState
		{
			Reset = -2,
			None = -1,
			FadeIn = 0,
			FadeOut,
			Wait
		}

		/// <summary>
		/// Additive color used for each blink pulse.
		/// </summary>
		private static readonly Color blinkColor = new Color(0.59f, 0.59f, 0.59f, 1f);
		/// <summary>
		/// Default additive color that FlashColor() uses when no color is given.
		/// </summary>
		protected readonly static Color flashColor = new Color(0.9f, 0.9f, 0.9f, 1.0f);

		/// <summary>
		/// ボイスプレイヤー
		/// </summary>
		protected VoicePlayer voicePlayer = null;
	
		/// <summary>
		/// HPバー出力ポインター
		/// </summary>
		protected GameObject hpBarPointer = null;

		/// <summary>
		/// モデルアニメーター
		/// </summary>
		protected Animator modelAnimator = null;

		/// <summary>
		/// アニメーション制御モード
		/// </summary>
		protected AnimatorCullingMode defaultCullingMode;

		/// <summary>
		/// 前回起動したトリガー
		/// </summary>
		protected string prevPlayedTrigger { get; private set; }

		/// <summary>
		/// モーション動作音イベント再生の無効化
		/// </summary>
		protected bool disableMotionSoundEvent { get; private set; }

		/// <summary>
		/// Holds the sound engine id of the last motion sound, with -1 meaning none;
		/// StopMotionSound only stops ids greater than zero.
		/// </summary>
		protected int motionSoundId = -1;

		/// <summary>
		/// アニメーションの一時停止
		/// </summary>
		protected bool isPausingAnimation = false;

		/// <summary>
		/// アニメーションスピードを変更済みか
		/// </summary>
		protected bool isChangeAnimationSpeed = false;

		/// <summary>
		/// アニメーション動作音用の再生スピード割合
		/// </summary>
		protected float animationSpeedRatio = 1.0f;

		/// <summary>
		/// 前回再生速度
		/// </summary>
		private float prevModelAnimationSpeed = 1.0f;

		/// <summary>
		/// アニメーションの状態制御モードを変更中かどうか
		/// </summary>
		private bool isChangingAnimationCullingMode = false;

		/// <summary>
		/// 色変更アクションのプライオリティ
		/// </summary>
		private int playAddColorPriority = (int)ChangedColorPriority.Low;

		/// <summary>
		/// 点滅中かどうか
		/// </summary>
		private bool isBlink = false;

		/// <summary>
		/// 点滅経過時間
		/// </summary>
		private float blinkElapsedTime = 0f;

		//点滅間隔(秒)
		private const float BLINK_COUNT_RATE = 0.35f;

		/// <summary>
		/// 色変更アクションの待機時間
		/// </summary>
		private float addColorWaitTime = 0f;

		/// <summary>
		/// 色変更アクションのフェードアウト時間
		/// </summary>
		private float addColorFadeOutTime = 0f;

		/// <summary>
		/// 色変更アクションのフェードアウト時間
		/// </summary>
		private float addColorFadeOutDuration = 0f;

		/// <summary>
		/// 色変更アクション中かどうか
		/// </summary>
		private bool isChangingAddColor = false;

		/// <summary>
		/// ダメージ時の色のフェードアウト時間
		/// </summary>
		protected const float FLASH_COLOR_FADE_DURATION = 0.25f;

		/// <summary>
		/// デバフ色かどうか
		/// </summary>
		private bool isDebuff = false;

		/// <summary>
		/// バフ色のフェード基準時間
		/// </summary>
		private float buffOriginDuration = 0f;

		/// <summary>
		/// バフ色のフェードイン残り時間
		/// </summary>
		private float buffFadeInDuration = 0f;

		/// <summary>
		/// バフ色のフェードアウト残り時間
		/// </summary>
		private float buffFadeOutDuration = 0f;

		/// <summary>
		/// バフ色の待機残り時間
		/// </summary>
		private float buffWaitDuration = 0f;

		/// <summary>
		/// 色変更アクション値の設定値
		/// </summary>
		private Color addColor = Color.black;

		/// <summary>
		/// バフ色の状態
		/// </summary>
		private int buffFadeState = (int)BuffColorState.None;

		/// <summary>
		/// バフ色
		/// </summary>
		private Color buffColor = Color.black;

		/// <summary>
		/// アニメーション状態の初期化
		/// </summary>
		protected void InitAnimationState()
		{
			// Records the animator's culling mode so ResetAnimatorCullingMode can restore it after
			// ChangingAnimationCullingMode forces AlwaysAnimate.
			if(modelAnimator != null)
			{
				defaultCullingMode = modelAnimator.cullingMode;
			}
			// Clears only the bookkeeping; the animator's current speed is left as it is.
			animationSpeedRatio = 1.0f;
			prevModelAnimationSpeed = 1.0f;

			isChangeAnimationSpeed = false;
			isPausingAnimation = false;
		}

		/// <summary>
		/// Multiplies the animator's current speed and first divides out any ratio already applied,
		/// so factors don't stack. For example, with a ratio of 2 in effect, asking for 0.5
		/// multiplies by 0.25 and takes speed 2 back to 0.5. Zero is rejected, because the stored
		/// ratio is later used as a divisor.
		/// </summary>
		public virtual void ChangeMotionSpeed(float speed)
		{
			if(speed == 0)
			{
				return;
			}

			float a = speed;
			if(isChangeAnimationSpeed)
			{
				if(speed == animationSpeedRatio)
				{
					return;
				}
				a /= animationSpeedRatio;
			}

			isChangeAnimationSpeed = true;
			animationSpeedRatio = speed;

			// While paused, the ratio is only stored; ResumeAnimation applies it by multiplying
			// the saved base speed.
			if(isPausingAnimation)
			{
				return;
			}

			if(modelAnimator != null)
			{
				modelAnimator.speed *= a;
			}
		}

		/// <summary>
		/// Divides the ratio back out, so animator speed 1.5 with ratio 1.5 returns to 1. While
		/// paused, only the ratio is reset, because ResumeAnimation rebuilds the speed from the
		/// saved base speed times the ratio.
		/// </summary>
		public virtual void ResetMotionSpeed()
		{
			if(!isChangeAnimationSpeed)
			{
				return;
			}
			isChangeAnimationSpeed = false;

			if(isPausingAnimation)
			{
				animationSpeedRatio = 1.0f;
				return;
			}

			if(modelAnimator != null)
			{
				// A non-positive ratio is treated as 1, which leaves the speed unchanged instead
				// of dividing by zero or flipping its sign.
				if(animationSpeedRatio <= 0.0f)
				{
					animationSpeedRatio = 1.0f;
				}

				modelAnimator.speed /= animationSpeedRatio;
			}

			animationSpeedRatio = 1.0f;
		} 

		/// <summary>
		/// アニメーションを一時停止
		/// </summary>
		public override void PauseAnimation()
		{
			if(isPausingAnimation)
			{
				return;
			}

			// Guards the division below; a non-positive ratio falls back to 1.
			if(animationSpeedRatio <= 0.0f)
			{
				animationSpeedRatio = 1.0f;
			}

			if(modelAnimator != null)
			{
				// Saves the base speed with the ratio divided out, so a ratio changed during the
				// pause is still applied on resume. For example, speed 2 with ratio 2 saves 1.
				prevModelAnimationSpeed = modelAnimator.speed / animationSpeedRatio;
				modelAnimator.speed = 0.0f;
			}
			isPausingAnimation = true;
		}

		/// <summary>
		/// アニメーションを再開
		/// </summary>
		public override void ResumeAnimation()
		{
			if(!isPausingAnimation)
			{
				return;
			}

			if(modelAnimator != null)
			{
				// With a saved base speed of 1 and the ratio changed to 0.5 while paused, the
				// animator resumes at 0.5.
				modelAnimator.speed = prevModelAnimationSpeed * animationSpeedRatio;
			}
			isPausingAnimation = false;
		}

		/// <summary>
		/// アニメーションスピードを設定
		/// </summary>
		public override void ChangeAnimationSpeed(float speed)
		{
			// Sets the speed directly and skips the ratio and pause bookkeeping, so a later
			// ResetMotionSpeed or ResumeAnimation works from whatever value is set here.
			if(modelAnimator != null)
			{
				modelAnimator.speed = speed;
			}
		}

		/// <summary>
		/// アニメーションの状態制御モードを戻す
		/// </summary>
		protected void ResetAnimatorCullingMode(bool force = false)
		{
			if(modelAnimator != null)
			{
				// Without force, the default is restored only after ChangingAnimationCullingMode
				// has recorded a change; force restores it even when none was recorded.
				if (force || isChangingAnimationCullingMode == true)
				{
					modelAnimator.cullingMode = defaultCullingMode;
					isChangingAnimationCullingMode = false;
				}
			}
		}
		
		/// <summary>
		/// 指定トリガーのアニメーションを起動する
		/// </summary>
		/// <param name="triggerName">アニメーショントリガー名</param>
		protected void PlayAnimation(string triggerName)
		{
			if(modelAnimator == null)
			{
				return;
			}
			// Clears the previous trigger first, because an Animator trigger stays set until a
			// transition consumes it and could otherwise fire after the new one.
			if(!string.IsNullOrEmpty(prevPlayedTrigger))
			{
				modelAnimator.ResetTrigger(prevPlayedTrigger);
			}
			modelAnimator.SetTrigger(triggerName);			
			prevPlayedTrigger = triggerName;
		}
		
		/// <summary>
		/// モーションによる効果音を停止します
		/// </summary>
		protected void StopMotionSound()
		{
			// Resetting the id keeps a second call from sending the same id to the sound engine
			// again.
			if(motionSoundId > 0)
			{
				NoranecoSoundEngine.GetInstance().Stop(motionSoundId, false, -1f);
				motionSoundId = -1;
			}
		}
		
		/// <summary>
		/// HPバー出力ポインターを設定する
		/// </summary>
		/// <param name="gObj">HPバー出力ポインタのGameObject</param>
		public void SetHpBarPointer(GameObject gObj)
		{
			this.hpBarPointer = gObj;
		}
		
		/// <summary>
		/// HPバー出力ポインターを取得する
		/// </summary>
		/// <returns>HPバー出力ポインターのGameObject</returns>
		public GameObject GetHpBarPointer()
		{
			return hpBarPointer;
		}
		
		/// <summary>
		/// モーション再生イベントの有効化
		/// </summary>
		public override void EnableMotionEvent()
		{
			base.EnableMotionEvent();
			EnableMotionSoundEvent();
		}
		
		/// <summary>
		/// モーション再生イベントの無効化
		/// </summary>
		public override void DisableMotionEvent()
		{
			// Turns off both effect and sound events; TriggerPlay returns early only when both are
			// off.
			DisableMotionEffectEvent();
			DisableMotionSoundEvent();
		}

		/// <summary>
		/// モーション動作音再生イベントの有効化
		/// </summary>
		public void EnableMotionSoundEvent()
		{
			disableMotionSoundEvent = false;
		}
		
		/// <summary>
		/// モーション動作音再生イベントの無効化
		/// </summary>
		public void DisableMotionSoundEvent()
		{
			disableMotionSoundEvent = true;
		}

		/// <summary>
		/// アイドル
		/// </summary>
		public virtual void PerformanceIdle() { }

		/// <summary>
		/// 走行
		/// </summary>
		public virtual void PerformanceRun() { }

		/// <summary>
		/// ブレス開始
		/// </summary>
		public virtual void PerformanceBlowStart() { }

		/// <summary>
		/// ブレス打ち切り
		/// </summary>
		public virtual void PerformanceBlowEnd() { }

		/// <summary>
		/// 横転
		/// </summary>
		public virtual void PerformanceLying() { }

		/// <summary>
		/// 効果発動
		/// </summary>
		public override void TriggerPlay(string value)
		{
			// Forwards to PlayFunc while either effect or sound events are still enabled.
			if(isDestroied ||
				(disableMotionEffectEvent == true
					&& disableMotionSoundEvent == true))
			{
				return;
			}
			PlayFunc(value);
		}

		/// <summary>
		/// サウンド再生
		/// </summary>
		/// <param name="assetName">アセットネーム</param>
		public override void TriggerPlaySound(string assetName)
		{
			if(isDestroied ||
				disableMotionSoundEvent)
			{
				return;
			}
			// Queues the sound instead of playing it. When the queued PlaySound runs it checks the
			// destroyed and disable flags again, so disabling after queueing still suppresses the
			// sound.
			this.triggerPlayQueue.Enqueue(new Tuple<Action<string>, string>(PlaySound, assetName));
		}

		/// <summary>
		/// サウンドを再生する
		/// </summary>
		/// <param name="assetName"></param>
		protected override void PlaySound(string assetName)
		{
			if(isDestroied ||
				disableMotionSoundEvent)
			{
				return;
			}
			// Keeps the returned id for StopMotionSound; a newer sound overwrites the id of an
			// earlier one.
			this.motionSoundId = NoranecoSoundEngine.GetInstance().Play(assetName, false, 0.5f);
		}

		/// <summary>
		/// アタック用ボイス再生
		/// </summary>
		public override void TriggerPlayAttackVoice()
		{
			if(isDestroied ||
				disableMotionSoundEvent)
			{
				return;
			}
			// Voice playback is skipped when no voice player has been assigned.
			if(voicePlayer != null)
			{
				voicePlayer.PlayAttack();
			}
		}

		/// <summary>
		/// 一撃用攻撃ボイス再生
		/// </summary>
		public override void TriggerPlayFinishAttackVoice()
		{
			if(isDestroied ||
				disableMotionSoundEvent)
			{
				return;
			}
			if(voicePlayer != null)
			{
				voicePlayer.PlayFinishAttack();
			}
		}

		/// <summary>
		/// 叫び再生
		/// </summary>
		/// <param name="index">叫びIndex</param>
		public override void TriggerPlayHeavyAttackVoice(int index)
		{
			if(isDestroied ||
				disableMotionSoundEvent)
			{
				return;
			}
			if(voicePlayer != null)
			{
				voicePlayer.PlayHeavyAttack(index);
			}
		}

		/// <summary>
		/// アニメーションの状態制御モードを変更
		/// </summary>
		public override void TriggerChangingAnimationCullingMode()
		{
			// Gated by the effect-event flag, not the sound flag.
			if(isDestroied ||
				disableMotionEffectEvent == true)
			{
				return;
			}
			ChangingAnimationCullingMode();
		}

		/// <summary>
		/// デフォルトアニメーションの状態制御モードを変更
		/// ※jump,landなど画面外でモーションが消えた時の挙動がおかしくなるため、デフォルトモードを上書きする
		/// </summary>
		public void ChangingDefaultAnimationCullingMode(AnimatorCullingMode mode)
		{
			// Changes only the stored default that ResetAnimatorCullingMode restores; the
			// animator's current mode is not touched.
			defaultCullingMode = mode;
		}

		/// <summary>
		/// アニメーションの状態制御モードを変更
		/// モーションが常に更新されるように cullingModeを AlwaysAnimate にする。
		/// 必要に応じて ResetAnimatorCullingMode で戻す。
		/// 自オブジェクトのモーションイベントで Reset* を呼び出してもOK。
		/// </summary>
		public void ChangingAnimationCullingMode()
		{
			if(modelAnimator != null)
			{
				modelAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				// The flag tells a non-forced ResetAnimatorCullingMode that there is something to
				// undo; with no animator, nothing is recorded.
				isChangingAnimationCullingMode = true;
			}
		}

		/// <summary>
		/// ボイスプレイヤーを取得
		/// </summary>
		/// <returns>ボイスプレイヤー</returns>
		public VoicePlayer GetVoicePlayer()
		{
			return voicePlayer;
		}

		/// <summary>
		/// 色添加を変更する
		/// </summary>
		/// <param name="c">変更する色</param>
		/// <param name="waitDuration">変更時間</param>
		/// <param name="fadeOutDuration">フェードアウト時間</param>
		/// <param name="priority">変更する色の設定値（設定値が大きい方を優先して再生する）</param>
		protected void ChangeAdditionalColor(Color c, float waitDuration, float fadeOutDuration, ChangedColorPriority priority)
		{
			// A request at equal or higher priority replaces the running flash and restarts its
			// timers, and a lower one is dropped. The raised priority holds until the fade ends or
			// until UpdateColorState or ResetColorState lowers it.
			if(playAddColorPriority > (int)priority) {
				return;
			}
			this.addColorWaitTime = waitDuration;
			this.addColorFadeOutTime = fadeOutDuration;
			// The fade-out time counts down, while this duration stays fixed as the divisor for
			// the fade ratio.
			this.addColorFadeOutDuration = fadeOutDuration;
			this.addColor = c;
			isChangingAddColor = true;
			playAddColorPriority = (int)priority;
		}

		/// <summary>
		/// デバフ用シェーダーを乗算する
		/// </summary>
		/// <param name="targetColor">デバフ用の色</param>
		/// <param name="duration">効果時間</param>
		public override void SetBuffColor(Color targetColor, float duration, bool isAdditional)
		{
			// When isAdditional is false the tint is a debuff drawn through the multiplicative
			// color; when it is true, the additive color is used.
			isDebuff = !isAdditional;
			buffColor = targetColor;
			// The fixed 0.6 s wait is taken out of the duration and the rest is split between
			// fade-in and fade-out. For example, duration 2 gives 0.7 s in, 0.7 s out, then the
			// 0.6 s wait.
			buffWaitDuration = 0.6f;
			buffOriginDuration = (duration - buffWaitDuration) / 2;
			buffFadeInDuration = buffOriginDuration;
			buffFadeOutDuration = buffOriginDuration;
			buffFadeState = (int)BuffColorState.FadeIn;
		}

		/// <summary>
		/// 添加色を設定する
		/// </summary>
		/// <param name="color">添加色</param>
		protected virtual void SetAdditionalColor(Color color){}

		/// <summary>
		/// 乗算色を設定する
		/// </summary>
		/// <param name="color">乗算色</param>
		protected virtual void SetMulitpleColor(Color color){}

		/// <summary>
		/// 添加色のグラデーションを設定する
		/// </summary>
		/// <param name="gradation">グラデーション</param>
		protected virtual void SetAdditionalGradation(float gradation){}

		/// <summary>
		/// 点滅再生
		/// </summary>
		public override void PlayBlink()
		{
			if(isBlink)
			{
				return;
			}

			// Starts one pulse at once. UpdateBlinkState re-issues a pulse every BLINK_COUNT_RATE
			// seconds, and each pulse fades over that same span, so the pulses run back to back.
			this.ChangeAdditionalColor(blinkColor, 0.0f, BLINK_COUNT_RATE, ChangedColorPriority.invincible);
			this.blinkElapsedTime = 0f;
			isBlink = true;
		}
		
		/// <summary>
		/// 点滅停止
		/// </summary>
		public override void StopBlink()
		{
			// Stops new pulses only; the pulse already running finishes its fade and keeps the
			// high priority until then.
			isBlink = false;
		}
		
		/// <summary>
		/// 点滅更新
		/// </summary>
		protected void UpdateBlinkState(float delta)
		{
			if(isBlink)
			{
				blinkElapsedTime += delta;
				
				// With 0.1 s ticks, the fourth tick reaches 0.4 and starts the next pulse. The
				// counter resets to 0 and drops the 0.05 overshoot.
				if(blinkElapsedTime >= BLINK_COUNT_RATE)
				{
					this.ChangeAdditionalColor(blinkColor, 0.0f, BLINK_COUNT_RATE, ChangedColorPriority.invincible);
					blinkElapsedTime = 0f;
				}
			}
		}

		/// <summary>
		/// ダメージ時の色を点滅させる
		/// </summary>
		public override void FlashColor()
		{
			FlashColor(flashColor);
		}

		public override void FlashColor(Color color)
		{
			// Uses Low priority, so the flash is dropped while a blink is running and gives way to
			// a running buff tint in UpdateColorState.
			ChangeAdditionalColor(color, 0.0f, FLASH_COLOR_FADE_DURATION, ChangedColorPriority.Low);
		}

		protected void UpdateColorState()
		{
			// Acts only when a flash and a buff tint in FadeIn, FadeOut or Wait are active at the
			// same time.
			if(isChangingAddColor && buffFadeState > (int)BuffColorState.None)
			{
				// A flash above Low cancels the tint. A debuff goes to Reset so UpdateBuffColor
				// restores white, while an additive buff simply stops.
				if(playAddColorPriority > (int)ChangedColorPriority.Low)
				{
					if(isDebuff)
					{
						buffFadeState = (int)BuffColorState.Reset;
					}
					else
					{
						buffFadeState = (int)BuffColorState.None;
					}
					return;
				}
				else
				{
					// A Low flash gives way: it is dropped and the buff tint keeps drawing.
					playAddColorPriority = (int)ChangedColorPriority.Low;
					isChangingAddColor = false;
				}
			}
		}

		/// <summary>
		/// 添加色を更新する
		/// </summary>
		protected void UpdateAdditionalColor(float delta)
		{
			if(isChangingAddColor)
			{
				// During the hold, the full color and gradation 1 are reapplied on every call.
				this.addColorWaitTime -= delta;
				
				if(addColorWaitTime > 0.0f)
				{
					SetAdditionalColor(addColor);
					SetAdditionalGradation(1.0f);
				}
				else
				{
					this.addColorFadeOutTime -= delta;
					
					// A zero fade-out duration never reaches the division, because the first fade
					// update goes straight to black.
					if(addColorFadeOutTime > 0.0f)
					{
						// t falls from 1 to 0. With a 0.25 s fade and 0.1 s left, t is 0.4 and the
						// color is 40% of addColor.
						float t = addColorFadeOutTime / addColorFadeOutDuration;
						SetAdditionalColor(Color.Lerp(Color.black, addColor, t));

						SetAdditionalGradation(t);
					}
					else
					{
						SetAdditionalColor(Color.black);
						SetAdditionalGradation(0.0f);

						// Lowering the priority at the end lets any later request, even a Low one,
						// be accepted.
						playAddColorPriority = (int)ChangedColorPriority.Low;
						isChangingAddColor = false;
					}
				}
			}
		}

		/// <summary>
		/// デバフ追加色を更新
		/// </summary>
		protected void UpdateBuffColor(float delta)
		{
			if(buffFadeState >= (int)BuffColorState.None)
			{
				if(buffFadeState == (int)BuffColorState.FadeIn)
				{
					buffFadeInDuration -= delta;
					// When duration is 0.6 s or less the origin is zero or negative, so both fades
					// end on their first update and the division is never reached.
					if(buffFadeInDuration > 0.0f)
					{
						if(isDebuff)
						{
							// The ratio falls from 1 to 0, moving the color from white, or black
							// for additive, toward buffColor; halfway through it is an even mix.
							SetMulitpleColor(Color.Lerp(buffColor, Color.white, buffFadeInDuration / buffOriginDuration));
						}
						else
						{
							SetAdditionalColor(Color.Lerp(buffColor, Color.black, buffFadeInDuration / buffOriginDuration));
						}
					}
					else
					{
						if(isDebuff)
						{
							SetMulitpleColor(buffColor);
						}
						else
						{
							SetAdditionalColor(buffColor);
						}
						buffFadeState = (int)BuffColorState.FadeOut;
					}
				}
				else if(buffFadeState == (int)BuffColorState.FadeOut)
				{
					buffFadeOutDuration -= delta;
					if(buffFadeOutDuration > 0.0f)
					{
						if(isDebuff)
						{
							// Reverses the fade-in, going from buffColor back to white, or to
							// black for additive.
							SetMulitpleColor(Color.Lerp(Color.white, buffColor, buffFadeOutDuration / buffOriginDuration));
						}
						else
						{
							SetAdditionalColor(Color.Lerp(Color.black, buffColor, buffFadeOutDuration / buffOriginDuration));
						}
					}
					else
					{
						if(isDebuff)
						{
							// A debuff is set exactly to white before the wait starts.
							SetMulitpleColor(Color.white);
						}
						buffFadeState = (int)BuffColorState.Wait;
					}
				}
				else
				{
					// Counts down the 0.6 s set in SetBuffColor, then ends the cycle.
					buffWaitDuration -= delta;
					if(buffWaitDuration <= 0.0f)
					{
						buffFadeState = (int)BuffColorState.None;
					}
				}
			}
			else if(buffFadeState == (int)BuffColorState.Reset)
			{
				// Reset is set by UpdateColorState when a higher-priority flash cancels a debuff,
				// and it restores the multiplicative color once.
				SetMulitpleColor(Color.white);
				buffFadeState = (int)BuffColorState.None;
			}
		}

		/// <summary>
		/// 色変更の状態を初期化
		/// </summary>
		protected void ResetColorState()
		{
			// Clears flash, blink and buff state without writing any color, so the last applied
			// colors stay until something sets them again.
			this.isChangingAddColor = false;
			this.playAddColorPriority = (int)ChangedColorPriority.Low;
			buffFadeState = (int)BuffColorState.None;
			this.isBlink = false;
		}
	}//DynamicObjectModel
}//Jalsato.Service.Noraneco.Map
