/*
 * Plays the story dialogue attached to a BattleInfo. Setup must run before the scene enters, since
 * AsyncInitialize and OnEnter read battleInfo and its episode. OnBeforeEnter disables the escape
 * key, frees assets, adds the Storyboard view and waits in AsyncInitialize until the view is
 * ready. The start-skit flag picks before- or after-battle dialogue and what follows it: the
 * battle, the next tutorial step, or a return to the quest map or event scene. OnAfterExit
 * re-enables the escape key.
 */
using System.Collections;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ストーリーボードシーン
	/// </summary>
	public class StoryBoardScene : BaseScene<StoryBoardScene.State>
	{
		public enum State
		{
			Initializing,
			WaitForAuthentication,
			WaitForPlayerData
		}

		private StoryboardController storyboardController = null;	// ストーリーボード

		private BattleInfo battleInfo;    // バトル情報

		private bool isStartSkit = false; // バトル前スキットかどうか

		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected StoryBoardScene() : base(SceneType.StoryBoard) {}

		/// <summary>
		/// ストーリーボードシーン作成
		/// </summary>
		/// <returns>ストーリーボードシーンのインスタンス</returns>
		public static StoryBoardScene Create()
		{
			return new StoryBoardScene();
		}

		public override IEnumerator OnBeforeEnter()
		{
			GameSceneManager.Instance.SetEnableEscapeKey(false);
			yield return base.OnBeforeEnter();

			// Assets are cleared and unused ones unloaded, with a frame in between, before the
			// storyboard view is added.
			AssetLoader.Clear(AssetLoader.AssetType.None);
			yield return null;
			yield return Resources.UnloadUnusedAssets();

			SetCommonFrame();
			storyboardController = UIManager.instance.AddView("Storyboard") as StoryboardController;
			if (commonFrameController != null) {
				commonFrameController.gameObject.SetActive(false);
			}
			yield return AsyncInitialize();
			storyboardController.LoadFrame(false);

			var background = GameSceneManager.Instance.GetTemporaryBackground();
			// The temporary background is hidden, so the storyboard is drawn without it.
			background.gameObject.SetActive(false);

			yield return new WaitForEndOfFrame();
		}

		public override void Destroy()
		{
			sceneViews.Clear();
			base.Destroy();
		}

		public void Setup(BattleInfo info, bool startSkitFlag)
		{
			battleInfo = info;
			isStartSkit = startSkitFlag;
		}

		public override IEnumerator OnAfterExit()
		{
			GameSceneManager.Instance.SetEnableEscapeKey(true);
			yield return Resources.UnloadUnusedAssets();
			UIEventManager.Instance.shouldExecute = false;
			yield return base.OnAfterExit();
		}

		public override IEnumerator OnEnter()
		{
			// チュートリアル1ステージ
			if (battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_001", 0)) {
				TutorialManager.Instance.SaveKPILog(TutorialManager.KPI_LOG_ID_AFTER_BATTLE1_SKIT, true);
			} else if (battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_002", 0)) {
				TutorialManager.Instance.SaveKPILog(TutorialManager.KPI_LOG_ID_BATTLE2_START_DEMO, false);
			}

			UIEventManager.Instance.shouldExecute = true;
			yield return base.OnEnter();
		}

		private IEnumerator AsyncInitialize()
		{
			// A repeat play marks the story as seen.
			storyboardController.isStorySeen = !battleInfo.isFirstTime;
			storyboardController.GetComponent<Canvas>().sortingOrder = 9102;

			// The same end action is set as OnStoryEnd, with a KPI send first, and is also passed
			// to SetupAsync; a start skit takes priority over the tutorial check.
			if (isStartSkit) {
				storyboardController.OnStoryEnd = () => {
					storyboardController.SendStoryKPI();
					StartSingleModeBattle();
				};
			}
			else if (TutorialManager.Instance.IsTutorialStage(battleInfo.masterStoryEpisode.id)) {
				storyboardController.OnStoryEnd = () => {
					storyboardController.SendStoryKPI();
					GoNextTutorial();
				};
			} else {
				storyboardController.OnStoryEnd = () => {
					storyboardController.SendStoryKPI();
					ReturnToStoryPortal();
				};
			}

			if (isStartSkit) {
				storyboardController.SetupAsync(battleInfo.GetStoryCollection(), StoryCommands.DialogueType.BeforeBattle, true, StartSingleModeBattle);
				storyboardController.PreloadData(StoryCommands.DialogueType.BeforeBattle);
			} else {
				if (TutorialManager.Instance.IsTutorialStage(battleInfo.masterStoryEpisode.id)) {
					storyboardController.SetupAsync(battleInfo.GetStoryCollection(), StoryCommands.DialogueType.AfterBattle, true, GoNextTutorial);
				} else {
					storyboardController.SetupAsync(battleInfo.GetStoryCollection(), StoryCommands.DialogueType.AfterBattle, true, ReturnToStoryPortal);
				}
				storyboardController.PreloadData(StoryCommands.DialogueType.AfterBattle);
			}

			// Polls each frame until the storyboard has loaded; InitializeRuntime runs only after
			// that.
			while (!storyboardController.isReady) {
				yield return null;
			}

			storyboardController.InitializeRuntime();

			if (commonFrameController != null) {
				commonFrameController.gameObject.SetActive(false);
			}

			yield return new WaitForEndOfFrame();
		}

		public void StartSingleModeBattle()
		{
			SceneChangeUtility.ChangeBattleScene(battleInfo, true);
		}

		public void ReturnToStoryPortal()
		{
			// Uses the saved scene info, not prevSceneType: QuestScene and any unlisted type both
			// return to the quest map with battleInfo, and EventQuest returns without it.
			switch (GameSceneManager.Instance.savedSceneInfo.sceneType) {
			case SceneType.QuestScene:
				SceneChangeUtility.ChangeQuestMapScene(battleInfo, true);
				break;
			case SceneType.EventQuest:
				SceneChangeUtility.ChangeEventQuestScene(true);
				break;
			default:
				SceneChangeUtility.ChangeQuestMapScene(battleInfo, true);
				break;
			}
		}

		public void GoNextTutorial()
		{
			if (battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_001", 0)) {
				TutorialManager.Instance.SaveKPILog(TutorialManager.KPI_LOG_ID_END_OF_AFTER_BATTLE1_SKIT, true);
			}
			// Tutorial progress is advanced before GoTutorial is called.
			TutorialManager.Instance.SetNextProgress();
			TutorialManager.Instance.GoTutorial();
		}
	}
}
