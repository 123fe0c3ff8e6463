/*
 * Pre-battle formation scene: a caller creates it, stores the BattleInfo with Setup, and fades to
 * it. OnBeforeEnter loads the player's weapons and characters, waits for both, builds the helper
 * list and deck controllers and the camera-backed background, then opens the helper list. SetState
 * swaps between the helper list and the deck view, each time rewiring that controller's callbacks
 * and the back action. The deck's battle button runs GoBattle, which ends in either the battle
 * scene or the before-battle story.
 */
using System.Collections;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 編成シーン(バトル前)
	/// </summary>
	public class SelectDeckScene : BaseScene<SelectDeckScene.State>
	{
		public enum State
		{
			Initializing,	// 初期化中
			HelperList,		// ヘルパーハンター選択中
			CharacterDeck,	// キャラクターデッキ編成中
			WeaponList,		// 武器の情報を表示中
			CharacterList,	// キャラクターの情報を表示中
		}

		/// <summary>
		/// Created by SetupWorldView, possibly replaced by the detail camera setup through ref, and
		/// destroyed in OnAfterExit.
		/// </summary>
		private Camera cameraUI;	// UI用のカメラ

		private BattleInfo battleInfo;	// バトル情報

		private BattleDeckSelectController battleDeckSelectController;
		private HelperListController helperListController;

		protected SelectDeckScene() : base(SceneType.SelectDeck)
		{

		}

		public static SelectDeckScene Create()
		{
			return new SelectDeckScene();
		}

		public void Setup(BattleInfo info)
		{
			battleInfo = info;
		}

		public override IEnumerator OnBeforeEnter()
		{
			yield return base.OnBeforeEnter();

			UIUtility.LoadSceneBGM(sceneType);

			GameDataManager.Instance.player.LoadWeapons();
			GameDataManager.Instance.player.LoadCharacters();

			// Polls once per frame until both loads report done, with no timeout.
			while (!GameDataManager.Instance.player.isLoadedWeapons || !GameDataManager.Instance.player.isLoadedCharacters) {
				yield return null;
			}

			SetCommonFrame();

			InitViewController(ref helperListController, "helperList", UICanvasSortOrder.BattleHelperList, true);
			InitViewController(ref battleDeckSelectController, "battleDeckSelect", UICanvasSortOrder.EventQuest, false);

			SetupWorldView();

			// Must come after both InitViewController calls, since SetState uses both controllers.
			SetState(State.HelperList);
		}

		private IEnumerator GoBattle()
		{
			// On the skip path the communication indicator is not stopped here; the story path
			// stops it once the collection has been read.
			GameSceneManager.Instance.PlayUnderCommunication(true);
			if (battleInfo.skipStory || battleInfo.isDebugMode || DebugSettingData.instance.skipStoryboard) {
				GoToBattle();

			} else {
				// Waits only when a story collection exists and is still loading; without one it
				// goes straight on, and GetStoryCollection may then give null.
				while (battleInfo.hasStoryCollection && !battleInfo.isStoryCollectionReady) {
					yield return null;
				}

				StoryCollection storyCollection = battleInfo.GetStoryCollection();

				GameSceneManager.Instance.StopUnderCommunication();
				// The before-battle skit plays only if the collection contains BeforeBattle
				// dialogue; otherwise the battle starts directly.
				if (storyCollection != null && storyCollection.ContainsDialogue(StoryCommands.DialogueType.BeforeBattle)) {
					PlayStartSkit();
				} else {
					GoToBattle();
				}
			}
		}

		public override IEnumerator OnEnter()
		{
			UIUtility.PlaySceneBGM(sceneType);

			UIEventManager.Instance.shouldExecute = true;

			yield return base.OnEnter();
		}

		public override IEnumerator OnExit()
		{
			UIEventManager.Instance.shouldExecute = false;
			yield break;
		}

		public override IEnumerator OnAfterExit()
		{
			ClearView();

			if (cameraUI != null) {
				UnityEngine.Object.Destroy(cameraUI.gameObject);
			}

			yield return base.OnAfterExit();
		}

		private void ClearView()
		{
			if (helperListController != null) {
				helperListController.gameObject.SetActive(false);
			}
			if (battleDeckSelectController != null) {
				battleDeckSelectController.gameObject.SetActive(false);
			}
		}

		private void ChangeToPreviousScene()
		{
			// Reads prevSceneType from the current scene: QuestScene gets battleInfo back,
			// EventQuest and CharacterDeck get none, and every other type returns home.
			switch (GameSceneManager.Instance.currentScene.prevSceneType) {
			case SceneType.QuestScene:
				SceneChangeUtility.ChangeQuestMapScene(battleInfo, true);
				break;
			case SceneType.EventQuest:
				SceneChangeUtility.ChangeEventQuestScene(true);
				break;
			case SceneType.CharacterDeck:
				SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterUpgradeList);
				break;
			default:
				SceneChangeUtility.ChangeHomeScene(false, HomeScene.InitState.Initialize);
				break;
			}
		}

		private void SetState(State state)
		{
			this.state = state;

			switch (state) {
			case State.HelperList:
				ClearView();
				commonFrameController.SetBattleDeckEditMode();
				helperListController.gameObject.SetActive(true);
				// The first callback advances to the deck view. The second opens a helper's
				// detail, whose open action switches to the detail camera and hides the list, and
				// whose close action rebuilds the world view and shows the list again.
				helperListController.Init(battleInfo, (() => {
					SetState(State.CharacterDeck);
					}), ((helper) => {
						UIUtility.ShowHelperDetail(helper, () => {
							UIUtility.SetupCharaDetailCamera(ref cameraUI);
							helperListController.gameObject.SetActive(false);
						}, () => {
							SetupWorldView();
							helperListController.gameObject.SetActive(true);
						});
					}));
				// From the helper list, back leaves the scene through ChangeToPreviousScene.
				RegisterOnBack(ChangeToPreviousScene);
				break;
			case State.CharacterDeck:
				ClearView();
				commonFrameController.SetBattleDeckSelectMode();
				battleDeckSelectController.gameObject.SetActive(true);
				battleDeckSelectController.goBattle.button.onUpAction = () => {
					// The button is disabled before GoBattle starts, so the transition is started
					// from a single press.
					battleDeckSelectController.goBattle.Disable(true);
					GameSceneManager.Instance.StartCoroutine(GoBattle());
				};
				// Four detail callbacks follow the helper-list pattern: character, owned weapon,
				// helper, and a weapon shown by master id, level and skill level.
				battleDeckSelectController.Init(battleInfo, ((chara) => {
					UIUtility.ShowCharaDetail(chara, () => {
						UIUtility.SetupCharaDetailCamera(ref cameraUI);
						battleDeckSelectController.gameObject.SetActive(false);
					}, () => {
						SetupWorldView();
						battleDeckSelectController.gameObject.SetActive(true);
					});
				}), ((weapon) => {
					UIUtility.ShowWeaponDetail(weapon, () => {
						UIUtility.SetupCharaDetailCamera(ref cameraUI);
						battleDeckSelectController.gameObject.SetActive(false);
					}, () => {
						SetupWorldView();
						battleDeckSelectController.gameObject.SetActive(true);
					});
				}), ((helper) => {
					UIUtility.ShowHelperDetail(helper, () => {
						UIUtility.SetupCharaDetailCamera(ref cameraUI);
						battleDeckSelectController.gameObject.SetActive(false);
					}, () => {
						SetupWorldView();
						battleDeckSelectController.gameObject.SetActive(true);
					});
				}), ((weapon) => {
					UIUtility.ShowWeaponDetail(weapon.masterWeaponId, weapon.level, weapon.skillLevel, () => {
						UIUtility.SetupCharaDetailCamera(ref cameraUI);
						battleDeckSelectController.gameObject.SetActive(false);
					}, () => {
						SetupWorldView();
						battleDeckSelectController.gameObject.SetActive(true);
					});
				}));
				// Back from the deck view returns to the helper list rather than leaving the
				// scene.
				RegisterOnBack(() => SetState(State.HelperList));
				break;
			}
		}

		private void SetupWorldView()
		{
			// The camera is built only once; later calls, such as after a detail view closes, only
			// reapply the background settings.
			if (cameraUI == null) {
				GameObject go = new GameObject("CameraUI");
				cameraUI = go.AddComponent<Camera>();
				cameraUI.transform.SetParent(UIManager.instance.Container, false);
				cameraUI.cullingMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("UI"));
				cameraUI.backgroundColor = Color.black;
			}

			TemporaryBackgroundController background = GameSceneManager.Instance.GetTemporaryBackground();
			background.gameObject.SetActive(true);
			// The background shows a capture of the home scene, drawn through cameraUI at sort
			// order 600 and plane distance 1000.
			background.SetBackground(Home3DManager.Instance.GetCaptureHome());
			background.canvas.renderMode = RenderMode.ScreenSpaceCamera;
			background.canvas.sortingOrder = 600;
			background.canvas.worldCamera = cameraUI;
			background.canvas.planeDistance = 1000;
		}

		private void GoToBattle()
		{
			SceneChangeUtility.ChangeBattleScene(battleInfo, true);
		}

		private void PlayStartSkit()
		{
			SceneChangeUtility.ChangeStoryBoardScene(battleInfo, true, true);
		}
	}
}
