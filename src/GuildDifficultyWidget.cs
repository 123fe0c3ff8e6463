/*
 * Lets the player pick a guild battle stage level with plus and minus buttons and keeps the choice
 * saved. Init loads the saved level, shows it, reads the upper bound from a battle parameter entry
 * and binds the buttons. Every later change goes through UpdateStageLevel, which refreshes the
 * number and the copy text and saves the value.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class GuildDifficultyWidget : Widget
	{
		public CommonButtonWidget goBattle;
		public UIText difficultyCopy;
		public UIText difficultyValue;
		public UIText difficultyLabel;
		public RectTransform difficultySelect;
		public UIButton difficultyMinus;
		public UIButton difficultyPlus;

		public int StageLevel { get; private set; }

		private const int MASTER_BATTLE_PARAMETER_STAGE_LEVEL_MAX = 21;
		private int levelMax;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init() {
			// 難易度
			StageLevel = LoadDifficulty(); // ギルド戦の難易度はステージレベルで設定できる。ローカルから読み込む
			UpdateStageLevel();

			// BattleParameter から最大値 (stage_level_max) を取得。
			levelMax = 99;
			Master.BattleParameter.Element e = Master.BattleParameter.Get(MASTER_BATTLE_PARAMETER_STAGE_LEVEL_MAX);
			if( e != null ) {
				levelMax = (int)e.value;
			}

			// ステージレベル増減アクション設定
			difficultyPlus.onUpAction = IncreaseStageLevel;
			difficultyPlus.onPressingAction = IncreaseStageLevel;
			difficultyMinus.onUpAction = DecreaseStageLevel;
			difficultyMinus.onPressingAction = DecreaseStageLevel;
		}

		private void IncreaseStageLevel() {
			StageLevel++;
			// Clamped after the increment: with levelMax 30 and level 30, plus gives 31, which is
			// reset to 30, and the value is still shown and saved again.
			if( StageLevel > levelMax ) {
				StageLevel = levelMax;
			}
			UpdateStageLevel();
		}

		private void DecreaseStageLevel() {
			StageLevel--;
			// The lower bound is fixed at 1, so minus at 1 goes to 0 and is reset to 1.
			if( StageLevel < 1 ) {
				StageLevel = 1;
			}
			UpdateStageLevel();
		}

		/// <summary>
		/// ステージレベルを更新する
		/// </summary>
		private void UpdateStageLevel() {
			// ステージレベル表示更新
			difficultyValue.text = StageLevel.ToString();
			SetCopy(StageLevel); 
			SaveDifficulty(StageLevel);
		}

		/// <summary>
		/// 難易度を更新する
		/// </summary>
		private void SetCopy(int level) {
			difficultyCopy.text = UIGuildUtility.GetGuildBattleDifficultyText(level);
		}

		private int LoadDifficulty() {
			return UIGuildUtility.LoadDifficulty();
		}

		private void SaveDifficulty(int level) {
			UIGuildUtility.SaveDifficulty(level);
		}
	}
}
