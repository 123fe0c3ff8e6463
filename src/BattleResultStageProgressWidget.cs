/*
 * Shows a building-demolish count with four milestone bonuses. Initialize fills the bonus and
 * threshold labels from the evaluation data, grays every milestone, resets the state and calls
 * SetTotalBuilding. That call tweens the displayed count from zero over two seconds and calls
 * LitIcon every 0.2 seconds. Each call lights the next milestone whose threshold the final total
 * meets and cancels the repeat at the first unmet threshold or after the last milestone.
 */
namespace Jalsato.Service.Noraneco {
	using UnityEngine;
	using UnityEngine.UI;
	using Jalsato.Service.Common;
	using System.Collections.Generic;

	/// <summary>
	/// BattleResultStageProgressWidget.
	/// </summary>
	public class BattleResultStageProgressWidget : Widget {

		/// <summary>
		/// 進捗窓
		/// </summary>
		public UIImage progressWindow;

		/// <summary>
		/// 進捗数
		/// </summary>
		public UIImage progressAmountBg;

		/// <summary>
		/// 進捗ボーナス4
		/// </summary>
		public UIText progressBonues4;

		/// <summary>
		/// 進捗アイコン4
		/// </summary>
		public UIImage progressIcon4;

		/// <summary>
		/// 進捗タイトル4
		/// </summary>
		public UIText progressTitle4;

		/// <summary>
		/// 進捗マイルストン4
		/// </summary>
		public RectTransform progressMileStone4;

		/// <summary>
		/// 進捗ボーナス3
		/// </summary>
		public UIText progressBonues3;

		/// <summary>
		/// 進捗アイコン3
		/// </summary>
		public UIImage progressIcon3;

		/// <summary>
		/// 進捗タイトル3
		/// </summary>
		public UIText progressTitle3;

		/// <summary>
		/// 進捗マイルストン3
		/// </summary>
		public RectTransform progressMileStone3;

		/// <summary>
		/// 進捗ボーナス2
		/// </summary>
		public UIText progressBonues2;

		/// <summary>
		/// 進捗アイコン2
		/// </summary>
		public UIImage progressIcon2;

		/// <summary>
		/// 進捗タイトル2
		/// </summary>
		public UIText progressTitle2;

		/// <summary>
		/// 進捗マイルストン2
		/// </summary>
		public RectTransform progressMileStone2;

		/// <summary>
		/// 進捗ボーナス1
		/// </summary>
		public UIText progressBonues1;

		/// <summary>
		/// 進捗アイコン1
		/// </summary>
		public UIImage progressIcon1;

		/// <summary>
		/// 進捗タイトル1
		/// </summary>
		public UIText progressTitle1;

		/// <summary>
		/// 進捗マイルストン1
		/// </summary>
		public RectTransform progressMileStone1;

		/// <summary>
		/// 進捗値
		/// </summary>
		public UIText progressValue;

		/// <summary>
		/// 進捗タイトル
		/// </summary>
		public RectTransform progressTitle;

		/// <summary>
		/// Thresholds taken from the evaluation data; Initialize reads indices 0 to 3, so both the
		/// border and bonus lists need at least four entries.
		/// </summary>
		private List<int> thresholdList;

		/// <summary>
		/// Index of the next milestone LitIcon will test; it only increases.
		/// </summary>
		private int currentIndex;

		/// <summary>
		/// Final total that LitIcon compares against, not the value currently shown by the tween.
		/// </summary>
		private int totalDemolishCount;

		public void Initialize(BattleScene.EvaluationData masterData) {
			this.thresholdList = masterData.border;

			progressBonues1.text = string.Format("+{0}%", masterData.bonus[0]);
			progressBonues2.text = string.Format("+{0}%", masterData.bonus[1]);
			progressBonues3.text = string.Format("+{0}%", masterData.bonus[2]);
			progressBonues4.text = string.Format("+{0}%", masterData.bonus[3]);
			
			progressTitle1.text = string.Format("{0}個", masterData.border[0]);
			progressTitle2.text = string.Format("{0}個", masterData.border[1]);
			progressTitle3.text = string.Format("{0}個", masterData.border[2]);
			progressTitle4.text = string.Format("{0}個", masterData.border[3]);

			progressBonues1.color = progressIcon1.color = UIUtility.OpaqueDisabledColor;
			progressBonues2.color = progressIcon2.color = UIUtility.OpaqueDisabledColor;
			progressBonues3.color = progressIcon3.color = UIUtility.OpaqueDisabledColor;
			progressBonues4.color = progressIcon4.color = UIUtility.OpaqueDisabledColor;



			this.currentIndex = 0;
			this.totalDemolishCount = 0;
			SetTotalBuilding(masterData.score);
		}

		private void LitIcon() {
			if(this.currentIndex >= this.thresholdList.Count) {
				CancelInvoke();
				return;
			}
			// Lights milestones in order and stops at the first one not reached. For example,
			// borders 10, 20, 30 and 40 with a total of 25 light the first two and then cancel.
			// Icons can light before the tweened number reaches their threshold.
			if(this.thresholdList[this.currentIndex] <= this.totalDemolishCount) {
				switch(this.currentIndex) {
				case 0: this.progressBonues1.color = this.progressIcon1.color = UIUtility.EnabledColor; break;
				case 1: this.progressBonues2.color = this.progressIcon2.color = UIUtility.EnabledColor; break;
				case 2: this.progressBonues3.color = this.progressIcon3.color = UIUtility.EnabledColor; break;
				case 3: this.progressBonues4.color = this.progressIcon4.color = UIUtility.EnabledColor; break;
				}
			}
			else {
				CancelInvoke();
				return;
			}
			this.currentIndex++;
		}

		void setBuildingCount(float demolishCount) {
			// "f0" rounds the tweened float to a whole number for display.
			progressValue.text = string.Format("{0:f0}", demolishCount);
		}

		public void SetTotalBuilding(int demolishCount) {
			this.totalDemolishCount = demolishCount;
			LeanTween.value(gameObject, 0, (float)demolishCount, 2f).setOnUpdate(setBuildingCount);
			// The first call happens immediately, then one every 0.2 seconds until LitIcon
			// cancels.
			this.InvokeRepeating("LitIcon", 0f, 0.2f);
		}
	}
}
