/*
 * An SP gauge with a single slider. A new value either jumps straight in or, when the tween type
 * allows, moves there at 2 × max per second. When the gauge is full, a flashing decoration is
 * shown whose alpha follows |sin| of a phase. Init finds the slider among the children, sets its
 * range and applies the starting value at once. ChangeDecorationStage re-checks the decoration
 * only when a value is applied outright or a tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// SP用ゲージの実装
	/// </summary>
	public class SpGauge : Gauge
	{
		/// <summary>
		/// ゲージ本体
		/// </summary>
		public Slider mainParam;
		/// <summary>
		/// 装飾
		/// </summary>
		public Image flashObject;

		/// <summary>
		/// 現在の値
		/// </summary>
		private float currentValue;
		/// <summary>
		/// 目標になる値（移動終了後に適用される）
		/// </summary>
		private float targetValue;
		/// <summary>
		/// mainParamが追従中ならtrue
		/// </summary>
		private bool isTween;
		/// <summary>
		/// mainParamの最大値
		/// </summary>
		private float maxValue;
		/// <summary>
		/// 点滅処理に使う位相[度]
		/// </summary>
		private float degree;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpGauge() : base()
		{
		}

		public override void Init(Gauge.TweenType type, float min, float max, float current, float shownZPos, float hiddenZPos)
		{
			Init(type, shownZPos, hiddenZPos);

			mainParam = gameObject.GetComponentInChildren<Slider>();
			if (mainParam == null)
				return;

			mainParam.minValue = min;
			mainParam.maxValue = max;
			maxValue = max;
			// Setting -1 makes the change check in SetValue pass for the first value.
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
				// When a tween starts, the slider first jumps to the previous target. An
				// unfinished tween therefore resumes from the old target, not from where it was
				// drawn.
				isTween = !isImmediately && IsMeetsTweenCondition(mainParam.value, value);
				if (!isTween) {
					mainParam.value = value;
					ChangeDecorationStage();
				} else {
					mainParam.value = targetValue;
				}
				currentValue = mainParam.value;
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
				// ゲージを移動させる
				float step = Time.deltaTime * maxValue * TWEEN_RETIO;
				float current = Mathf.MoveTowards(mainParam.value, targetValue, step);
				// For Incremental or Decremental, the tween ends once MoveTowards reaches the
				// target.
				isTween = IsMeetsTweenCondition(current, targetValue);
				if (!isTween) {
					// 追従条件を満たさなければ、目標値をmainParam.valueに適用する
					mainParam.value = targetValue;
					currentValue = targetValue;
					ChangeDecorationStage();
				} else {
					mainParam.value = current;
				}
			}
			UpdateDecorationColor();
		}

		/// <summary>
		/// 装飾のうち、点滅する部分を計算、適用
		/// </summary>
		private void UpdateDecorationColor()
		{
			if (flashObject != null && flashObject.IsActive()) {
				// 透過度αをサインカーブで計算
				float progressAlpha = Mathf.Abs(Mathf.Sin(degree * Mathf.Deg2Rad));
				// 透過度αのみ変化させた色定義を、装飾に適用
				flashObject.color = new Color(flashObject.color.r, flashObject.color.g, flashObject.color.b, progressAlpha);
				// 内部位相値を加算、360を超えない（ループさせる）
				degree += 10f;
				if (degree >= 360f) {
					degree -= 360f;
				}
			}
		}

		/// <summary>
		/// 装飾の表示非表示状態を切り替える
		/// </summary>
		private void ChangeDecorationStage()
		{
			if (flashObject != null) {
				// Exact float equality with the maximum decides whether the flashing starts.
				if (mainParam.value == mainParam.maxValue) {
					// メインパラメータが最大値になっている場合、点滅演出を開始
					degree = 0;
					AppearDecotation();
				} else {
					DisappearDecotation();
				}
			}
		}

		/// <summary>
		/// 装飾を表示させる
		/// </summary>
		private void AppearDecotation()
		{
			// 装飾を非表示から表示に切り替える
			if (flashObject != null && !flashObject.IsActive()) {
				// 見えていなければ表示する
				flashObject.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// 装飾を隠す
		/// </summary>
		private void DisappearDecotation()
		{
			// 装飾を表示から非表示に切り替える
			if (flashObject != null && flashObject.IsActive()) {
				// 見えていれば非表示にする
				flashObject.gameObject.SetActive(false);
			}
		}
	}
}
