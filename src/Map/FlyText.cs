/*
 * A floating text that rises with an exponential ease-out over 0.6 seconds, fades its alpha over
 * the last 0.2 seconds, and then hands itself to the end callback. It is shown or hidden by
 * setting its Z position and text.enabled. Init sets those Z values, Play starts a run and Reset
 * hides it and restores full alpha for reuse. The movement freezes while OverallEffect is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Jalsato.Service.Noraneco.Map
{
	public class FlyText : MonoBehaviour
	{
		// テキストの移動に使う時間（単位[秒]）
		private const float SCROLL_DURATION = 0.6f;
		// フェードに使う時間（単位[秒]）
		private const float FADE_DURATION	= 0.2f;
		// テキストの表示開始時のオフセット[pixel]
		private const float SCROLL_START_OFFSET_Y = 35f;
		// テキストの表示終了時にテキストの座標+Yするオフセット[pixel]
		private const float SCROLL_GOAL_OFFSET_Y = 80f;
		// テキストを表示するオブジェクト
		public Text text;
		// テキストの移動終了時に呼ばれるデリゲート
		private Action<FlyText> endFunc;
		// 再生時間（経過秒数を減算していく）
		private float playDuration;
		// テキスト座標の開始地点
		private Vector3 fromPosition;
		// テキスト座標の終了地点
		private Vector3 toPosition;
		// 表示状態にするZ座標
		private float visibleZ;
		// 非表示状態にするZ座標
		private float invisibleZ = 1f;

		/// <summary>
		/// テキストの変更を更新する
		/// </summary>
		private void Update ()
		{
			if (OverallEffect.SharedInstance().IsPause())
				return;
			if (playDuration > 0f) {
				playDuration -= Time.deltaTime;
				// Progress runs from 0 to 1 as time is consumed. For example, 0.3 seconds left
				// gives (0.6 - 0.3) / 0.6 = 0.5.
				float progressRate = (SCROLL_DURATION - playDuration) / SCROLL_DURATION;
				text.transform.localPosition = OutExp(fromPosition, toPosition, progressRate);
				// Alpha equals the share of the last 0.2 seconds still left. For example, 0.1
				// seconds left gives alpha 0.5.
				if (playDuration <= FADE_DURATION) {
					SetAlpha(playDuration / FADE_DURATION);
				}
				// Once playDuration drops to 0 or below, the outer branch no longer runs, so the
				// callback fires only once per Play.
				if (playDuration <= 0f) {
					// 移動完了
					Completed();
				}
			}
		}

		/// <summary>
		/// 表示状態にする
		/// </summary>
		private void Enable()
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, visibleZ);
			text.enabled = true;
		}

		/// <summary>
		/// 非表示状態にする
		/// </summary>
		public void Disable()
		{
			// Until Init runs, the hidden Z is 1.
			transform.position = new Vector3(transform.position.x, transform.position.y, invisibleZ);
			text.enabled = false;
		}

		/// <summary>
		/// 表示・非表示状態に使うZ座標を変更する。
		/// </summary>
		public void Init(float shownZ, float hiddenZ)
		{
			visibleZ = shownZ;
			invisibleZ = hiddenZ;
		}

		/// <summary>
		/// テキストを移動する
		/// </summary>
		public void Play(string setText, Color color, Action<FlyText> endCallback)
		{
			text.text = setText;
			text.color = color;
			endFunc = endCallback;

			// A random offset of -5 to 5 in x and 0 to 3 in y spreads the start point of each
			// text. The same offset is carried to the goal.
			float xOffset = UnityEngine.Random.Range(-5f, 5f);
			float yOffset = UnityEngine.Random.Range(0f, 3f);
			fromPosition = new Vector3(xOffset, yOffset + SCROLL_START_OFFSET_Y, 0f);
			text.transform.localPosition = fromPosition;
			toPosition = new Vector3(xOffset, yOffset + SCROLL_GOAL_OFFSET_Y, 0f);
			Enable();

			playDuration = SCROLL_DURATION;
		}

		/// <summary>
		/// テキストの状態をリセットし、非表示にする
		/// </summary>
		public void Reset()
		{
			Disable();
			playDuration = 0;
			SetAlpha(1f);
		}

		/// <summary>
		/// テキストのアルファ値を設定する
		/// </summary>
		/// <param name="a">アルファ値.</param>
		private void SetAlpha(float a)
		{
			if (text != null) {
				text.color = new Color(text.color.r, text.color.g, text.color.b, a);
			}
		}

		/// <summary>
		/// 移動終了時に呼ばれる（endCallback呼び出し）
		/// </summary>
		private void Completed()
		{
			if (endFunc != null) {
				endFunc(this);
			}
		}

		/// <summary>
		/// 始点座標、終点座標、時間進捗を引数にとり、イーズアウトを演算する
		/// </summary>
		/// <param name="start">始点座標.</param>
		/// <param name="end">終点座標.</param>
		/// <param name="val">時間経過.</param>
		private Vector3 OutExp(Vector3 start, Vector3 end, float val)
		{
			// The factor is 1 - 2^(-10 × val). At val 0.5 it is about 0.969, and at val 1 it is 1
			// - 1/1024, so the text stops just short of the exact goal.
			return (end - start) * (-Mathf.Pow(2, -10 * val / 1) + 1) + start;
		}
	}
}
