/*
 * Runs the guild battle top screen. Init fills the difficulty, score and ranking, and stage
 * widgets, then sets the stage name and the remaining battle time. Update then refreshes that time
 * text about every half second from the server clock. The stage detail panel shares one close
 * action between the back button and its tap area, through the callback stack in UIUtility.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドバトル トップ画面.
	/// </summary>
	public class GuildBattleHomeController : NoranecoViewController
	{
		public GuildTitleWidget guildTile;

		public GuildScoreAndRankingWidget guildScoreAndRanking;

		public GuildStageInfoWidget guildStageInfo;

		public GuildDifficultyWidget guildDifficulty;

		public UIImage black;

		public Canvas canvas;

		public UIButton guildHintButton;

		public UIButton tapArea;

		public UIButton stageSelectTapArea;

		const float INTERVAL = 0.5f;

		float time;

		public void Init (int masterStoryEpisodeId)
		{
			this.canvas.sortingOrder = 1501;
			this.guildDifficulty.Init ();
			this.guildScoreAndRanking.Init (GameDataManager.Instance.player.guild);
			this.guildScoreAndRanking.GetGuildInfo (null);
			this.guildStageInfo.Initialize (masterStoryEpisodeId);
			this.tapArea.gameObject.SetActive (false);
			InitStageInfo (masterStoryEpisodeId);
		}

		void InitStageInfo (int masterStoryEpisodeId) {
			var episode = StoryEpisode.Get (masterStoryEpisodeId);
			// When no episode matches the id, the stage name keeps its previous text.
			if (episode != null) {
				this.guildStageInfo.stageName.text = MasterText.Localize (episode.episodeTitle);
			}

			//UpdateRemainingTimeを呼ぶとこでupdateの時nullによるエラーを防ぐ
			UpdateRemainingTime (ServerTime.now);
		}

		/// <summary>
		/// Subtracts now from battleCloseAt: closing at 1000 with now at 940 leaves 60, so the
		/// formatted remaining time is shown; at zero or below, the localized end text replaces it.
		/// </summary>
		private void UpdateRemainingTime(int now){
			var battleCloseTime = GameDataManager.Instance.player.guildBattle.battleCloseAt;
			//残り時間を求める
			int intDutation = battleCloseTime - now;
			//残り時間を設定（残り時間が0以下は試験的に終了以下の文言を設定
			this.guildStageInfo.timeLeftValue.text = intDutation > 0 ? UIUtility.GetRemainingTimeGuildBattle(now, battleCloseTime) : MasterText.Localize("guild_battle_desc_0001");
		}

		private void OpenStageDetail () {
			this.tapArea.gameObject.SetActive (true);
			this.UpdateLevel ();
			UIUtility.PushBackButtonCallback (// 閉じる処理.
				()=> {
					this.UpdateLevel ();
					this.tapArea.gameObject.SetActive (false);
				});
			// A tap pops the callback pushed above and runs it, so tapping and the back button
			// close the panel the same way.
			this.tapArea.onUpAction = ()=> {
				// 閉じる処理.
				var callback = UIUtility.PopBackButtonCallback ();
				if (callback != null) {
					callback ();
				}
			};
		}

		/// <summary>
		/// ギルドバトルの内容を再選択できる機能は無いので、Update処理を消しただけ
		/// </summary>
		private void UpdateLevel()
		{
			this.guildDifficulty.Init ();
		}

		void Update () {
			//0.5秒に1回しか処理をしないようにする。
			if (this.time > INTERVAL) {
				this.UpdateRemainingTime (ServerTime.now);
				// Resetting to 0 before the add below means the next refresh waits until more than
				// 0.5 seconds of frame time have built up again.
				this.time = 0;
			}
			this.time += Time.deltaTime;
		}
	}
}
