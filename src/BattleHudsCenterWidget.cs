/*
 * Shows a huge boss's HP as three stacked bars, each covering a third of max HP. Init resets the
 * thresholds and shows or hides the gauge. UpdateWidget runs only with a huge boss: it reads the
 * boss status and queues bar targets whenever HP changes. Update moves the bar at the head of the
 * queue toward its target at 1.2 per second.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco{
	public class BattleHudsCenterWidget : Widget
	{
		public UIGauge bar1;
		public UIGauge bar2;
		public UIGauge bar3;
		const float TWEEN_RETIO = 1.2f;
		public RectTransform hugeBossHpGauge;
		bool existsHugeBoss = false;
		bool initHugeBossHp = false;
		int hugeBossHp1Threthold = -1;
		int hugeBossHp2Threthold = -1;
		int hugeBossHp3Threthold = -1;
		int prevHugeBossHp = -1;
		
		/// <summary>
		/// Queue of (bar, target fill) pairs. Update works only on the first entry, and
		/// ChangeHugeBossHp replaces the whole queue whenever HP changes.
		/// </summary>
		List<Tuple<UIGauge, float>> targetHugeBossHpPercent = new List<Tuple<UIGauge, float>>();

		public void Init(BattleController controller, BattleInfo info)
		{
			// bossタイプならばゲージの色付きを変える
			existsHugeBoss = info.ExistsHugeBoss ();
			initHugeBossHp = false;
			hugeBossHp1Threthold = -1;
			hugeBossHp2Threthold = -1;
			hugeBossHp3Threthold = -1;
			prevHugeBossHp = -1;
			targetHugeBossHpPercent = new List<Tuple<UIGauge, float>>();

			if (existsHugeBoss) {
				bar1.value = 1;
				bar2.value = 1;
				bar3.value = 1;
				hugeBossHpGauge.gameObject.SetActive(true);
				bar1.gameObject.SetActive(true);
				bar2.gameObject.SetActive(true);
				bar3.gameObject.SetActive(true);
				bar1.targetGraphic.color = UIUtility.UIColor_fc4646;
				bar2.targetGraphic.color = UIUtility.UIColor_fbbc4e;
				bar3.targetGraphic.color = UIUtility.UIColor_66ea6c;
			} else {
				hugeBossHpGauge.gameObject.SetActive(false);
				var canvasGroup = GetComponent<CanvasGroup>();
				if(canvasGroup != null) {
					// Without a huge boss the gauge is hidden and the widget stops catching
					// raycasts.
					canvasGroup.blocksRaycasts = false;
				}
			}
		}
		public void UpdateWidget()
		{
			if (existsHugeBoss == false) 
				return;
			ChangeHugeBossHp ();
		}

		void ChangeHugeBossHp () {
			MapEngine.FieldObjectStatus status;
			if (MapEngine.SharedInstance().TryGetBossStatus(out status)) {
				int maxHp = status.maxHp;
				if (maxHp <= 0) {
					Debug.LogError("Max hp is under zero or equal zero.");
					return;
				}
				int hp = status.hp;
				InitHugeBossHp(maxHp, hp);
				// Unchanged HP leaves the queue that is already running untouched.
				if (prevHugeBossHp == hp) {
					return;
				}

				targetHugeBossHpPercent = new List<Tuple<UIGauge, float>>();
				prevHugeBossHp = hp;
				// Example with max 3000, giving thresholds 1000, 2000 and 3000. HP 2500 sets bar3
				// to 500/1000 = 0.5. HP 1500 empties bar3, then sets bar2 to 0.5. HP 500 empties
				// bar3 and bar2, then sets bar1 to 0.5.
				float preCul = hp;
				float maxCul = hugeBossHp1Threthold;
				if (hugeBossHp2Threthold > 0 && hugeBossHp2Threthold < hp) {
					preCul = hp - hugeBossHp2Threthold;
					maxCul = hugeBossHp3Threthold - hugeBossHp2Threthold;
					float hpPercent = (preCul / maxCul);
					targetHugeBossHpPercent.Add(new Tuple<UIGauge, float>(bar3, hpPercent));
				} else if (hugeBossHp1Threthold > 0 && hugeBossHp1Threthold < hp) {
					// Bars above the current segment are queued to 0 first, so they drain one
					// after another from the top down.
					if(bar3.value != 0)
						targetHugeBossHpPercent.Add(new Tuple<UIGauge, float>(bar3, 0f));
					maxCul = hugeBossHp2Threthold - hugeBossHp1Threthold;
					preCul = hp - hugeBossHp1Threthold;
					float hpPercent = (preCul / maxCul);
					targetHugeBossHpPercent.Add(new Tuple<UIGauge, float>(bar2, hpPercent));
				} else {
					if(bar3.value != 0)
						targetHugeBossHpPercent.Add(new Tuple<UIGauge, float>(bar3, 0f));
					if(bar2.value != 0)
						targetHugeBossHpPercent.Add(new Tuple<UIGauge, float>(bar2, 0f));

					float hpPercent = (preCul / maxCul);
					targetHugeBossHpPercent.Add(new Tuple<UIGauge, float>(bar1, hpPercent));
				}
			}

		}
		void InitHugeBossHp(int max, int hp) {
			if (initHugeBossHp == false) {
				// Thresholds use integer division and are set only once per Init: max 1000 gives
				// 333, 666 and 1000, so the top bar spans 334.
				int addValue = max / 3;
				hugeBossHp3Threthold = max;
				hugeBossHp2Threthold = addValue * 2;
				hugeBossHp1Threthold = addValue;
				initHugeBossHp = true;
			}
		}
		void Update() {
			if (targetHugeBossHpPercent.Count > 0){
				float step = Time.deltaTime * TWEEN_RETIO;
				var nextValue = Mathf.Clamp01(Mathf.MoveTowards(targetHugeBossHpPercent[0].Item1.value, 
											          			targetHugeBossHpPercent[0].Item2, 
											          			step));
				targetHugeBossHpPercent[0].Item1.value = nextValue;
				// An entry is removed only once its bar reaches 0. An entry with a positive target
				// stays at the head after it is reached.
				if(nextValue<=0)
					targetHugeBossHpPercent.RemoveAt(0);

			}
		}
	}
}
