/*
 * Drives an SP bar whose fill is the x scale of mainBar. The bar moves either at once or a step
 * per frame toward a target, a decoration sprite flashes while the bar is full, and the whole
 * gauge can be faded out on request. SetValue chooses between an immediate and a gradual update.
 * Update advances the tween and then either fades the gauge or animates the flash, and
 * ChangeDecorationStage turns the flash on or off whenever the bar settles. Init must be called
 * before use because it sets maxValue and clears the state the other methods read.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Obsafen.Map
{
	public class FieldSpGauge : FieldGauge
	{
		// ゲージの部品
		public Transform mainBar;
		// 満タン時の装飾部品
		public SpriteRenderer flashObject;

		// 現ゲージ値
		private float currentValue;
		// 現ゲージ値(メインバー
		private float currentMainValue;
		// 変更先ゲージ値(メインバー
		private float targetValue;
		// 移行中かどうか(メインバー
		private bool isTween;
		// ゲージ最大値
		private float maxValue;
		// 0～360度に数値を格納する
		private float degree;
		// 装飾使用中か
		private bool flashing;
		// フェードアウト使用中か
		private bool isFadeOut;
		// フェードアウトに使用する時間
		private float fadeRemainDuration;

		/// <summary>
		/// Initialises the bar empty, then jumps to current without tweening.
		/// </summary>
		public void Init(TweenType type, float current, float max, float shownZPos, float hiddenZPos)
		{
			if (mainBar == null)
			{
				return;
			}

			Init(type, max, shownZPos, hiddenZPos);

			SetValue(current, true);
		}

		public override void Init(TweenType type, float max, float shownZPos, float hiddenZPos)
		{
			if (mainBar == null)
			{
				return;
			}

			Init(type, shownZPos, hiddenZPos);

			// パラメータ初期化
			maxValue = max;
			// -1 differs from any real value, so the SetValue(0f, true) below is not skipped as
			// unchanged.
			currentValue = -1;
			currentMainValue = -1;
			isFadeOut = false;

			// 表示アルファをまず100％に
			SetAlpha(1.0f);
			// 装飾ものは最初は見えない
			SetAlphaForDecotation(0.0f);
			// ゲージ自体は空
			SetValue(0f, true);
		}

		public override void SetValue(float value, bool isImmediately)
		{
			// An unchanged value leaves any running tween and the flash state as they are.
			if (currentValue == value)
			{
				// 現ゲージ値と同じ値ならば何もしない
			}
			else
			{
				// 即座に反映する？
				isTween = (isImmediately || (!IsMeetsTweenCondition(currentMainValue, value)) ? false : true);

				// Tweening happens only when the update is not forced immediate and the base-class
				// condition accepts moving from the shown value to the new one. Otherwise the bar
				// jumps now. When tweening, the bar first snaps to the old target, so an
				// unfinished tween ends there and the new one starts from it.
				if (isTween == false)
				{
					// 即座に反映する場合、すぐに値を反映させ遷移処理は不要
					SetMainValue(value);

					ChangeDecorationStage();
				}
				else
				{
					// 遷移中の値を見て最大値に届いていたら、常時表示物に変更指示を行う
					SetMainValue(targetValue);
				}

				// 現在の値をセット
				currentValue = value;

				// 遷移先の値をセット
				targetValue = value;
			}
		}

		// メインバーに値をセット
		private void SetMainValue( float value )
		{
			// Only the x scale changes. For example, 30 of a max of 120 gives 0.25.
			float ratio = Mathf.Clamp01(value / maxValue);
			mainBar.transform.localScale = new Vector3(ratio, mainBar.transform.localScale.y, mainBar.transform.localScale.z);
			currentMainValue = value;
		}

		// フェードアウト開始指示
		public void FadeOut()
		{
			isFadeOut = true;
			// The timer starts only when no fade is running, so repeated calls don't restart it.
			if (fadeRemainDuration <= 0.0f)
			{
				fadeRemainDuration = FADE_DURATION;
			}
		}

		public void Update()
		{
			if( OverallEffect.SharedInstance().IsPause() )
			{
				return;
			}

			// ゲージの値を段階的に変更させる
			if (isTween == true)
			{
				// The step grows with maxValue, so sweeping the full bar takes the same time for
				// any max.
				float distance = Time.deltaTime * maxValue * TWEEN_RETIO;

				float nextValue = Mathf.MoveTowards(currentMainValue, targetValue, distance);

				// The tween stops when the target is reached or the base condition no longer
				// allows it. The bar then snaps to the target and the flash is updated.
				isTween = nextValue != targetValue && IsMeetsTweenCondition(nextValue, targetValue);
				if (isTween == false)
				{
					SetMainValue(targetValue);
					currentValue = targetValue;

					ChangeDecorationStage();
				}
				else
				{
					SetMainValue(nextValue);
				}
			}

			// Once the timer runs out, this branch stops and the flash animation resumes in the
			// else branch.
			if ((isFadeOut == true) && (fadeRemainDuration > 0.0f))
			{
				// フェードアウト中はスプライトのアルファ値の減衰を行う
				fadeRemainDuration -= Time.deltaTime;
				float alpha = fadeRemainDuration / FADE_DURATION;
				SetAlpha(alpha);
				SetAlphaForDecotation( 0.0f );
			}
			else
			{
				// フェードアウト指示がない場合は装飾を加える
				UpdateDecorationColor();
			}
		}

		// 装飾領域のカラー値を更新する
		private void UpdateDecorationColor()
		{
			if (flashObject != null)
			{
				if (flashing == true)
				{
					// サインカーブからα値を算出する
					float a = Mathf.Abs(Mathf.Sin(degree * Mathf.Deg2Rad));
					// The absolute sine of degree rises and falls twice per 360 degrees. With
					// degree advancing 10 per frame, a full cycle lasts 36 frames.
					flashObject.color = new Color(flashObject.color.r, flashObject.color.g, a, 1.0f);
					// 度を10度ずつずらす
					degree += 10;
					if (degree >= 360)
					{
						degree -= 360;
					}
				}
			}
		}

		// 装飾領域の常時表示部分を変更
		private void ChangeDecorationStage()
		{
			if (flashObject != null)
			{
				// The comparison is exact, so the flash turns on only when the main value equals
				// maxValue.
				if (currentMainValue == maxValue)
				{
					degree = 0;
					// αの低下をやめる
					AppearDecotation();
				}
				else
				{
					// αの低下を再開する
					DisappearDecotation();
				}
			}
		}

		// 装飾を見えるようにする
		private void AppearDecotation()
		{
			if (flashObject != null)
			{
				if (flashing == false)
				{
					flashObject.color = new Color(flashObject.color.r, flashObject.color.g, flashObject.color.b, 1.0f);
					flashing = true;
				}
			}
		}

		// 装飾を見えなくする
		private void DisappearDecotation()
		{
			if (flashObject != null)
			{
				if (flashing == true)
				{
					flashObject.color = new Color(flashObject.color.r, flashObject.color.g, flashObject.color.b, 0.0f);
					flashing = false;
				}
			}
		}

		// 装飾領域のカラー値を更新する
		private void SetAlphaForDecotation(float a)
		{
			if (flashObject != null)
			{
				flashObject.color = new Color(flashObject.color.r, flashObject.color.g, flashObject.color.b, a);
			}
		}
	}
}
