/*
 * Runs one battle as a scene. OnBeforeEnter tears down the home and common UI, waits for the
 * launcher's server data and the battle asset preload, then builds the views, performer and engine
 * in PrepareBattleScene and starts the BattleFlow coroutine. BattleFlow waits for the
 * win-condition callback in StartBattle to set battleBegin, then calls BattleUpdate each frame
 * until the engine is done and the performer has nothing left to play. FinishBattleFlow sends the
 * engine's result string to the server once, plays the win or lose presentation, and waits for
 * both the response and the result UI before queuing story, expedition and tutorial UI events and
 * choosing the next screen. The status object, refilled from the engine, and the parsed
 * ServerResult carry the outcome between these stages; OnExit and Destroy stop the flow and
 * release assets when the scene is left.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Ville;
using Ionic.Zlib;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco
{
	public partial class BattleScene : BaseScene<BattleScene.State>
	{
		/// <summary>
		/// The scene state for BaseScene; the battle runs through its own flow and stays in Initializing.
		/// </summary>
		public enum State
		{
			Initializing,
		}

		public const int BATTLE_WIN = 2;

		public Vector3 SCCounterCoordinate;
		public Vector3 ItemCounterCoordinate;
		public Vector3 RareItemCounterCoordinate;

		/// <summary>
		/// Latest engine status, refilled in place through GetStatus(ref). Only its last fill
		/// survives the battle, and FinishBattleFlow, OnExit and the Register methods all read
		/// DidWin from it.
		/// </summary>
		private NoranecoPlugin.Status status = new NoranecoPlugin.Status();

		/// <summary>
		/// Static so other code can read the running totals; each new BattleScene replaces it, and
		/// UpdateStats copies engine status into it.
		/// </summary>
		public static BattleStatistics statistics = null;

		/// <summary>
		/// Set in OnBeforeEnter to whether the battle is PvE.
		/// </summary>
		public static bool isSingle = false;
		/// <summary>
		/// Captured in FinishBattleFlow before the result is sent, so it reflects the episode state
		/// from before this battle; the chapter, part, story-map and review events use it.
		/// </summary>
		private bool firstTimeClear = false;
		/// <summary>
		/// Set only inside the StartBattle win-condition callback; BattleFlow waits on it before
		/// its update loop.
		/// </summary>
		private bool battleBegin = false;
		private bool battleDone = false;
		/// <summary>
		/// Both stay -1 until the battle starts; OnGameEvent forwards them to the performer, and
		/// BattleUpdate refreshes them when the controlled character changes.
		/// </summary>
		private int currentCharaMapObjectId = -1;
		private int currentCharaDeckId = -1;

		/// <summary>
		/// Resets the static statistics, turns off NoranecoMain time sync (DestroyBattle turns it
		/// back on) and destroys every camera named "CameraUI".
		/// </summary>
		protected BattleScene (BattleInfo info) : base (SceneType.Battle)
		{
			battleInfo = info;
			statistics = new BattleStatistics ();
			NoranecoMain.Instance.IsTimeSync = false;
			foreach (var cam in Camera.allCameras) {
				if (cam.name == "CameraUI") {
					UnityEngine.Object.Destroy (cam.gameObject);
				}
			}
		}

		private BattleLauncher battleLauncher;
		private BattleEngine battleEngine;
		private BattlePerformer battlePerformer;

		private BattleController battleController;
		private SkipPerformerController skipController;

		public static BattleScene Create (BattleInfo info)
		{
			return new BattleScene (info);
		}

		/**
		 * Scene Flow
		 **/
		private ServerResult serverResult;
		/// <summary>
		/// ParseBattleResultJson rebuilds this and serverResult on every successful response;
		/// AddResultUIView passes both to the result screen.
		/// </summary>
		private AppendResult appendResult;

		BattleInfo battleInfo;
		/// <summary>
		/// Kept so Destroy and DestroyBattle can stop the coroutine on GameSceneManager if the
		/// scene is left mid-battle.
		/// </summary>
		private IEnumerator battleFlow;
		private BattleResultController resultController;

		/// <summary>
		/// Copied from the battle controller in FinishBattle, before FinishBattleFlow removes that
		/// controller; they decide whether result animation, lose jingle and episode updates run.
		/// </summary>
		private bool selectedRetire = false;
		private bool selectedRetry = false;

		/// <summary>
		/// Main battle coroutine, started on GameSceneManager at the end of OnBeforeEnter. It ends
		/// by calling FinishBattle, which hands over to FinishBattleFlow.
		/// </summary>
		private IEnumerator BattleFlow ()
		{

			if (FieldObjectUIContainer.GetInstance () != null) {
				FieldObjectUIContainer.GetInstance ().HideAll ();
			}

			// A retry skips the start dialogue; the escape key is disabled only while that
			// dialogue is showing.
			if (!battleInfo.isRetryBattle) {
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey (false);

				battleController.Hidden ();

				battlePerformer.ShowBattleStartDialogue ();

				while (battlePerformer.IsShowingBattleStartDialogue) {
					yield return null;
				}

				//UIレイヤーの階層が変わるのでUIのオブジェクトのカメラを変更するまで一荒れ待つ
				yield return new WaitForEndOfFrame();

				battleController.Shown ();
			
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey (true);
			}
			// The back button is routed to OnBackAction and the controller is locked before
			// StartBattle shows the win condition.
			skipController.Hide();
			UIUtility.PushBackButtonCallback(OnBackAction);
			battleController.LockController ();
			StartBattle ();

			// MasterParameter falls back to 0, so a missing parameter only matches an episode
			// whose id is 0.
			if(battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_001", 0))
			{
				TutorialManager.Instance.SaveKPILog(TutorialManager.KPI_LOG_ID_BATTLE1_START, false);
			}
			else if(battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_002", 0))
			{
				TutorialManager.Instance.SaveKPILog(TutorialManager.KPI_LOG_ID_BATTLE2_START, false);
			}

			// battleBegin is set by the ShowWinCondition callback, so no engine update happens
			// while the win condition is on screen.
			while (!battleBegin) {
				yield return null;
			}

			// One BattleUpdate per frame; battleDone is only set from inside BattleUpdate.
			while (!battleDone) {
				BattleUpdate ();
				yield return null;
			}
			// After the loop, battle HUD, field object UI and skip button are hidden before the
			// finishing flow starts.
			battleController.Hidden ();
			if (FieldObjectUIContainer.GetInstance () != null) {
				FieldObjectUIContainer.GetInstance ().HideAll ();
			}
			skipController.Hide();
			FinishBattle ();

		}

		/// <summary>
		/// Left empty: per-frame battle work runs from BattleFlow through BattleUpdate.
		/// </summary>
		public override void OnUpdate ()
		{

		}

		/// <summary>
		/// Engine and performer advance every frame, even while paused; UI, stats and HUDs only
		/// refresh when the engine is not paused.
		/// </summary>
		public void BattleUpdate ()
		{
			battleEngine.Update ();
			battlePerformer.Update ();

			if (!battleEngine.pause) {
				battleController.UpdateShortcutKey ();
				battleEngine.GetStatus (ref status);
				UpdateStats (ref status);
				battleController.UpdateUI (status);
        
				// When the controlled character changes, its deck index is looked up again by map
				// object id and pushed to the deck UI, then cached. IndexOf's result is stored
				// as-is, so a missing id gives whatever that call returns.
				if (currentCharaMapObjectId != status.playerCharacterMapObjectId) {
					currentCharaDeckId = battleEngine.BattleDeck.IndexOf (status.playerCharacterMapObjectId);
					battleController.uiBattleDeck.ObserveCurrentDeckIndex (currentCharaDeckId);
					currentCharaMapObjectId = status.playerCharacterMapObjectId;
				}

				battleController.battleCharacter.UpdateCharacter ();
				battleController.battleHudsLeft.UpdateCharacter ();
				battleController.battleHudsCenter.UpdateWidget ();
				battleController.battleHudsRight.SetKillCount (status.killCount);
				battleController.SetBattleHitCounter (status.comboDurationPercent, status.comboCount);

			}
        
			// Finishing needs both: the engine reports Done and the performer has no remaining
			// performance time (or there is no performer).
			if (battleEngine.Done) {     
				//パフォーマンスが終了するまで戦闘終了としない
				if (battlePerformer == null || battlePerformer.WaitTimeOfPerformance <= 0) {
					battleDone = true;
				}
			}
		}

		/// <summary>
		/// Copies counters from the engine status into the static statistics.
		/// </summary>
		private void UpdateStats (ref NoranecoPlugin.Status status)
		{
			statistics.SCCount = (int)status.sc;
			statistics.Point = status.point;
			statistics.CommonTreasureCount = status.commonTreasureCount;
			statistics.WeaponTreasureCount = status.weaponTreasureCount;       

			// Time is whole seconds, frames divided by the target frame rate with integer
			// division; for example 5459 frames at 60 gives 90. A non-positive target frame rate
			// leaves Time unchanged instead of dividing by it.
			int frame = Application.targetFrameRate;
			if (frame > 0) {
				statistics.Time = (int)status.frameForUITime / Application.targetFrameRate;
			}  
		}

		/// <summary>
		/// Loads the asset bundle of the BGM currently playing, but only when BGM is allowed, a BGM
		/// name is set and it is not a local resource, then waits until all assets are ready.
		/// </summary>
		protected override IEnumerator PreloadAssets ()
		{			
			if (Settings.SharedInstance ().AllowedBGM () && !string.IsNullOrEmpty (NoranecoSoundEngine.GetInstance ().currentBGM) && !SoundUtility.IsLocalResourceBGMAssetName (NoranecoSoundEngine.GetInstance ().currentBGM)) {
				AssetLoader.LoadAssets (new string[] { SoundUtility.GetAssetBundleName (NoranecoSoundEngine.GetInstance ().currentBGM) }, AssetLoader.AssetType.None);
				while (!AssetLoader.allAssetsReady) {
					yield return null;
				}
			}
		}

		/// <summary>
		/// Scene entry: validates battleInfo, clears home scenes, UI and non-battle assets, shows
		/// the loading screen, prepares battle data and assets, builds the battle scene and starts
		/// BattleFlow. A server error or a preparation failure ends here with a dialog instead.
		/// </summary>
		public override IEnumerator OnBeforeEnter ()
		{
			if (battleInfo == null) {
				throw new NoranecoException ("battleInfo is null");
			}

			//リトライ以外で処理に入る場合
			if (!battleInfo.isRetryBattle) {
				// A retry keeps the sound caches and bundles; other entries release them before
				// the base preload.
				SoundUtility.ReleaseAllCacheAndAssetBundles ();
			}
			//戦闘ロビー中にプリロードしておく
			yield return base.OnBeforeEnter ();      

			// Both home managers are hidden and unloaded, and the temporary background and other
			// captures are dropped before the battle UI is built.
			Home3DManager.Instance.Show (false);
			Home3DManager.Instance.Unload ();

			GuildHome3DManager.Instance.Show (false);
			GuildHome3DManager.Instance.Unload ();

			GameSceneManager.Instance.DestroyTemporaryBackground ();

			CaptureManager.Instance.DestroyOtherHome ();

			SetCommonFrame (null);
					
			ViewController commonFrame = UIManager.instance.GetView ("commonFrame");
			if (commonFrame != null) {
				commonFrame.gameObject.SetActive (false);
			}

			// Every view is destroyed and the common controllers unloaded; OnAfterExit preloads
			// those controllers again.
			UIManager.instance.DestroyAll ();
			UIUtility.UnloadCommonlyUsedControllers ();

			// Non-battle assets are cleared; the frame wait after this lets pending loads stop
			// before unloading.
			AssetLoader.Clear (AssetLoader.AssetType.NoBattle);

			// Abort loading loadable resource
			yield return null;

			// Tutorial stages on small-memory devices run several forced collections plus an extra
			// frame before unloading unused assets.
			if (battleInfo.IsTutorialStage () && ClientCapability.IsMemorySizeSmall ()) {
				for (int i = 0; i < 7; i++) {
					System.GC.Collect ();
				}
				yield return null;
			}

			yield return Resources.UnloadUnusedAssets ();

			GameSceneManager.Instance.StopUnderCommunication ();

			// The loading bar is pinned at 99 while data is prepared, then set to 100 and awaited
			// at each stage.
			LoadingController loading = (LoadingController)UIManager.instance.AddView ("loading");
			loading.InitForBattle (battleInfo.masterStoryEpisode.id, true);
			loading.progressBarWidget.SetProgress (1, 1);
			loading.progressBarWidget.Set (99);
			loading.SetLoadingDataList ();
			// Tutorial images for the battle are loaded only while the basic tutorial is
			// unfinished.
			if (!TutorialManager.Instance.IsEndBasicTutorial ()) {
				yield return GameSceneManager.Instance.StartCoroutine (TutorialManager.Instance.LoadTutorialImageForBattle (battleInfo.masterStoryEpisode.id));
			}

			// UI event execution is turned on for the battle; OnAfterExit turns it off again.
			SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = true;
            
			BattleScene.isSingle = battleInfo.IsPveBattle ();


			if (SingletonMonoBehaviour<UICharacterCache>.Instance != null) {
				SingletonMonoBehaviour<UICharacterCache>.Instance.DestroyAll ();
			}

			GameSceneManager.Instance.StopLoadingUIImage ();

			// A new launcher and engine are built on every entry, including retries, and the
			// conquest-boss flag is reset.
			battleLauncher = new BattleLauncher ();
			battleLauncher.battleInfo = battleInfo;        
			battleEngine = new BattleEngine ();
			battleInfo.isConquestBoss = false;

			// The launcher prepares data in its own coroutine; this loop polls BattleDataReady
			// each frame.
			GameSceneManager.Instance.StartCoroutine (battleLauncher.PrepareBattleAsync ());
			while (!battleLauncher.BattleDataReady) {
				yield return null;
			}

			// A zero error from the launcher's server data continues into the battle; any other
			// value shows the error modal below.
			if (battleInfo.serverData.error == 0) {
				// The storyboard view is created inactive when the battle carries story pieces and
				// story is not skipped.
				if (battleInfo.hasStoryCollection && battleInfo.hasBattleStoryPiece && !battleInfo.skipStory) {
					ViewController battleStoryView = UIManager.instance.AddView ("Storyboard");
					battleStoryView.gameObject.SetActive (false);
				}
				loading.progressBarWidget.Set (100);
				while (!loading.IsFinish ()) {
					yield return null;
				}

				yield return new WaitForSeconds (0.05f);

				// Dependency bundles are kept from here through asset preload and scene setup,
				// then released once the map engine is set up.
				AssetLoader.Instance.KeepDependencyAssetBundles ();

				// BattleAssetManager drives the same progress bar; after it finishes the bar is
				// reset to 99 for scene setup.
				BattleAssetManager.SharedInstance ().Preload (battleInfo, loading.progressBarWidget);
				while (!BattleAssetManager.SharedInstance ().IsFinish ()) {
					yield return null;
				}

				loading.InitForBattle (battleInfo.masterStoryEpisode.id, true);
				loading.progressBarWidget.SetProgress (1, 1);
				loading.progressBarWidget.Set (99);

				// A NoranecoException from setup shows an error popup whose confirm action goes to
				// the result controller's next scene, or to the quest map if no result controller
				// was made, and ends this coroutine.
				try {
					//戦闘関係のUIを作る
					PrepareBattleScene ();
				} catch (NoranecoException e) {
					Debug.LogError (e.Message);
					ErrorPopup.Show (ErrorType.Data, 2003, string.Empty,
						delegate () {
							// OnClose
						}, delegate () {
							if (resultController != null) {
								resultController.GoToNextScene ();
							} else {
								SceneChangeUtility.ChangeQuestMapScene (true);
							}
						}, delegate () {
							// OnFailure
						});
					yield break;
				}
				// BattleFlow must not start until MapEngine reports setup complete.
				while (MapEngine.SharedInstance ().IsWaittingSetup ()) {
					yield return null;
				}

				AssetLoader.Instance.ReleaseDependencyAssetBundles ();

				loading.progressBarWidget.Set (100);
				while (!loading.progressBarWidget.IsFinish ()) {
					yield return null;
				}
			
				yield return null;

				//　戦闘
				battleFlow = BattleFlow ();
				// BattleFlow runs on GameSceneManager, not on this object, which is why Destroy
				// and DestroyBattle stop it there.
				GameSceneManager.Instance.StartCoroutine (battleFlow);
				GameSceneManager.Instance.ReleaseTapEffectRenderTarget ();
			} else {
				// Error path: fades in from black and shows a modal whose text key is built from
				// the error code; OK goes straight to the next scene.
				CameraFade.FadeFromBlack (0, 0, null);

				ModalWindowSController modal = (ModalWindowSController)UIManager.instance.AddView ("modalWindowS");
				modal.SetMessageOKMode (
					MasterText.Localize ("modal_s_battle_error_title"),
					MasterText.Localize ("modal_s_battle_error_" + battleInfo.serverData.error),
					MasterText.Localize ("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() { BattleResultController.GoToNextScene (battleInfo); }
				);
			}

			// Runs on both paths: tips images are unloaded, the loading view is cleared and
			// removed, and after one frame unused assets are unloaded without waiting.
			TutorialManager.Instance.UnloadLoadingTipsImage ();
			loading.Clear ();
			UIManager.instance.RemoveView (loading);
			yield return null;
			Resources.UnloadUnusedAssets ();
		}


		//戦闘開始
		public void StartBattle ()
		{
			// Disables escape until the win-condition callback re-enables it.
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey (false);

			// 再戦の場合は再度入場SE再生
			if (battleInfo.isRetryBattle || NoranecoSoundEngine.GetInstance().currentBGM != battleInfo.normalBGM) {
				// 特定のbgm指定がない場合はstopAllでterm付で停止する
				if (!TutorialManager.Instance.IsTutorialStage (battleEngine.battleInfo.masterStoryEpisode.id)) {
					// Runs only for a retry or when the playing BGM differs from this battle's
					// normal BGM, and never on tutorial stages; all BGM stops and the start jingle
					// plays.
					NoranecoSoundEngine.GetInstance ().StopAll (SoundParameter.Category.BGM);
					NoranecoSoundEngine.GetInstance ().Play ("me_battle_start_normal", false, 0.5f);
				}
			}

			if (FieldObjectUIContainer.GetInstance () != null) {
				FieldObjectUIContainer.GetInstance ().ShowAll ();
			}

			// The second tutorial episode uses a callback without BGM or voice; every other
			// episode gets the normal start.
			if (battleInfo.masterStoryEpisode.id != MasterParameter.GetValue<int> ("tutorial_episode_002", 0)) {
				// The callback starts the engine, sets battleBegin for BattleFlow, and snapshots
				// the status so the character ids are valid before the first BattleUpdate.
				battleController.ShowWinCondition (delegate() {
					BattleAssetManager.SharedInstance().ChangePoolSpeed(BattleAssetManager.PoolSpeed.LOW);
					battleEngine.StartBattle ();                   
					SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey (true);
					battleBegin = true;
					battleEngine.GetStatus (ref status);
					currentCharaMapObjectId = status.playerCharacterMapObjectId;
					currentCharaDeckId = battleEngine.BattleDeck.IndexOf (status.playerCharacterMapObjectId);

					// A huge boss gets its appearance performance instead of the sally voice and
					// normal BGM.
					if (battleInfo.ExistsHugeBoss ()) {
						battlePerformer.HugeBossAppears (null);
					} else {
						//　戦闘開始のかけ声
						VoicePlayer voice;
						if (MapEngine.SharedInstance ().TryGetVoicePlayer (currentCharaMapObjectId, out voice)) {
							voice.PlaySally ();
						}
						//　通常BGM再生
						NoranecoSoundEngine.GetInstance ().RestoreMixerVolume (SoundParameter.Category.BGM);
						// Normal BGM plays with a 0.5 s fade so it crossfades with the start
						// jingle.
						NoranecoSoundEngine.GetInstance ().Play (battleInfo.normalBGM, false, 0.5f); // 入場SEのcrossfadeするため0.5s
					}
				});
			} else {
				// No BGM here; the overall effect's battle state is resumed instead.
				battleController.ShowWinCondition (delegate() {
					// BGM無し演出
					BattleAssetManager.SharedInstance().ChangePoolSpeed(BattleAssetManager.PoolSpeed.LOW);
					battleEngine.StartBattle ();
					SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey (true);
					battleBegin = true;
					battleEngine.GetStatus (ref status);
					currentCharaMapObjectId = status.playerCharacterMapObjectId;
					currentCharaDeckId = battleEngine.BattleDeck.IndexOf (status.playerCharacterMapObjectId);

					// 所有オーバーロードコールの再開
					OverallEffect.SharedInstance().ResumeBattle();
				});
			}
		}

		/// <summary>
		/// Creates the battle, result-effect, result and skip views, the performer and the engine.
		/// Throws NoranecoException when engine initialization returns a non-zero code or the
		/// battle is PvP.
		/// </summary>
		public void PrepareBattleScene ()
		{
			sceneViews.Add ("battle", UIManager.instance.AddView ("battle") as NoranecoViewController);
			battleController = sceneViews ["battle"] as BattleController;

			//結果演出準備
			sceneViews.Add ("battleResultEffect", UIManager.instance.AddView ("battleResultEffect") as NoranecoViewController);
			sceneViews.Add ("battleResult", UIManager.instance.AddView ("battleResult") as NoranecoViewController);
			resultController = sceneViews ["battleResult"] as BattleResultController;
			// Result controller mode follows whether the battle is PvE.
			resultController.isSingleMode = battleLauncher.battleInfo.IsPveBattle ();
			resultController.battleInfo = battleInfo;

			// スキップ
			skipController = UIManager.instance.AddView ("skipPerformer") as SkipPerformerController;
			if (skipController != null) {
				skipController.Init ();
				sceneViews.Add ("skipPerformer", skipController);
				skipController.Hide ();
			}

			// RequestBattleResult is passed as both performer callbacks; its own guard makes sure
			// only the first call sends a request.
			battlePerformer = new BattlePerformer (battleController, battleInfo, skipController, RequestBattleResult, RequestBattleResult);
			// The game event handler is registered before engine initialization, so events raised
			// during setup already reach the performer.
			NoranecoPlugin.instance.SetGameEvent (OnGameEvent);
			// Non-zero result codes turn into a localized message whose key ends with the code.
			int result = battleEngine.InitializeNoraneco (battleLauncher.battleInfo, battleController);
			if (result != 0) {
				throw new NoranecoException ("Battle Initialize Failed: " + MasterText.Localize ("error_msg_battle_code" + result), true);
			}

			// An initial status read fills statistics before the controller is initialized.
			battleEngine.GetStatus (ref status);
			UpdateStats (ref status);

			battleController.Init (battleEngine, battleInfo);

			if (battleInfo.IsDefenseBattle ()) {
				battleController.SetupDefenseBattle ();
			}

			// The PvP check comes after full initialization, so a PvP battle is set up and then
			// rejected.
			if (battleInfo.IsPvpBattle ()) {
				throw new NoranecoException ("Not Support");
			}
		}

		/// <summary>
		/// Flags are read here because FinishBattleFlow removes the controller before it uses them.
		/// </summary>
		private void FinishBattle ()
		{
			selectedRetire = battleController.DidRetire;
			selectedRetry = battleController.DidRetry;

			GameSceneManager.Instance.StartCoroutine (FinishBattleFlow ());
		}

		/// <summary>
		/// The callback re-registers itself on each call so the next back press also reaches the
		/// battle controller.
		/// </summary>
		void OnBackAction ()
		{
			UIUtility.PushBackButtonCallback (OnBackAction);
			if (battleController != null) {
				battleController.OnBackAction ();
			}
		}

		/// <summary>
		/// Plays the win performance, sends the result, shows the result animation, destroys the
		/// battle, releases assets on win, waits for the server response and the result UI, queues
		/// follow-up events and picks the next screen.
		/// </summary>
		private IEnumerator FinishBattleFlow ()
		{
			//このタイミングでロード中画像をロードしておく。ロード完了時に初めて画面が変わるようにする。
			GameSceneManager.Instance.StartLoadingUIImage ();

			// On a loss the flag starts true so the wait below is skipped; on a win only the
			// performer's Win callback sets it.
			bool isFinishPerformanceOfWin = !status.DidWin;
			if (!isFinishPerformanceOfWin) {
				battlePerformer.Win (delegate() {
					isFinishPerformanceOfWin = true;
				});
			}

			// firstTimeClear must be read before the result is sent, because parsing the response
			// updates the episode status.
			Episode episode = StoryUtility.Instance.GetEpisodeDataById (battleInfo.masterStoryEpisode.id);
			if (episode != null) {
				firstTimeClear = !episode.IsDone ();
			} else {
				Debug.LogError ("episode is null: " + battleInfo.masterStoryEpisode.id);
			}

			// サーバーに結果を送信
			RequestBattleResult ();

			// The result request runs while the win performance plays; only the performance is
			// awaited here.
			while (!isFinishPerformanceOfWin) {
				yield return null;
			}
			// All queued battle-scene UI events are cancelled before the battle view is removed.
			SingletonMonoBehaviour<UIEventManager>.Instance.Cancel (SceneType.Battle, UIEventManager.CancelType.All);
      
			sceneViews.Remove ("battle");
			UIManager.instance.RemoveView (battleController);
			battleController = null;

			bool isFinishShowingResultUI = false;

			// Result animation, and the game-over voice on a loss, are skipped for retire, retry
			// and tutorial stages.
			if (!selectedRetire && !selectedRetry && !TutorialManager.Instance.IsTutorialStage (battleInfo.masterStoryEpisode.id)) {
				
				if (! status.DidWin) {
					VoicePlayer voice;
					if (MapEngine.SharedInstance().TryGetVoicePlayer (currentCharaMapObjectId, out voice)) {
						voice.PlayGameOver ();
					}
				}
			
				//リザルトアニメーション
				resultController.ShowBattleResultState (status.DidWin, () => isFinishShowingResultUI = true);
			
				// Waits for the result state to start showing; isFinishShowingResultUI is set
				// later by the callback.
				while (!resultController.IsShowingBattleResult) {
					yield return null;
				}
			} else {
				isFinishShowingResultUI = true;
			}

			// Destroys the engine and restores time sync before camera effects and assets are
			// released.
			DestroyBattle ();

			//カメラからtwirlを取得するため、ここで破棄
			UnityEngine.Object.Destroy (Camera.main.gameObject.GetComponent<FxPro> ());

			bool isTutorialBattle = TutorialManager.Instance.IsTutorialStage (battleInfo.masterStoryEpisode.id);

			// On a win, sound caches, asset manager and battle assets are released now, and the
			// win jingle plays unless BGM is disabled, the stage is a tutorial or it is a guild
			// battle.
			if (status.DidWin) {
				SoundUtility.ReleaseAllCacheAndAssetBundles ();
				NoranecoSoundEngine.GetInstance ().CancelAllRequest ();
				if (Settings.SharedInstance ().AllowedBGM () && !isTutorialBattle && !battleInfo.IsGuildBattle ()) {
					NoranecoSoundEngine.GetInstance ().StopAll (SoundParameter.Category.BGM, true);
					NoranecoSoundEngine.GetInstance ().Play ("me_common_result_battle_win", false);
				}
				BattleAssetManager.DestroyInstance ();

				// 勝利時はここで戦闘アセットをクリア.
				yield return null;
				AssetLoader.Clear (AssetLoader.AssetType.Battle);

				System.GC.Collect ();
				yield return Resources.UnloadUnusedAssets ();
			} else {
				// On a loss the lose jingle plays unless the player retired or retried; battle
				// assets stay loaded until OnExit.
				if (!selectedRetire && !selectedRetry) {					
					NoranecoSoundEngine.GetInstance ().StopAll (SoundParameter.Category.BGM);
					NoranecoSoundEngine.GetInstance ().Play ("me_battle_result_lose", false);
				}
				// 敗北時はここでは何もしない。結果画面遷移時にUnloadする.
			}

			// Ensures the communication indicator starts only once.
			bool startLoading = false;
			// Both the server response and the result UI must finish; on a win the communication
			// indicator starts once the UI is done.
			while (!isFinishBattleResultCommunication || !isFinishShowingResultUI) {

				if (isFinishShowingResultUI && !startLoading && status.DidWin) {
					//ネットワーク中演出開始
					GameSceneManager.Instance.PlayUnderCommunication (true);
					startLoading = true;
				}

				yield return null;
			}


			//ネットワーク中演出終了
			GameSceneManager.Instance.StopUnderCommunication ();
			// BattleSceneでmixerの状態がおかしくなることがあるので直指定で解除
			NoranecoSoundEngine.GetInstance ().RestoreMixerVolumeAtFade (SoundParameter.Category.BGM, 1.0f);

			// データ登録・ビューの追加
			if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition) {
				// Expedition battles only register expedition events; the others register story,
				// reward, review and tutorial events by part type.
				RegisterExpeditonStageClearEvent (serverResult);
				RegisterExpeditionPartClearEvent ();
			} else {
				if (!battleInfo.skipStory) {
					RegisterStoryMapEvent ();
				}
				// Main story and event quest rewards are queued for different target scenes.
				if (IsStoryPartType(battleInfo.masterStoryEpisode.id, StoryPart.StoryPartType.MainStory)) {
					RegisterStoryRewardsEvent (serverResult, SceneType.QuestScene);
					RegisterStoryChapterClearEvent ();
					RegisterStoryPartClearEvent ();
					RegisterLatestStoryEpisodeClearEvent ();
					RegisterReviewReminderEvent ();
				} else if (IsEventQuest (battleInfo.masterStoryEpisode.id)) {
					RegisterStoryRewardsEvent (serverResult, SceneType.EventQuest);
				}
				// An extension tutorial starts immediately rather than being queued as an event.
				if (TutorialManager.Instance.HasExtentionTutorial (battleInfo.masterStoryEpisode.id) != false) {
					RegisterExtentionTutorialEvent ();
				}
			}
          
			// A server error shows the error modal; otherwise tutorials exit directly,
			// non-expedition wins open the result score view with its BGM, and all other cases
			// exit.
			if (serverResult.error != 0) {
				ModalWindowSController modal = (ModalWindowSController)UIManager.instance.AddView ("modalWindowS");
				modal.SetMessageOKMode (
					MasterText.Localize ("modal_s_battle_error_title"),
					MasterText.Localize ("modal_s_battle_error_" + serverResult.error),
					MasterText.Localize ("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					delegate() {
						BattleResultController.GoToNextScene (battleInfo);
					}
				);
			} else if (isTutorialBattle) {
				// Tutorial battles skip the result view even on a win.
				resultController.ExitBattle (status.DidWin, selectedRetire, selectedRetry);
			} else if (status.DidWin && !battleInfo.IsExpedition ()) {
				NoranecoSoundEngine.GetInstance ().Play ("bgm_battle_result");
				AddResultUIView ();
			} else {
				resultController.ExitBattle (status.DidWin, selectedRetire, selectedRetry);
			}
		}



		/*
		 * Battle Result
		 */

		bool requestsBattleResult = false;
		/// <summary>
		/// Holds the start timestamp until the response arrives, then the elapsed seconds.
		/// </summary>
		private float battleResultCommunicationTime;
		/// <summary>
		/// Polled by FinishBattleFlow; only the success callback sets it.
		/// </summary>
		private bool isFinishBattleResultCommunication;
		private string battleResultString;

		/// <summary>
		/// Sends the engine's result to the endpoint for the battle type. requestsBattleResult
		/// makes every call after the first a no-op, so the performer callbacks and
		/// FinishBattleFlow can all call it.
		/// </summary>
		private void RequestBattleResult ()
		{
			if (requestsBattleResult) {
				return;
			}
			requestsBattleResult = true;

			battleResultCommunicationTime = Time.realtimeSinceStartup;
			isFinishBattleResultCommunication = false;
			// On success the response is parsed, the communication flag set, the elapsed time
			// stored and rank achievements reported.
			System.Action<string> OnSuccess = delegate(string json) {
				ParseBattleResultJson (json);
				isFinishBattleResultCommunication = true;

				// Elapsed real time: a start at 120.0 s and a response at 121.5 s store 1.5.
				battleResultCommunicationTime = Time.realtimeSinceStartup - battleResultCommunicationTime;

				ReportRankupAchievement (serverResult);

			};
        
			battleResultString = battleEngine.GetResult (); 

			// Guild and expedition are checked before the PvE fallback; PvP is checked first.
			if (battleLauncher.battleInfo.IsPvpBattle ()) {
				BattleLauncher.RequestPvpFinish (battleResultString, OnSuccess);
			} else if (battleLauncher.battleInfo.IsExpedition ()) {
				BattleLauncher.RequestExpeditionFinish (battleResultString, OnSuccess);
			} else if (battleLauncher.battleInfo.IsGuildBattle ()) {
				BattleLauncher.RequestGuildBattleFinish (battleResultString, OnSuccess);
			} else {
				BattleLauncher.RequestPveFinish (battleResultString, OnSuccess);
			}
		}

		/// <summary>
		/// Deserializes the server response and applies it to local player data: exp and SC,
		/// episode status, treasures and story rewards. The collected treasures go into
		/// appendResult for the result screen.
		/// </summary>
		private void ParseBattleResultJson (string json)
		{		
			appendResult = new AppendResult ();
			serverResult = JsonMapper.ToObject<ServerResult> (json);

			// With an error code, appendResult stays empty and player data is untouched; the
			// caller shows the error modal.
			if (serverResult.error != 0) {
				return;
			}

			// A response without player data becomes a disconnection exception.
			if (serverResult.player == null) {
				throw new NoranecoException (MasterText.Localize ("DISCONNECTED"), "Invalid Server Response", false);
			}

			GameDataManager.Instance.player.UpdateExp (serverResult.player.expAfter);
			GameDataManager.Instance.player.UpdateSc (serverResult.player.scAfter);

			// Episode status is updated only without retire or retry; state 2 counts as cleared,
			// and only then are the mission states stored.
			if (battleInfo.masterStoryEpisode != null && !selectedRetire && !selectedRetry) {
				StoryUtility.Instance.UpdateEpisodeStatus (battleInfo.masterStoryEpisode.id, serverResult.result.state == 2);
				if (serverResult.result.state == 2) {
					StoryUtility.Instance.UpdateEpisodeMissionStates (battleInfo.masterStoryEpisode.id, serverResult.player.questMissionStatus);
				}
			}

			//サーバーから受信したアイテムデータを格納しておく
			foreach (TreasureData data in serverResult.result.treasures) {
				// A non-zero item id takes precedence over the weapon id; entries skipped by
				// continue are never added to treasureList.
				AppendTreasureResult result = new AppendTreasureResult (data);
            
				//アイテムの場合
				if (data.masterItemId != 0) {
					// Only material and event items are supported; any other type is logged and
					// skipped.
					Master.Item.Element item = Master.Item.Get (data.masterItemId);
					switch (item.type) {
					case Master.Item.Type.Material:
						// Negative item ids are still listed, but with zero quantities and nothing
						// appended.
						if (data.masterItemId > 0) {
							result.appendQuantity = data.quantity;
							result.appendedQuantity = GameDataManager.Instance.player.AppendMaterial (data.masterItemId, data.quantity);
						}
						break;
                    
					case Master.Item.Type.Event:
						if (data.masterItemId > 0) {
							result.appendQuantity = data.quantity;
							result.appendedQuantity = GameDataManager.Instance.player.AppendItem (data.masterItemId, data.quantity);
						}
						break;
                    
					default:
						Debug.LogError ("Not support item. id : {0}, masterItemId : {1}", data.id, data.masterItemId);
						continue;
					}									
				}
            
				//武器にの場合
				else if (data.masterWeaponId != 0) {
					// Weapons are added locally only when presentId is 0; other entries are listed
					// with appendedQuantity 0.
					result.appendQuantity = data.quantity;

					if (data.presentId == 0) {
						result.appendedQuantity = GameDataManager.Instance.player.AppendWeaponByMasterWeaponId (data.id, data.masterWeaponId);
					}
				}

				//どちらかがあるはず
				else {
					// A treasure with neither id is logged and skipped.
					Debug.LogError ("Invalid treasure: masterItemId={0}, masterWeaponId={1}", data.masterItemId, data.masterWeaponId);
					continue;
				}
            
				appendResult.treasureList.Add (result);
			}

			//ストーリー報酬を保存しておく
			foreach (RewardData data in serverResult.result.rewards) {
            
				// Rewards with a non-zero presentId are not applied here.
				if (data.presentId == 0) {
					StoryRewardSet.Element storyReward = StoryRewardSet.Get (data.masterStoryRewardSetId);
					switch (storyReward.rewardType) {
					// HC and SC rewards add the reward set's quantity directly.
					case StoryRewardSet.RewardType.Hc:
						GameDataManager.Instance.player.hc.Add (storyReward.quantity);
						break;
                    
					case StoryRewardSet.RewardType.Sc:
						GameDataManager.Instance.player.sc.Add (storyReward.quantity);
						break;
                    
					case StoryRewardSet.RewardType.Character:
						// A character reward with an id first adds its weapon, when a weapon id is
						// present, using the master object's weapon id, then adds the character.
						// Without an id but with an item id, one material is added instead.
						if (data.id > 0) {
							if (data.weaponId > 0)
							{
								Master.Object.Element objectData = Master.Object.Get(storyReward.rewardId);
								GameDataManager.Instance.player.AppendWeaponByMasterWeaponId(data.weaponId, objectData.masterWeaponId);
							}
							GameDataManager.Instance.player.AppendCharacter(data.id, storyReward.rewardId, data.weaponId);
                        } else if (data.masterItemId > 0) {
							//マスターデータ未存在の場合、マテリアルに変更する
							GameDataManager.Instance.player.AppendMaterial (data.masterItemId, 1);
						}

						break;
                    
					case StoryRewardSet.RewardType.Weapon:
						// Weapon rewards need both a positive instance id and a positive reward
						// id.
						if (data.id > 0 && storyReward.rewardId > 0) {
							GameDataManager.Instance.player.AppendWeaponByMasterWeaponId (data.id, storyReward.rewardId);
						}
						break;
                    
					case StoryRewardSet.RewardType.Item:
						// Material items go to materials and every other item type to items, and
						// only with a positive id and quantity.
						Master.Item.Element item = Master.Item.Get (storyReward.rewardId);
						switch (item.type) {
						case Master.Item.Type.Material:
							if (storyReward.rewardId > 0 && storyReward.quantity > 0) {
								GameDataManager.Instance.player.AppendMaterial (storyReward.rewardId, storyReward.quantity);
							}
							break;
						default:
							if (storyReward.rewardId > 0 && storyReward.quantity > 0) {
								GameDataManager.Instance.player.AppendItem (storyReward.rewardId, storyReward.quantity);
							}
							break;
						}
						break;
					}
				}
			}
		}

		private void ShowBattleStats (bool didWin, string battleResult)
		{
			//低速になる演出なので入れません
		}

		/// <summary>
		/// Creates the tap effect target, hands the parsed result and appended treasures to the
		/// result controller and starts its score coroutine there.
		/// </summary>
		private void AddResultUIView ()
		{
			GameSceneManager.Instance.CreateTapEffectRenderTarget ();			

			resultController.SetResultData (serverResult, appendResult);

			resultController.StartCoroutine (resultController.ShowResultScore ());
		}

		/// <summary>
		/// Keeps a background for the transition, then frees battle assets unless the result screen
		/// is heading into a retry.
		/// </summary>
		public override IEnumerator OnExit ()
		{
			//シーンが変わるタイミングで背景をとっておく
			GameSceneManager.Instance.CreateTemporaryBackground ();

			//リザルト画面で戦闘に戻れるため、Destroyは遷移直前に行う
			if (resultController != null && resultController.IsGoingToRetryBattle) {
				// A retry keeps battle assets and only refreshes the asset manager.
				BattleAssetManager.RefreshInstance ();
			} else {
				// Only a loss clears battle assets here; a win already cleared them in
				// FinishBattleFlow.
				if (!status.DidWin) {
					AssetLoader.Clear (AssetLoader.AssetType.Battle);
					yield return null;
				}
				BattleAssetManager.DestroyInstance ();
				Jalsato.Service.Noraneco.Sound.SoundUtility.ReleaseAllCacheAndAssetBundles ();
			}
            
			System.GC.Collect ();
			yield return Resources.UnloadUnusedAssets ();
		}

		/// <summary>
		/// Undoes the battle entry setup: loading image, tap effect target, UI event execution off,
		/// and the common controllers preloaded again.
		/// </summary>
		public override IEnumerator OnAfterExit ()
		{
			GameSceneManager.Instance.StartLoadingUIImage ();
			GameSceneManager.Instance.CreateTapEffectRenderTarget ();
			SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;
			yield return UIUtility.PreloadCommonlyUsedControllers ();
		}

		/// <summary>
		/// Covers leaving mid-battle: stops BattleFlow and destroys the engine if DestroyBattle has
		/// not already released it.
		/// </summary>
		public override void Destroy ()
		{
			//途中で戦闘シーンが抜けた場合終了していないのでシーンを抜けたタイミングでDestroyする
			if (battleFlow != null) {
				GameSceneManager.Instance.StopCoroutine (battleFlow);
			}

			if (battleEngine != null) {
				battleEngine.Destroy ();
			}
            
			sceneViews.Clear ();

			base.Destroy ();
		}

		/// <summary>
		/// Stops BattleFlow, destroys the engine and nulls it so Destroy does not destroy it again,
		/// then turns time sync back on.
		/// </summary>
		public void DestroyBattle ()
		{
			//途中で戦闘のフローが抜ける場合があるのでここでも破棄する
			if (battleFlow != null) {
				GameSceneManager.Instance.StopCoroutine (battleFlow);
			}

			if (battleEngine != null) {
				//途中で全てからUIを表示できる状況が作られる場合があるのでゲームエンジンが存在する限りクリックさせない
				battleEngine.Destroy ();
				battleEngine = null;
			}
            
			NoranecoMain.Instance.IsTimeSync = true;
		}

		/*
		 * Event
		 */
		public void OnGameEvent (NoranecoPlugin.GameEventObject eventObject)
		{	
			// Every plugin game event goes to the performer along with the current deck index and
			// map object id.
			battlePerformer.Play (
				currentCharaDeckId,
				currentCharaMapObjectId,
				ref eventObject
			);
		}

		/// <summary>
		/// Per-battle counters kept in the static statistics field.
		/// </summary>
		public class BattleStatistics
		{
			public int SCCount;
			public int Morale;
			public int Time;
			public int Point;
			public int CommonTreasureCount;
			public int WeaponTreasureCount;
		}

		[System.Serializable]
		public class EvaluationData
		{

			public List<int> border;
			public List<int> bonus;
			public int score;
		}

		/// <summary>
		/// Player state before and after the battle from the server response; expAfter and scAfter
		/// are applied locally.
		/// </summary>
		[System.Serializable]
		public  class PlayerData
		{
			public int scBefore;
			public int scAfter;
			public int expBefore;
			public int expAfter;
			public int rankBefore;
			public int rankAfter;
			public bool helperHcBonus;
			/// <summary>
			/// Stored per episode when the battle counts as cleared.
			/// </summary>
			public int[] questMissionStatus;
            
			/// <summary>
			/// AlreadyNotGot shares value 0 with NotYet.
			/// </summary>
			public enum QuestMissionStatus : int
			{
				NotYet = 0,
				NewGet,
				AlreadyGot,
				// Not got: the result screen shows no star or clear icon for it.
				AlreadyNotGot = NotYet,
			}

		}

		[System.Serializable]
		public class KillObject
		{
			public int masterObjectId;
			public int level;
			public int point;
			public int count;
		}

		/// <summary>
		/// One treasure from the response; ParseBattleResultJson handles it as an item when
		/// masterItemId is non-zero, otherwise as a weapon.
		/// </summary>
		[System.Serializable]
		public class TreasureData
		{
			public int id;
			public int masterItemId;
			public int masterWeaponId;
			public int presentId;
			public int quantity;
			public bool isNew;
		}


		/// <summary>
		/// One story reward; only entries with presentId 0 are applied locally.
		/// </summary>
		[System.Serializable]
		public class RewardData
		{
			public int masterStoryRewardSetId;
			public int masterItemId;
			public int id;
			public int weaponId;
			public int presentId;
			public bool isNew;
		}

		[System.Serializable]
		public class GuildRankerOwner
		{
			public string name;
		}

		[System.Serializable]
		public class GuildRanker
		{
			public string name;
			public int memberCount;
			public int guildBattleScore;
			public int guildBattleRanking;
			public int lastWeekRanking;
			public int playStyle;
			public GuildRankerOwner owner;

			public GuildRanker ()
			{
				owner = new GuildRankerOwner ();
			}

			/// <summary>
			/// Copies another ranker but with the given rank, and gives the copy its own owner
			/// object; ranker.owner must not be null.
			/// </summary>
			public GuildRanker (GuildRanker ranker, int rank)
			{
				owner = new GuildRankerOwner ();
				name = ranker.name;
				memberCount = ranker.memberCount;
				guildBattleScore = ranker.guildBattleScore;
				guildBattleRanking = rank;
				lastWeekRanking = ranker.lastWeekRanking;
				playStyle = ranker.playStyle;
				owner.name = ranker.owner.name;
			}
		}

		/// <summary>
		/// state is compared with 2 to decide whether the episode counts as cleared.
		/// </summary>
		[System.Serializable]
		public class ResultData
		{
			public int state;
			public int sc;
			public int exp;
			public int time;
			public int timeBonus;
			public int deadCount;
			public int deadCountBonus;
			public bool isBoostedSc;
			public bool isBoostedExp;
			public bool isBoostedCharacterEnhanceMaterial;
			public bool isBoostedCharacterEvolveMaterial;
			public bool isBoostedWeaponEvolveMaterial;

			public int questLevel;
			public int score;
			public int totalScore;
			public int scoreBefore;

			public int guildScoreBefore;
			public int guildScoreAfter;

			public int guildRankingBefore;
			public int guildRankingAfter;

			public List<GuildRanker> guildRankingAroundBefore;
			public List<GuildRanker> guildRankingAroundAfter;

			public int inGuildRankingBefore;
			public int inGuildRankingAfter;
			public List<KillObject> killObjects;
			public List<TreasureData> treasures;
			public List<RewardData> rewards;

			/// <summary>
			/// The exp boost flag is not counted.
			/// </summary>
			public bool IsItemBoosted ()
			{
				return isBoostedSc || 
					   isBoostedCharacterEnhanceMaterial ||
					   isBoostedCharacterEvolveMaterial ||
					   isBoostedWeaponEvolveMaterial;
			}
		}

		/// <summary>
		/// A non-zero error means the other fields are not applied and the error modal is shown.
		/// </summary>
		[System.Serializable]
		public class ServerResult
		{
			public PlayerData player;
			public ResultData result;
			public int error;
		}
  
		/// <summary>
		/// appendQuantity is the server quantity; appendedQuantity is what the player-data append
		/// returned, or 0 when nothing was appended.
		/// </summary>
		public class AppendTreasureResult
		{
			public int masterItemId;
			public int masterWeaponId;
			public int appendQuantity;

			public int appendedQuantity;
			public bool isNew;
			public int presentId;

			public AppendTreasureResult (TreasureData data)
			{
				masterItemId = data.masterItemId;
				masterWeaponId = data.masterWeaponId;
				isNew = data.isNew;
				presentId = data.presentId;
			}
		}

		/// <summary>
		/// Rebuilt by ParseBattleResultJson on every successful response.
		/// </summary>
		public class AppendResult
		{
			public List<AppendTreasureResult> treasureList = new List<AppendTreasureResult>();
		}

		// Episode Clear Event
		private bool IsStoryPartType(int masterEpisodeId, StoryPart.StoryPartType partType)
		{
			// Tutorial stages never count as a story part; only this check uses the argument.
			if(TutorialManager.Instance.IsTutorialStage(masterEpisodeId))
			{
				return false;
			}

			// Follows episode, chapter, then part from battleInfo's episode, returning false at
			// the first missing record.
			StoryEpisode.Element masterEpisode = StoryEpisode.Get (battleInfo.masterStoryEpisode.id);
			if (masterEpisode == null) {
				return false;
			}
			StoryChapter.Element masterChapter = StoryChapter.Get (masterEpisode.masterStoryChapterId);
			if (masterChapter == null) {
				return false;
			}
			StoryPart.Element masterPart = StoryPart.Get (masterChapter.masterStoryPartId);
			if (masterPart == null) {
				return false;
			}

			return masterPart.type == (int)partType;
		}
		/// <summary>
		/// Same lookup chain as IsStoryPartType, but the part type is checked with
		/// EventQuestController.
		/// </summary>
		private bool IsEventQuest(int masterEpisodeId)
		{
			if(TutorialManager.Instance.IsTutorialStage(masterEpisodeId))
			{
				return false;
			}

			StoryEpisode.Element masterEpisode = StoryEpisode.Get (battleInfo.masterStoryEpisode.id);
			if (masterEpisode == null) {
				return false;
			}
			StoryChapter.Element masterChapter = StoryChapter.Get (masterEpisode.masterStoryChapterId);
			if (masterChapter == null) {
				return false;
			}
			StoryPart.Element masterPart = StoryPart.Get (masterChapter.masterStoryPartId);
			if (masterPart == null) {
				return false;
			}

			return EventQuestController.IsEventQuestType (masterPart.type);
		}
		/// <summary>
		/// Same lookup chain without the tutorial check, testing for the dedication story part
		/// type.
		/// </summary>
		private bool IsCharacterQuestStage(int masterEpisodeId)
		{
			StoryEpisode.Element masterEpisode = StoryEpisode.Get (battleInfo.masterStoryEpisode.id);
			if (masterEpisode == null) {
				return false;
			}
			StoryChapter.Element masterChapter = StoryChapter.Get (masterEpisode.masterStoryChapterId);
			if (masterChapter == null) {
				return false;
			}
			StoryPart.Element masterPart = StoryPart.Get (masterChapter.masterStoryPartId);
			if (masterPart == null) {
				return false;
			}

			return (masterPart.type == (int)StoryPart.StoryPartType.DedicationStory);
		}

		/// <summary>
		/// For winning expedition battles without a server error: queues a rewards event listing
		/// every reward set id, or a chapter clear event when there are no rewards.
		/// </summary>
		private void RegisterExpeditonStageClearEvent (ServerResult serverResult)
		{
			if (serverResult == null || serverResult.error != 0) {
				return;
			}
			if (! status.DidWin) {
				return;
			}
			if (battleInfo.battleMode != BattleInfo.BattleMode.Expedition) {
				return;
			}

			if (serverResult.result.rewards.Count > 0) {
				int[] ids = new int[serverResult.result.rewards.Count];
				for (int i = 0; i < serverResult.result.rewards.Count; ++i) {
					ids [i] = serverResult.result.rewards [i].masterStoryRewardSetId;
				}
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new ExpeditionRewardsEvent ((int)SceneType.TownSquare, battleInfo.masterStoryEpisode.id, battleInfo.masterStoryEpisode.masterStoryRewardId, ids));
			} else {
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new ExpeditionChapterClearEvent ((int)SceneType.TownSquare, battleInfo.masterStoryEpisode.id));
			}
		}
		/// <summary>
		/// Queues one reward event per reward set for winning non-expedition battles; the localized
		/// episode title is shared by all of them.
		/// </summary>
		private void RegisterStoryRewardsEvent (ServerResult serverResult, SceneType sceneType)
		{
			if (serverResult == null || serverResult.error != 0 ||
				serverResult.result.rewards.Count <= 0) {
				return;
			}

			if (! status.DidWin) {
				return;
			}
			if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition) {
				return;
			}

			for (int i = 0; i < serverResult.result.rewards.Count; ++i) {
				string storyName = MasterText.Localize (battleInfo.masterStoryEpisode.episodeTitle);
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new StoryRewardsEvent ((int)sceneType, storyName, serverResult.result.rewards [i].masterStoryRewardSetId), -1);
			}
		}
		/// <summary>
		/// Queues the chapter clear event only on the first clear of an episode whose end field is
		/// 1.
		/// </summary>
		private void RegisterStoryChapterClearEvent ()
		{
			if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition
				|| serverResult.error != 0) {
				return;
			}
			if (! status.DidWin) {
				return;
			}

			StoryEpisode.Element masterEpisode = StoryEpisode.Get (battleInfo.masterStoryEpisode.id);
			if (firstTimeClear && masterEpisode.end == 1) {
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new StoryChapterClearEvent ((int)SceneType.TownSquare, masterEpisode.masterStoryChapterId), -1);
			}
		}
		/// <summary>
		/// Queues the episode clear event only when story is not skipped and the story collection
		/// contains a map-event dialogue.
		/// </summary>
		private void RegisterStoryMapEvent ()
		{
			if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition 
				|| serverResult.error != 0) {
				return;
			}

			if (!status.DidWin) {
				return;
			}

			if (battleInfo.skipStory) {
				return;
			}

			if (battleInfo.hasStoryCollection && battleInfo.GetStoryCollection ().ContainsDialogue (StoryCommands.DialogueType.MapEvent)) {
				StoryCollection sc = battleInfo.GetStoryCollection ();
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new StoryEpisodeClearEvent ((int)SceneType.TownSquare, sc, firstTimeClear));
			}			
		}
		/// <summary>
		/// Part clear needs a first clear and end set to 1 on both the episode and the chapter. The
		/// new-difficulty event is added only if player story data has the part named by
		/// nextDifficulty.
		/// </summary>
		private void RegisterStoryPartClearEvent ()
		{
			if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition
				|| serverResult.error != 0) {
				return;
			}

			if (! status.DidWin) {
				return;
			}

			StoryEpisode.Element masterEpisode = StoryEpisode.Get (battleInfo.masterStoryEpisode.id);
			StoryChapter.Element masterChapter = StoryChapter.Get (masterEpisode.masterStoryChapterId);
			StoryPart.Element masterPart = StoryPart.Get (masterChapter.masterStoryPartId);
			if (firstTimeClear && masterEpisode.end == 1 && masterChapter.end == 1) {
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new StoryPartClearEvent (masterPart, (int)SceneType.TownSquare));

				// 次の難易度を開放
				Part part = StoryUtility.Instance.GetPartDataById (masterPart.nextDifficulty);
				if (part != null) {
					SingletonMonoBehaviour<UIEventManager>.Instance.Add (new StoryNewDifficultyOpenEvent ((int)SceneType.TownSquare));
				}

				// Three specific part ids each send their own ads conversion id.
				if (masterPart.id == 10001) {
					Ads.Send (Ads.CVID.SECTION_1_CLEAR);
				} else if (masterPart.id == 10002) {
					Ads.Send (Ads.CVID.SECTION_2_CLEAR);
				} else if (masterPart.id == 10003) {
					Ads.Send (Ads.CVID.SECTION_3_CLEAR);
				}
			}
		}
		/// <summary>
		/// Fires on the first clear of a chapter's last episode, for chapters without an origin
		/// chapter, when StoryUtility has no next chapter.
		/// </summary>
		private void RegisterLatestStoryEpisodeClearEvent ()
		{
			if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition
				|| serverResult.error != 0) {
				return;
			}
			if (! status.DidWin) {
				return;
			}

			StoryEpisode.Element masterEpisode = StoryEpisode.Get (battleInfo.masterStoryEpisode.id);
			StoryChapter.Element masterChapter = StoryChapter.Get (masterEpisode.masterStoryChapterId);

			if (firstTimeClear && masterEpisode.end == 1 && masterChapter.originChapterId == 0) {
				Chapter chapterData = StoryUtility.Instance.GetNextChapter (masterEpisode.masterStoryChapterId);
				if (chapterData == null) {
					SingletonMonoBehaviour<UIEventManager>.Instance.Add (new StoryLatestEpisodeClearEvent ((int)SceneType.TownSquare));
				}
			}
		}
		/// <summary>
		/// Shows the review reminder once: on the first clear of the episode from the parameter
		/// (default 0) while the tip is still due, and marks the tip as progressed.
		/// </summary>
		private void RegisterReviewReminderEvent ()
		{
			if (! status.DidWin) {
				return;
			}
			if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition) {
				return;
			}

			int reminderReviewEpisodeId = MasterParameter.GetValue<int>("show_store_review_episode", 0);

			bool isShownReminder = firstTimeClear && battleInfo.masterStoryEpisode.id == reminderReviewEpisodeId
										&& TutorialManager.Instance.ShouldShowTips(TutorialManager.TIPS_ID_REVIEW_REMINDER);
			if (isShownReminder) {
				TutorialManager.Instance.DoProgressAdvancedTutorial(TutorialManager.TIPS_ID_REVIEW_REMINDER);
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new ReviewReminderEvent ((int)SceneType.TownSquare));
			}
		}

		/// <summary>
		/// Advances and starts the extension tutorial after a win without a server error.
		/// </summary>
		private void RegisterExtentionTutorialEvent ()
		{
			if (!status.DidWin || serverResult.error != 0) {
				return;
			}
			TutorialManager.Instance.SetNextProgress();
			TutorialManager.Instance.GoTutorial();
		}

		/// <summary>
		/// Queues the expedition part clear event when the cleared stage's chapter has end set to
		/// 1.
		/// </summary>
		private void RegisterExpeditionPartClearEvent ()
		{
			if (battleInfo.battleMode != BattleInfo.BattleMode.Expedition
				|| serverResult.error != 0) {
				return;
			}
			if (! status.DidWin) {
				return;
			}

			Chapter currentStageChapter;
			Part currentStagePart;
			Part nextStagePart;
			GetExpeditionPart (battleInfo.masterStoryEpisode.id, out currentStageChapter, out currentStagePart, out nextStagePart);

			if (currentStageChapter != null && currentStageChapter.masterStoryChapter.end == 1) {
				SingletonMonoBehaviour<UIEventManager>.Instance.Add (new ExpeditionPartClearEvent (currentStagePart, (int)SceneType.TownSquare));
			}
		}
		/// <summary>
		/// Finds the part and chapter whose first episode matches episodeId in the player's
		/// expedition data, then the part whose from equals that part's id. All outputs stay null
		/// when nothing matches.
		/// </summary>
		private void GetExpeditionPart (int episodeId, out Chapter currentChapter, out Part currentPart, out Part nextPart)
		{
			currentChapter = null;
			currentPart = null;
			nextPart = null;

			GameData.Expedition expedition = GameDataManager.Instance.player.expedition;
			foreach (Part part in expedition.parts.Values) {
				foreach (Chapter chapter in part.chapters) {
					// Each chapter needs at least one episode. The break only leaves the chapter
					// loop, so the remaining parts are still scanned and a later match replaces an
					// earlier one.
					if (episodeId == chapter.episodes [0].masterStoryEpisode.id) {
						currentPart = part;
						currentChapter = chapter;
						break;
					}
				}
			}
			if (currentPart != null) {
				foreach (Part part in expedition.parts.Values) {
					if (part.masterStoryPart.from == currentPart.masterStoryPart.id) {
						nextPart = part;
						break;
					}
				}
			}
		}

		/*
		 * Achievement関連
		 */
		private void ReportAchievement (string id, IAchievement[] achives, int currentRank, int requiredRank)
		{
			// Any entry with the same id that is marked completed blocks the report.
			bool alreadyCompleted = false;
			for (int i = 0; i < achives.Length; i++) {
				if (achives [i].id == id && achives [i].completed) {
					alreadyCompleted = true;
				}
			}

			// Reports 100 percent progress once the rank reaches the requirement; the report
			// callback ignores the outcome.
			if (!alreadyCompleted && currentRank >= requiredRank) {
				Social.ReportProgress (id, 100, delegate(bool success) {
				});
			}
		}

		/// <summary>
		/// Runs only for an authenticated local user and a response with player data; it loads the
		/// achievement list and checks every rank threshold against rankAfter.
		/// </summary>
		private void ReportRankupAchievement (ServerResult resultData)
		{
			if (resultData == null || resultData.player == null || !Social.localUser.authenticated) {
				return;
			}

			// With rankAfter 12, only the rank 5 and rank 10 achievements are reported, and only
			// if they are not already completed.
			Social.LoadAchievements (delegate(IAchievement[] achives) {
				ReportAchievement ("YOUR_ACHIEVEMENT_ID_RANK_5", achives, resultData.player.rankAfter, 5);
				ReportAchievement ("YOUR_ACHIEVEMENT_ID_RANK_10", achives, resultData.player.rankAfter, 10);
				ReportAchievement ("YOUR_ACHIEVEMENT_ID_RANK_30", achives, resultData.player.rankAfter, 30);
				ReportAchievement ("YOUR_ACHIEVEMENT_ID_RANK_75", achives, resultData.player.rankAfter, 75);
				ReportAchievement ("YOUR_ACHIEVEMENT_ID_RANK_100", achives, resultData.player.rankAfter, 100);
			});
		}
	}
}
