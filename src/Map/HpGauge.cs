using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// HPゲージの実装
	/// </summary>
	public class HpGauge : Gauge
	{
		/// <summary>
		/// ゲージ本体
		/// </summary>
		public Slider mainParam;
		/// <summary>
		/// １ゲージ消費後の残り分を表す（追従して移動する部分）
		/// </summary>
		public Slider subParam;

		/// <summary>
		/// 現在の値
		/// </summary>
		private float currentValue;
		/// <summary>
		/// 目標になる値（移動終了後に適用される）
		/// </summary>
		private float targetValue;
		/// <summary>
		/// subParamが追従中ならtrue
		/// </summary>
		private bool isTween;
		/// <summary>
		/// subParamの最大値
		/// </summary>
		private float maxValue;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HpGauge() : base()
		{
		}

		/// <summary>
		/// ゲージを初期化する
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Max.</param>
		/// <param name="current">Current.</param>
		/// <param name="shownZPos">Shown Z position.</param>
		/// <param name="hiddenZPos">Hidden Z position.</param>
		public override void Init(Gauge.TweenType type, float min, float max, float current, float shownZPos, float hiddenZPos)
		{
			// If either slider is unassigned the gauge stays uninitialised, and later SetValue
			// calls dereference the null slider.
			if (mainParam == null || subParam == null)
				return;
			Init(type, shownZPos, hiddenZPos);

			mainParam.minValue = min;
			mainParam.maxValue = max;
			maxValue = max;
			subParam.minValue = min;
			subParam.maxValue = max;
			// -1 forces the first SetValue to apply even when current equals the previous value.
			currentValue = -1;
			SetValue(current, true);
		}

		/// <summary>
		/// ゲージ値を更新する
		/// </summary>
		/// <param name="value">表示に適用する値</param>
		/// <param name="isImmediately">追従させず即座に適用する(trueの場合)</param>
		public override void SetValue(float value, bool isImmediately)
		{
			if (currentValue != value || targetValue != value) {
				mainParam.value = value;
				// While a catch-up is running, a new value only moves the main bar and the target;
				// the trailing bar keeps its catch-up toward the newest target.
				if (!isTween || isImmediately) {
					// 値が変更される可能性がある場合、追従させる
					isTween = !isImmediately && IsMeetsTweenCondition(subParam.value, value);
					if (!isTween) {
						// 追従する条件に満たなければ値を変更する
						subParam.value = value;
					} else {
						// 追従する条件が満たされた場合、ゲージを変化させず
						// 目標値を挿入しておく（後にループ中で追従させる）
						subParam.value = targetValue;
					}
					// During a catch-up this records the old target, not the new value, so a later
					// call with the same value still goes through.
					currentValue = subParam.value;
				}
				targetValue = value;
			}
		}

		/// <summary>
		/// MonoBehaviourで実装している更新ループから呼ばれる
		/// 移動中（isTween）であればゲージを目標値に対して移動させる
		/// </summary>
		public void Update()
		{
			if (isTween) {
				// 残り分を表すゲージを移動させる
				float step = Time.deltaTime * maxValue * TWEEN_RETIO;
				float current = Mathf.MoveTowards(subParam.value, targetValue, step);
				// With TweenType.Both this stays true, so the trailing bar simply settles on the
				// target and keeps stepping by zero.
				isTween = IsMeetsTweenCondition(current, targetValue);
				if (!isTween) {
					// 追従条件を満たさなければ、目標値をsubParam.valueに適用する
					subParam.value = targetValue;
					currentValue = targetValue;
				} else {
					subParam.value = current;
				}
			}
		}
	}
}
