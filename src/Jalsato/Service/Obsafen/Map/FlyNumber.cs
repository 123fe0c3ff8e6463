/*
 * Shows a popup number of up to five digits built from FlyNumberParts, and colours, scales and
 * animates it from a packed uint whose top bits are flags and whose low 21 bits are the value.
 * Init must run once before Play, filling the digit list and the per-digit cache in place order.
 * Play decodes the flags, sets the digits and picks a colour. It then starts either a rising
 * scroll (for heals and damage over time) or a shrinking pop (for plain damage), shows the digits
 * and sets their sort order. Update plays the animation until its time runs out and then calls the
 * callback given to Play.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Obsafen.Map
{
	public class FlyNumber : MonoBehaviour
	{
		// 色：味方が受けるダメージ
		private static readonly Color damageColorForPlayer = new Color(1f, 0.29f, 0.29f);
		// 色：敵が受けるダメージ
		private static readonly Color damageColorForEnemy = new Color(1f, 1f, 1f);
		// 色：味方が受けるダメージ:属性有利時
		private static readonly Color strongColorForPlayer = new Color(1f, 0.29f, 0.29f);
		// 色：敵が受けるダメージ:属性有利時
		private static readonly Color strongColorForEnemy = new Color(0.93f, 0.8f, 0.29f);
		// 色：味方が受けるダメージ:属性不利時
		private static readonly Color weakColorForPlayer = new Color(1f, 0.29f, 0.29f);
		// 色：敵が受けるダメージ:属性不利時
		private static readonly Color weakColorForEnemy = new Color(0.44f, 0.61f, 0.67f);

		// 色：回復
		public static readonly Color healColorForPlayer = new Color(0.41f, 0.84f, 0.61f);
		// 色：回復
		private static readonly Color healColorForEnemy = new Color(0.41f, 0.84f, 0.61f);

		// 同じ階層レイヤに表示される敵用の数字のソートオーダー
		private const int SORTING_LAYER = 100;
		// 同じ階層レイヤに表示されるトッピーのHP用の数字のソートオーダー
		private const int SORTING_LAYER_HUGE_BOSS = 110;
		// 同じ階層レイヤに表示される仲間用の数字のソートオーダー
		// Playerの一個上に表示させる
		private const int SORTING_LAYER_PLAYER = 120;

		// 数字横幅オフセット
		static float[,] xOffsets = new float[,]
		{
			{0f,	0f,		0f,		0f,		0f},
			{0.5f,	-0.5f,	0f,		0f,		0f},
			{1f,	0f,		-1f,	0f,		0f},
			{1.5f,	0.5f,	-0.5f,	-1.5f,	0f},
			{2f,	1f,		0f,		-1f,	-2f},
		};

		// 数字表記の位置調整用にncmbt_tのセットを貼り付けた親ゲームオブジェクト
		public GameObject Adjustor;
		/// <summary>
		/// Place1 is the ones place. Init stores these slots in textParts at indices 0 to 4.
		/// </summary>
		public FlyNumberParts Place1;
		public FlyNumberParts Place10;
		public FlyNumberParts Place100;
		public FlyNumberParts Place1000;
		public FlyNumberParts Place10000;
		// 表示終了時に通知
		private System.Action<FlyNumber> endFunc;

		/// <summary>
		/// Adjustor's scale at Awake, which is the base for every later play scale.
		/// </summary>
		private Vector3 originScale;

		// 再生開始時のスケール
		private Vector3 playScale;

		// エンド演出にかける時間
		private const float SCROLL_DURATION = 0.6f;
		// スクロール下がるときのフェード時間
		private const float SCROLL_FADE_DURATION = 0.2f;
		// スクロール開始のオフセット値
		private const float SCROLL_START_OFFSET_Y = 0.1f;
		// スクロール終了のオフセット値
		private const float SCROLL_GOAL_OFFSET_Y = 0.35f;

		// 敵表示時間
		private const float ENEMY_DURATION = 1.0f;
		// 味方表示時間
		private const float PLAYER_DURATION = 2.0f;
		// クリティカル時の乗数
		private const float CRITICAL_DURATION_RATIO = 2.0f;

		// 通常時のスケール
		private const float NORMAL_SCALE = 0.9f;
		// トッピー種族にかかるスケール乗算率
		private const float HUGE_BOSS_SCALE_RATIO = 1.5f;
		private const float CRITICAL_SCALE_RATIO = 2.7f;
		// 最小スケールの割合
		private const float MIN_SCALE_RATIO = 0.01f;

		// 現時点での残り再生時間
		private float playDuration = 0f;
		// ダメージのメモリが表示されてる数
		private int usingRank = -1;
		// 前回の値を保持
		private List<int> prevValues = new List<int>();
		// 数字を構成してるネームタグ
		private List<FlyNumberParts> textParts = new List<FlyNumberParts>();
		// メモリの表示開始ポジション
		private Vector3 fromPosition;
		// メモリの表示終了ポジション
		private Vector3 toPosition;
		// スクロールしている途中かどうか
		private bool isScrolling;

		/// <summary>
		/// Length of the current pop animation, used to turn the remaining time into a shrink
		/// factor between 0 and 1.
		/// </summary>
		private float targetDuration = 1f;

		/// <summary>
		/// These Z positions are set by Init and applied by Enable and Disable.
		/// </summary>
		private float visibleZ = 0f;

		private float invisibleZ = -1f;

		#region 数字の状態

		// 実行するときのビットフラグ
		private const uint BIT_DAMAGE = 0x80000000;
		private const uint BIT_CRITICAL = 0x40000000;
		private const uint BIT_GUARD = 0x20000000;
		private const uint BIT_ELEMENT_STRONG = 0x10000000;
		private const uint BIT_ELEMENT_WEAK = 0x08000000;
		private const uint BIT_POISON = 0x04000000;
		private const uint BIT_BURNING = 0x02000000;
		private const uint BIT_BLEEDING = 0x01000000;
		private const uint BIT_SHOCK = 0x00800000;
		private const uint BIT_WEAPON_STRONG = 0x00400000;
		private const uint BIT_WEAPON_WEAK = 0x00200000;
		/// <summary>
		/// The low 21 bits carry the number, so values up to 2,097,151 fit. SetValue then caps the
		/// display at 99999.
		/// </summary>
		private const uint BIT_VALUE_MASK = 0x001fffff;

		// ダメージ表示状態かどうか
		public static bool IsDamage(uint value)
		{
			// Returns true when the top bit is set. When it is clear, Play treats the number as a
			// heal.
			return ((value & BIT_DAMAGE) != 0);
		}
		#endregion

		/// <summary>
		/// Runs before any Play, so originScale holds the prefab's own Adjustor scale.
		/// </summary>
		private void Awake()
		{
			// 初期スケールを保持しておく
			originScale = Adjustor.transform.localScale;
		}

		private void Update()
		{
			if( OverallEffect.SharedInstance().IsPause() )
			{
				return;
			}

			// A value of zero or less means the number is idle. Play sets a positive time and
			// Reset clears it.
			if (playDuration > 0f)
			{
				// 残り時間減算
				float elapsedTime = Time.deltaTime;
				playDuration -= elapsedTime;

				// The scroll ratio goes from 0 to 1 as time runs out. For example, with 0.3 s left
				// of 0.6 s it is 0.5, and OutExp puts the number 1 - 2^-5 ≈ 0.97 of the way, so it
				// rises fast and then settles.
				if (isScrolling == true)
				{
					// 経過時間の割合を計算
					float ratio = (SCROLL_DURATION - playDuration) / SCROLL_DURATION;

					// 座標をセット
					Adjustor.transform.localPosition = OutExp(fromPosition, toPosition, ratio);
					// スクロールが終わる一定の時間で徐々にフェードアウト
					if (playDuration <= SCROLL_FADE_DURATION)
					{
						// フェードアウト割合
						float fadeRatio = playDuration / SCROLL_FADE_DURATION;
						// Alpha drops from 1 to 0 over the last 0.2 s. For example, 0.1 s left
						// gives 0.5.
						SetTransparency(fadeRatio);
					}
				}
				else
				{
					// t falls from 1 to 0 over targetDuration. Halfway through, t is 0.5 and the
					// scale is playScale * 0.505.
					float t = Mathf.Clamp(playDuration, 0.0f, targetDuration) / targetDuration;
					// Multiplies the scale set at the start of play every frame, so shrinking
					// eases down. At the end t reaches 0 and the factor becomes 0.01.
					Adjustor.transform.localScale = playScale * Mathf.Lerp(MIN_SCALE_RATIO, 1.0f, t);
				}

				// 終わったか
				if (playDuration <= 0f)
				{
					// Completed does not stop the timer itself. playDuration is already at or
					// below zero, so later frames skip all work.
					Completed();
				}
			}
		}

		private void Enable()
		{
			{
				Vector3 pos = transform.position;
				pos.z = visibleZ;
				transform.position = pos;
			}
			// The used digits are laid out from row usingRank - 1 of xOffsets, centred on zero.
			// For example, three digits put the ones place at x 1, the tens at 0 and the hundreds
			// at -1, so the ones digit is rightmost.
			for(int i = 0; i < usingRank; ++i)
			{
				textParts[i].SetX(xOffsets[usingRank - 1, i]);
				textParts[i].Visible(true);
			}
			enabled = true;
		}

		public void Disable()
		{
			{
				Vector3 pos = transform.position;
				pos.z = invisibleZ;
				transform.position = pos;
			}
			// Hides every slot, not only the used ones.
			foreach (FlyNumberParts parts in textParts)
			{
				parts.Visible(false);
			}

			enabled = false;
		}

		public void Init(float shownZ, float hiddenZ)
		{
			visibleZ = shownZ;
			invisibleZ = hiddenZ;
			// Slots with no digit set yet ignore Visible.
			Place1.Visible(false);
			Place10.Visible(false);
			Place100.Visible(false);
			Place1000.Visible(false);
			Place10000.Visible(false);

			textParts.Add(Place1);
			textParts.Add(Place10);
			textParts.Add(Place100);
			textParts.Add(Place1000);
			textParts.Add(Place10000);

			// -1 marks "no digit set yet", so the first SetValue writes every used place.
			prevValues.Add(-1);
			prevValues.Add(-1);
			prevValues.Add(-1);
			prevValues.Add(-1);
			prevValues.Add(-1);
		}

		// 表示演出の再生
		public void Play(uint value, bool forEnemy, bool forHugeBoss, System.Action<FlyNumber> completeFunc)
		{
			// 各判定
			var isDamage = IsDamage(value);
			// The flags are read here, before the mask below removes them.
			var isCritical = ((value & BIT_CRITICAL) != 0);
			var isStrong = ((value & BIT_ELEMENT_STRONG) != 0);
			var isWeak = ((value & BIT_ELEMENT_WEAK) != 0);
			var isPoison = ((value & BIT_POISON) != 0);
			var isBurning = ((value & BIT_BURNING) != 0);
			var isBleeding = ((value & BIT_BLEEDING) != 0);
			var isShock = ((value & BIT_SHOCK) != 0);

			// 値を切り出す
			value &= BIT_VALUE_MASK;

			// 表示終了時のコールバックを記録
			this.endFunc = completeFunc;

			// まずは値をセットして
			SetValue(value);

			// 色を変えます。
			// 被弾したらダメージ色そうで無ければ赤系統
			// 拠点で計算するから、拠点から受けるダメージなら相手に抵抗系のスキルを使わないかぎり 属性不利ダメージで赤くなりそう。
			if (forEnemy == true)
			{
				// The heal colour wins over any damage flag. Among damage colours, weak beats
				// strong.
				if (isDamage == false)
				{
					SetColor(healColorForEnemy);
				}
				else if (isWeak == true)
				{
					SetColor(weakColorForEnemy);
				}
				else if (isStrong == true)
				{
					SetColor(strongColorForEnemy);
				}
				else
				{
					SetColor(damageColorForEnemy);
				}
			}
			else
			{
				if (isDamage == false)
				{
					SetColor(healColorForPlayer);
				}
				else if (isWeak == true)
				{
					SetColor(weakColorForPlayer);
				}
				else if (isStrong == true)
				{
					SetColor(strongColorForPlayer);
				}
				else
				{
					SetColor(damageColorForPlayer);
				}
			}

			var scaleRatio = NORMAL_SCALE;
			// とりあえず、値を全部Y = 0に ,Y = 0.2の幅
			var randomOffsetX = Random.Range(-0.2f, 0.2f);

			// The x jitter is ±0.2 and the base y offset ranges from -0.1 to 0.1, so repeated
			// numbers don't overlap exactly.
			var randomBaseOffsetY = Random.Range(-0.1f, SCROLL_START_OFFSET_Y);

			// ダメージ表示以外なら動かす
			if (isDamage == false || isPoison == true || isBurning == true || isBleeding == true || isShock == true)
			{
				// 初期位置
				fromPosition = new Vector3(randomOffsetX, randomBaseOffsetY + SCROLL_START_OFFSET_Y, 0f);
				// Heals, and damage flagged as poison, burning, bleeding or shock, scroll up by
				// 0.25 over 0.6 s. Scrolling ignores the critical flag and the enemy/player
				// duration difference.
				Adjustor.transform.localPosition = fromPosition;

				// 終了位置
				toPosition = new Vector3(randomOffsetX, randomBaseOffsetY + SCROLL_GOAL_OFFSET_Y, 0f);

				playDuration = SCROLL_DURATION;
				isScrolling = true;
			}
			else
			{
				// ダメージ表示演出
				// 表示開始
				// 味方か
				if (forEnemy == false)
				{
					// プレイヤー表示
					playDuration = PLAYER_DURATION;
				}
				else
				{
					// 敵表示
					playDuration = ENEMY_DURATION;
				}

				// クリティカル演出
				if (isCritical == true)
				{
					// A critical hit gets 0.9 × 2.7 = 2.43 scale and double the time: 2 s for an
					// enemy, 4 s for a player.
					scaleRatio *= CRITICAL_SCALE_RATIO;
					playDuration *= CRITICAL_DURATION_RATIO;
				}

				Adjustor.transform.localPosition = new Vector3(randomOffsetX, randomBaseOffsetY, 0f);
				// Stored so that Update can turn the remaining time into a shrink factor between 0
				// and 1.
				targetDuration = playDuration;
				isScrolling = false;
			}

			// トッピー
			if (forHugeBoss == true)
			{
				// A huge boss multiplies the scale again, e.g. a critical becomes 2.43 × 1.5 =
				// 3.645. This applies to scrolling numbers too.
				scaleRatio *= HUGE_BOSS_SCALE_RATIO;
			}

			// 最終的なスケール値を適用
			playScale = originScale * scaleRatio;
			// The scale is rebuilt from originScale on each play, so the ratios do not pile up
			// across plays.
			Adjustor.transform.localScale = playScale;

			// 姿を現そう
			Enable();

			// レイヤー設定
			SetLayer(forEnemy, forHugeBoss);
		}

		// ncmb
		// 桁ごとに分けて、その数字部分に値をセット
		private void SetValue(uint val)
		{
			// 表示できる桁数を超える値は99999で表示する
			if (val >= 100000)
			{
				// Values of 100000 or more are shown as 99999.
				val = 99999;
			}
			int v = (int)val;
			// Number of digits, e.g. 345 gives 3 and 0 gives 1.
			usingRank = v.ToString().Length;

			// 1の位は1で割ったあまり
			var placeVal = v % 10;

			// 値が変わってたら更新
			if (prevValues[0] != placeVal)
			{
				// Caching the digit for each place skips the call on the part when the digit is
				// unchanged.
				textParts[0].SetValue(placeVal);
				prevValues[0] = placeVal;
			}

			int workVal = v;
			// Splits off the higher places from the top down. For 345, base 100 gives 3 for index
			// 2 and leaves 45, then base 10 gives 4 for index 1. The ones place was already set
			// above.
			int workBase = (int)Mathf.Pow(10, usingRank - 1);
			// 2桁目以上
			for (int i = usingRank - 1; i > 0; --i)
			{
				int rem = workVal % workBase;
				workVal /= workBase;
				// 値が変わってたら更新
				if (prevValues[i] != workVal)
				{
					textParts[i].SetValue(workVal);
					prevValues[i] = workVal;
				}
				workVal = rem;
				workBase /= 10;
			}

			// 利用されなくなった桁は非表示
			for (int i = usingRank; i < textParts.Count; ++i)
			{
				// Hides the places left over from a longer previous number.
				textParts[i].Visible(false);
			}
		}

		// ncmb_t
		// 色セット
		private void SetColor(Color color)
		{
			// Only the used places are coloured.
			for(int i = 0; i < usingRank; ++i)
			{
				textParts[i].SetColor(color);
			}
		}

		// ncmb_t
		// 透明度
		private void SetTransparency(float transparency)
		{
			for (int i = 0; i < usingRank; ++i)
			{
				textParts[i].SetTransparency(transparency);
			}
		}

		// ncmb_t
		// レイヤーセット isEnemyは敵ならtrue
		// 複数の3Dキャラが重なった時に数字が上に来てしまわないよう、
		// SortingOrderで制御する。
		// SortingOrderでバーの上下を決める。
		private void SetLayer(bool isEnemy, bool isHugeBoss)
		{
			// Player numbers (120) draw above huge-boss numbers (110), which draw above enemy
			// numbers (100). Huge boss takes priority when both flags are set.
			var order = SORTING_LAYER_PLAYER;

			if (isHugeBoss == true)
			{
				order = SORTING_LAYER_HUGE_BOSS;
			}
			else if (isEnemy == true)
			{
				order = SORTING_LAYER;
			}

			for (int i = 0; i < usingRank; ++i)
			{
				textParts[i].SetSortingOrder(order);
			}
		}

		// 表示終わり
		private void Completed()
		{
			if (endFunc != null)
			{
				// The callback receives this instance. The number stays shown until something
				// calls Reset or Disable.
				endFunc.Invoke(this);
			}
		}

		public void Reset()
		{
			// Hides the number and stops it. After this, Update does nothing until the next Play.
			Disable();

			// 再生中かどうか
			playDuration = 0.0f;
		}

		private Vector3 OutExp(Vector3 start, Vector3 end, float val)
		{
			// Exponential ease-out. A val of 0 returns start, and a val of 1 returns start + (end
			// - start) × (1 - 2^-10), just short of end.
			return (end - start) * (-Mathf.Pow(2, -10 * val) + 1) + start;
		}
	}
}
