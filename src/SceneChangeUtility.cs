/*
 * Static helpers that move the game from one scene to another: each Change method builds the
 * target scene through its Create factory, passes it any setup data, and hands it to
 * GameSceneManager.Instance.Fade, mostly with the shared 0.2 s interval. ChangeScene maps a
 * SceneType back to these methods. The guild, event and expedition methods call ChangeScene to
 * reload the current scene while their function is still locked. The static entryParam field keeps
 * the last gacha id or deck state so that ChangeScene can reopen those scenes with it.
 */
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// シーン遷移をする時に補助的な機能を提供するクラス
	/// </summary>
	public static class SceneChangeUtility
	{
		/// <summary>
		/// Fade length passed to the Fade calls here, except the opening performance, which uses 0,
		/// and the title-in scene, which passes the same 0.2 as a literal.
		/// </summary>
		private const float FADE_INTERVAL = 0.2f;
		/// <summary>
		/// Written by ChangeCharacterDeckScene (the state cast to int) and by ChangeGachaScene (the
		/// initial gacha id), and read back by ChangeScene for both, so it holds whichever of the
		/// two calls stored last.
		/// </summary>
		private static int entryParam;
		/// <summary>
		/// Scenes that ShouldFade treats as one background group; the list is created lazily on its
		/// first call.
		/// </summary>
		private static List<SceneType> homeBgGroup;

		/// <summary>
		/// ギルドへの遷移を行う
		/// </summary>
		/// <param name="forceFade"></param>
		public static void ChangeGuildScene(bool forceFade = false)
		{
			// ギルドがアンロックされていない場合はホームを再ロードして抜ける
			if (!TutorialManager.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Guild)) {
				// Reloads the current scene (home if it is the guild) instead of opening the guild;
				// currentScene must not be null here, unlike the null check below.
				SceneType reloadType = GameSceneManager.Instance.currentScene.sceneType;
				// Mapping Guild to Home matters: ChangeScene(Guild) would call ChangeGuildScene
				// again, which is still locked, and the two would recurse without end.
				ChangeScene(reloadType == SceneType.Guild ? SceneType.Home : reloadType, true);
				return;
			}
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			IBaseScene nextScene = GuildScene.Create();
			// 遷移前と遷移先のシーンの背景が違うならフェードの強度を上げる
			if (gs.currentScene == null) {
				// With no current scene there is nothing to compare backgrounds against, so the
				// fade is always forced.
				forceFade = true;
			} else {
				// A caller's true is kept; otherwise ShouldFade decides, e.g. Guild to Home gives
				// true and Home to CharacterDeck gives false.
				forceFade = forceFade ? forceFade : ShouldFade(gs.currentScene.sceneType, nextScene.sceneType);
			}
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		public static void ChangeTitleScene(bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			IBaseScene nextScene = TitleScene.Create();
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		public static void ChangeHomeScene(bool forceFade = false, HomeScene.InitState initState = HomeScene.InitState.Initialize)
		{
			// When the expedition tutorial is due, its event is queued before the home scene is
			// built, so it is already waiting in UIEventManager when the fade starts.
			if (TutorialManager.Instance.IsIntroduceExpeditionTutorial()) {
				UIEventManager.Instance.Add(new Tutorial1600Event(2), -1);
			}
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			HomeScene nextScene = HomeScene.Create();
			// initState defaults to Initialize, and ChangeScene always passes Initialize.
			nextScene.SetInitState(initState);
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// ストーリーパートへの遷移を行う
		/// </summary>
		/// <param name="info">情報</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeStoryBoardScene(BattleInfo info, bool beforeBattle, bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			StoryBoardScene nextScene = StoryBoardScene.Create();
			// beforeBattle becomes StoryBoardScene's start-skit flag: true plays the before-battle
			// dialogue and starts the battle at the end, false plays the after-battle dialogue.
			nextScene.Setup(info, beforeBattle);
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// キャラクターデッキシーンへの遷移を行う
		/// </summary>
		/// <param name="state">シーンに遷移するとき何の状態かを示す</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeCharacterDeckScene(CharacterDeckScene.State state, bool forceFade = false)
		{
			// Stored so that ChangeScene(SceneType.CharacterDeck) can reopen the deck in this same
			// state.
			entryParam = (int)state;
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			CharacterDeckScene nextScene = CharacterDeckScene.Create();
			nextScene.Setup(state);
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// バトル前の編成シーンへの遷移を行う
		/// </summary>
		/// <param name="info">情報</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeSelectDeckScene(BattleInfo info, bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			SelectDeckScene nextScene = SelectDeckScene.Create();
			nextScene.Setup(info);
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// バトルへの遷移を行う
		/// </summary>
		/// <param name="info">情報</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeBattleScene(BattleInfo info, bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			BattleScene nextScene = BattleScene.Create(info);
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// ガチャへの遷移を行う
		/// </summary>
		/// <param name="state">初期状態（restartにも使う）</param>
		/// <param name="initialMasterGachaId">初期表示するガチャのID</param>
		/// <param name="forceFade"></param>
		public static void ChangeGachaScene(GachaScene.State state, int initialMasterGachaId = -1, bool forceFade = false)
		{
			// Stored for ChangeScene(SceneType.Gacha); the default -1 is stored as well.
			entryParam = initialMasterGachaId;
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			GachaScene nextScene = GachaScene.Create();
			// The id is handed to the scene twice, through Setup and through
			// SetInitialMasterGachaId.
			nextScene.Setup(state, initialMasterGachaId);
			nextScene.SetInitialMasterGachaId(initialMasterGachaId);
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// イベントへの遷移を行う
		/// </summary>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeEventQuestScene(bool forceFade = false)
		{
			// Delegates with null info, so the event scene is created without an episode Setup.
			SceneChangeUtility.ChangeEventQuestScene(null, forceFade);
		}

		/// <summary>
		/// イベントへの遷移を行う
		/// </summary>
		/// <param name="info">情報</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeEventQuestScene(BattleInfo info, bool forceFade = false)
		{
			// イベントがアンロックされていない場合はホームを再ロードして抜ける
			if (!TutorialManager.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Event)) {
				// Not unlocked: reload the current scene (home if it is the event scene) with a
				// forced fade and leave.
				SceneType reloadType = GameSceneManager.Instance.currentScene.sceneType;
				// As with the guild, EventQuest is mapped to Home so that ChangeScene cannot
				// re-enter this locked path.
				ChangeScene(reloadType == SceneType.EventQuest ? SceneType.Home : reloadType, true);
				return;
			}
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			EventQuestScene nextScene = EventQuestScene.Create();
			// Setup runs only when both info and its episode exist; otherwise the scene opens with
			// no episode id.
			if (info != null && info.masterStoryEpisode != null) {
				nextScene.Setup(info.masterStoryEpisode.id);
			}
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>背景のフェードをかけるかどうか</summary>
		private static bool ShouldFade(SceneType current, SceneType next)
		{
			if (homeBgGroup == null) {
				homeBgGroup = new List<SceneType> {
					SceneType.Home,
					SceneType.CharacterDeck
				};
			}
			// True only when leaving a scene outside the group for one inside it: Guild to Home is
			// true, while Home to CharacterDeck and Home to Guild are false.
			return !homeBgGroup.Contains(current) && homeBgGroup.Contains(next);
		}

		/// <summary>
		/// ストーリーモードへの遷移を行う
		/// </summary>
		/// <param name="info">情報</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeQuestMapScene(BattleInfo info, bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			QuestMapScene nextScene = QuestMapScene.Create();
			// A null info and an info with a null episode both reach SetupStoryMode(null).
			if (info != null && info.masterStoryEpisode != null) {
				nextScene.SetupStoryMode(info.masterStoryEpisode);
			} else {
				nextScene.SetupStoryMode(null);
			}
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// ストーリーモードへの遷移を行う
		/// </summary>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeQuestMapScene(bool forceFade = false)
		{
			ChangeQuestMapScene(null, forceFade);
		}

		/// <summary>
		/// エクスペディションへの遷移を行う
		/// </summary>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeExpeditionScene(bool forceFade = false)
		{
			ChangeExpeditionScene(null, forceFade);
		}

		/// <summary>
		/// エクスペディションへの遷移を行う
		/// </summary>
		/// <param name="info">情報</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeExpeditionScene(BattleInfo info, bool forceFade = false)
		{
			// エクスペディションがアンロックされていない場合はホームを再ロードして抜ける
			if (!TutorialManager.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Expedition)) {
				// Unlike the guild and event paths, the current scene type goes to ChangeScene
				// unchanged, with a forced fade.
				ChangeScene(GameSceneManager.Instance.currentScene.sceneType, true);
				return;
			}
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			QuestMapScene nextScene = QuestMapScene.Create();
			if (info != null) {
				// With info present, its episode is passed as is, even when null, and the
				// expedition tips are not considered.
				nextScene.SetupExpeditionMode(info.masterStoryEpisode);
			} else {
				// Tips are queued only when the expedition opens without battle info and
				// ShouldShowTips allows it.
				if (TutorialManager.Instance.ShouldShowTips(TutorialManager.TIPS_ID_EXPEDITON)) {
					UIEventManager.Instance.Add(new TutorialTipsEvent(2048, TutorialManager.TIPS_ID_EXPEDITON, false), -1);
				}
				nextScene.SetupExpeditionMode(null);
			}
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		public static void ChangeExPerformanceScene()
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			OpeningPerformanceScene nextScene = OpeningPerformanceScene.Create();
			// シーン遷移
			gs.Fade(nextScene, 0f);
		}

		/// <summary>
		/// ギルドバトルホーム画面への遷移を行う
		/// </summary>
		/// <param name="afterBattle">戦闘完了後はtrue</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeGuildBattleHomeScene(bool afterBattle, bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			GuildBattleHomeScene nextScene = GuildBattleHomeScene.Create();
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// タイトルインへの遷移を行う
		/// </summary>
		public static void ChangeTitleInScene()
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			TitleInScene nextScene = TitleInScene.Create();
			// シーン遷移
			gs.Fade(nextScene, 0.2f);
		}

		/// <summary>
		/// ショップへの遷移を行う 
		/// </summary>
		/// <param name="mode">ショップのモード</param>
		/// <param name="forceFade">強制フェード</param>
		public static void ChangeShopScene(Shop.Mode mode, bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			ShopScene nextScene = ShopScene.Create();
			// Setup builds the Shop model that the scene then updates each frame.
			nextScene.Setup(mode);
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// アセット確認画面への遷移
		/// </summary>
		/// <param name="forceFade"></param>
		public static void ChangeAssetDownloadScene(bool forceFade = false)
		{
			GameSceneManager gs = GameSceneManager.Instance;
			// 遷移先のシーンを作成
			AssetDownloadScene nextScene = AssetDownloadScene.Create();
			// シーン遷移
			gs.Fade(nextScene, FADE_INTERVAL, forceFade);
		}

		/// <summary>
		/// シーン種別を受け取って遷移を行う
		/// </summary>
		/// <param name="type">シーン種別</param>
		/// <param name="forceFade"></param>
		public static void ChangeScene(SceneType type, bool forceFade = true)
		{
			// ChangeScene defaults to a forced fade, unlike the individual methods; types without
			// a case, such as SelectDeck or Shop, fall back to Home.
			switch (type) {
			case SceneType.Home:
				ChangeHomeScene(forceFade, HomeScene.InitState.Initialize);
				break;
			case SceneType.Guild:
				ChangeGuildScene(forceFade);
				break;
			case SceneType.GuildBattleHome:
				ChangeGuildBattleHomeScene(false, forceFade);
				break;
			case SceneType.EventQuest:
				ChangeEventQuestScene(forceFade);
				break;
			case SceneType.QuestScene:
				ChangeQuestMapScene(forceFade);
				break;
			case SceneType.Gacha:
				// Reopens the gacha in its Gacha state with the id last stored in entryParam.
				ChangeGachaScene(GachaScene.State.Gacha, entryParam, forceFade);
				break;
			case SceneType.CharacterDeck:
				// entryParam is cast back to CharacterDeckScene.State; it holds the value from the
				// latest ChangeCharacterDeckScene or ChangeGachaScene call.
				ChangeCharacterDeckScene((CharacterDeckScene.State)entryParam, forceFade);
				break;
			default:
				ChangeHomeScene(forceFade, HomeScene.InitState.Initialize);
				break;
			}
		}
	}
}
