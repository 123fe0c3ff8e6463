/*
 * Plays the guild battle result sequence, or shows an error modal when the server result carries
 * an error. ShowResult runs as a coroutine in fixed stages: the score count-up, a high-score
 * animation, a rank-up animation and a wait for the next button. Each stage waits on a flag that
 * its widget's callback sets. Stages that do not apply start with their flag already true, so they
 * pass at once. A high score also schedules HighScoreShow and HighScoreHide by name with Invoke,
 * which disable and later re-enable the score widget's next button. onEnd runs once the sequence
 * ends or the error modal is closed.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.Map.MapEngine;
using System.Collections;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
	public class GuildBattleResultController : NoranecoViewController
	{
		public GuildBattleResultScoreWidget resultWidget;

		public GuildHighScoreWidget highScoreWidget;

		public GuildBattleResultHighScoreWidget resultHighScoreWidget;

		public GuildBattleResultRankingWidget rankingWidget;

		private BattleInfo battleInfo;
		private List<FieldObjectStatus> resultCharacters;
		private BattleScene.ServerResult resultData;

		protected override void Awake()
		{
			//1回非表示にしないと初期表示時に一瞬表示される
			this.resultWidget.gameObject.SetActive(false);
			this.highScoreWidget.gameObject.SetActive(false);
			this.resultHighScoreWidget.gameObject.SetActive(false);
			this.rankingWidget.gameObject.SetActive(false);
		}

		/// <summary>
		/// 結果ウィジット初期化処理
		/// </summary>
		public void Init(BattleScene.ServerResult resultData, BattleInfo battleInfo, List<FieldObjectStatus> resultCharacters, System.Action onEnd)
		{
			this.resultData = resultData;
			this.battleInfo = battleInfo;
			this.resultCharacters = resultCharacters;

			if (resultData.error == 0) {
				StartCoroutine(ShowResult (onEnd));
			} else {
				//エラー表示
				var window = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				// The message key is built by appending the error value from battleInfo.serverData
				// to the localization prefix.
				window.SetMessageOKMode(MasterText.Localize("modal_s_battle_error_title"), MasterText.Localize("modal_s_battle_error_" + battleInfo.serverData.error), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, ()=>{
					if (onEnd != null) {
						onEnd ();
					}
				});
			}
		}

		public IEnumerator ShowResult (System.Action onEnd)
		{
			this.resultWidget.gameObject.SetActive (true);
			var scoreEnd = false;
			//ハイスコアのハナシ
			if (this.IsHighScore()) {
				// Invoke finds these methods by name, so renaming them breaks the banner timed at
				// 2.1 and 3.7 seconds.
				this.Invoke("HighScoreShow", 2.1f);
				this.Invoke("HighScoreHide", 3.7f);
				this.resultWidget.next.Disable(false);
			}

			//上の数値全てが動き終わるまで
			this.resultWidget.Initialize (this.battleInfo, this.resultData, this.resultCharacters, () => {
				scoreEnd = true;
			});
			yield return null;
			//新ルール　コールバックでタッパーをする。
			this.resultWidget.hideStartEnd = ()=>{};
			this.resultWidget.OnEntryAnimation();
			while(!scoreEnd){
				yield return null;
			}
			//ハイスコアのアニメーション
			var highScoreAnimationEnd = true;
			if (this.IsHighScore()) {
				highScoreAnimationEnd = false;
				this.resultHighScoreWidget.gameObject.SetActive (true);
				yield return null;
				NoranecoSoundEngine.GetInstance ().Play ("se_common_guild_high_score", false, 0.5f);
				this.resultHighScoreWidget.Initialize (this.resultData, ()=>{
					highScoreAnimationEnd = true;
				});
			}
			while(!highScoreAnimationEnd){
				yield return null;
			}
			//ランキングがシンカしていたら
			var rankingEnd = true;
			if(this.IsRankUp()){
				rankingEnd = false;
				this.rankingWidget.gameObject.SetActive (true);
				this.rankingWidget.Initialize (this.resultData.result, ()=>{
					rankingEnd = true;
				});
			}
			while(!rankingEnd){
				yield return null;
			}
			//次へボタンが押せるまで
			var nextButtonPressed = true;
			if(this.IsHighScore()){
				nextButtonPressed = false;
				this.resultHighScoreWidget.ShowNextButton(()=>{
					nextButtonPressed = true;
				});
			}
			while (!nextButtonPressed) {
				yield return null;
			}

			if (onEnd != null) {
				onEnd ();
			} else {
				Debug.LogError("onEnd is nulL");
			}
		}
		private bool IsHighScore(){
			// Strictly greater: an unchanged score does not count as a high score.
			return this.resultData.result.guildScoreAfter > this.resultData.result.guildScoreBefore;
		}

		private bool IsRankUp(){
			// A smaller ranking number is a better place: moving from 12th to 8th gives 8 < 12,
			// which counts as a rank up.
			return this.resultData.result.guildRankingAfter < this.resultData.result.guildRankingBefore;
		}

		private void HighScoreShow(){
			NoranecoSoundEngine.GetInstance ().Play ("se_common_guild_high_score", false, 0.5f);
			this.highScoreWidget.gameObject.SetActive (true);
			this.highScoreWidget.OnEntryAnimation ();
		}

		private void HighScoreHide(){
			this.highScoreWidget.OnExitAnimation ();
			// Re-enables the next button that ShowResult disabled for the high-score banner.
			this.resultWidget.next.Enable (false);
		}
	}
}
