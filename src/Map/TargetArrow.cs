using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// ターゲットの対象を表示する矢印
	/// </summary>
	public class TargetArrow : MonoBehaviour
	{
		// フェードアウトに使う時間（単位[秒]）
		private const float FADE_DURATION = 0.8f;

		// 子SpriteRendererコンポーネント
		private SpriteRenderer[] spriteRenderers;
		// フェードアウト中かどうか
		private bool isFadeOut;
		// フェードアウトに使う残り予定時間（単位[秒]）
		private float fadeRemainDuration;

		/// <summary>
		/// Initialize components. Override from MonoBehaviour.
		/// </summary>
		private void Awake()
		{
			spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// Resetting the remaining time lets the next FadeOut start a full 0.8 s fade.
			isFadeOut = false;
			fadeRemainDuration = 0;
			SetAlpha(1);
		}

		/// <summary>
		/// フェードアウトを開始
		/// </summary>
		public void FadeOut()
		{
			isFadeOut	= true;
			// Calling FadeOut again during a fade does not restart it.
			if (fadeRemainDuration <= 0) {
				fadeRemainDuration = FADE_DURATION;
			}
		}

		/// <summary>
		/// 更新ループ
		/// </summary>
		public void Update()
		{
			if (OverallEffect.SharedInstance().IsPause())
				return;

			if (isFadeOut && fadeRemainDuration > 0) {
				fadeRemainDuration -= Time.deltaTime;
				// On the last frame the value can drop below zero; it then stays there because the
				// loop stops once the time runs out.
				SetAlpha(fadeRemainDuration / FADE_DURATION);
			}
		}

		/// <summary>
		/// スプライトレンダラのアルファ値を変更する
		/// </summary>
		/// <param name="a">アルファ値([0, 1])</param>
		public void SetAlpha(float a)
		{
			if (spriteRenderers != null) {
				for (int i = spriteRenderers.Length - 1; i >= 0; i--) {
					spriteRenderers[i].color = new Color(spriteRenderers[i].color.r, spriteRenderers[i].color.g, spriteRenderers[i].color.b, a);
				}
			}
		}
	}
}
