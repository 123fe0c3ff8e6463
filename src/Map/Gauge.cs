using UnityEngine;
using UnityEngine.UI;
using System;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// ゲージの基底クラス
	/// </summary>
	public abstract class Gauge : MonoBehaviour
	{
		/// <summary>
		/// ゲージが追従する動き方
		/// </summary>
		public enum TweenType
		{
			/// <summary>
			/// None never catches up, Incremental only when rising, Decremental only when falling,
			/// and Both in either direction.
			/// </summary>
			None,
			Incremental,
			Decremental,
			Both,
		}

		/// <summary>
		/// 本来の追従速度よりも早く追従させる為の倍速係数
		/// </summary>
		protected const float TWEEN_RETIO = 2f;

		/// <summary>
		/// 表示状態にするZ座標
		/// </summary>
		/// <value>Z座標値</value>
		protected float shownZ { get; private set; }
		/// <summary>
		/// 非表示状態にするZ座標
		/// </summary>
		/// <value>Z座標値</value>
		protected float hiddenZ { get; private set; }

		/// <summary>
		/// 追従するパターン
		/// </summary>
		private TweenType tweenType;

		/// <summary>
		/// 表示可否・非表示Z座標を指定して初期化する
		/// 派生クラスで利用する。
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="shownZPos">表示状態にするZ座標</param>
		/// <param name="hiddenZPos">非表示状態にするZ座標</param>
		protected void Init(Gauge.TweenType type, float shownZPos, float hiddenZPos)
		{
			tweenType = type;
			shownZ = shownZPos;
			hiddenZ = hiddenZPos;
		}
		/// <summary>
		/// 表示可否・非表示Z座標を指定して初期化する
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="shownZPos">表示状態にするZ座標</param>
		/// <param name="hiddenZPos">非表示状態にするZ座標</param>
		public abstract void Init(Gauge.TweenType type, float min, float max, float current, float shownZPos, float hiddenZPos);
		/// <summary>
		/// 表示可否・非表示Z座標を指定せずに初期化する
		/// </summary>
		/// <param name="type">Type.</param>
		public void Init(Gauge.TweenType type, float min, float max, float current)
		{
			// Without explicit values, shown Z is 1 and hidden Z is -1.
			Init(type, min, max, current, 1f, -1f);
		}
		/// <summary>
		/// ゲージの位置を座標で指定する
		/// </summary>
		/// <param name="position">位置([Unity unit])</param>
		public void SetPosition(Vector3 position)
		{
			transform.position = position;
		}
		/// <summary>
		/// 値を変更する
		/// </summary>
		/// <param name="value">現在地点の値</param>
		/// <param name="isImmediately">trueの場合は即座に表示を値に変更する</param>
		public abstract void SetValue(float value, bool isImmediately);
		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected Gauge()
		{
		}
		/// <summary>
		/// ゲージが追従するか確認する
		/// </summary>
		/// <param name="current">表示中の目盛</param>
		/// <param name="target">目標の目盛</param>
		/// <returns>true:追従する false:追従しない</returns>
		protected bool IsMeetsTweenCondition(float current, float target)
		{
			// Both returns true even when current equals target, so in that mode Update ends a
			// catch-up only through the derived class's own handling.
			bool result = false;
			switch (tweenType) {
				case Gauge.TweenType.Both:
					result = true;
					break;
				case Gauge.TweenType.Incremental:
					result = current < target;
					break;
				case Gauge.TweenType.Decremental:
					result = current > target;
					break;
				case Gauge.TweenType.None:
				default:
					result = false;
					break;
			}
			return result;
		}
		/// <summary>
		/// ゲージを表示状態に変更する
		/// </summary>
		public void Appear()
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, shownZ);
		}
		/// <summary>
		/// ゲージを非表示状態に変更する
		/// </summary>
		public void Disappear()
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, hiddenZ);
		}
		/// <summary>
		/// ゲージオブジェクトを消去する
		/// </summary>
		public void Destory()
		{
			// Destroy acts at the end of the frame, so this object is still usable for the rest of
			// the current frame.
			GameObject.Destroy(gameObject);
		}
	}
}
