/*
 * Runs the character and equipment management scene as a state machine over many full-screen
 * views. ExecuteInAdvance starts asset and player data loads, and OnBeforeEnter waits for them,
 * builds an extra UI camera and the captured home background, then enters the state given to
 * Setup, which is the deck editor by default. Each change goes through SetState and ChangeState to
 * a Show method that hides the views, creates its controller on first use, and wires callbacks
 * that choose the next state. Screens pass data through controller fields, such as a list's
 * selected weapon read by the upgrade screen, and scene fields keep the pre-upgrade values for the
 * compose effect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {

	/// <summary>キャラクター編成シーン</summary>
	public class CharacterDeckScene : BaseScene<CharacterDeckScene.State> {

		/// <summary>シーンの状態</summary>
		public enum State {
			/// <summary>
			/// Every value except Initializing has a case in ChangeState; Initializing falls to the
			/// default branch there, which only logs an error.
			/// </summary>
			Initializing,			//初期化中

			CharacterDeck,			//現在の編成画面
			CharacterList,			//キャラクター一覧画面
			WeaponList,				//装備変更画面

			CharacterUpgradeList,	//キャラクター強化一覧
			CharacterUpgrade,		//キャラクター強化

			CharacterEvolve,		//キャラクター進化
            CharacterAwake,			//キャラクター限界突破

			WeaponUpgradeList,		//装備強化一覧
			WeaponUpgradeMain,		//装備強化

			WeaponEvolveList,		//装備進化一覧
			WeaponEvolveMain,		//装備進化

			/// <summary>
			/// Transitional state: entering it clears the compose materials, refreshes the select
			/// view and moves straight on to WeaponEvolveMain.
			/// </summary>
			WeaponUpgradeEvolveWeaponEffect, //装備強化・進化演出中

			WeaponSellList,			//装備売却一覧
		}

		/// <summary>
		/// Extra camera created in OnBeforeEnter under the UI container and destroyed in
		/// OnAfterExit; the camera helpers move it to preset home positions, and the detail screens
		/// reconfigure it through a ref.
		/// </summary>
		UnityEngine.Camera cameraUI;
		/// <summary>
		/// These controllers are created by InitViewController the first time their screen opens
		/// and are then reused; ClearView only deactivates them.
		/// </summary>
		CharaDeckController charaDeckController;
		CharaDeckListController charaDeckListController;
		ChangeEquipmentListController changeEquipmentListController;

		CharaUpgradeListController charaUpgradeListController;
		CharaUpgradeController charaUpgradeController;
		/// <summary>
		/// The evolution and awakening views are handled differently: they are added and removed
		/// inside their animation coroutines and are null the rest of the time.
		/// </summary>
		CharaEvolutionController charaEvolutionController;
        CharaAwakeningController charaAwakeningController;

		WeaponUpgradeListController weaponUpgradeListController;
		WeaponUpgradeMaterialSelectController weaponUpgradeMaterialSelectController;
		WeaponUpgradeMaterialListController weaponUpgradeMaterialListController;
		WeaponEvolveListController weaponEvolveListController;

		WeaponSaleListController weaponSaleListController;

		/// <summary>
		/// State entered by OnBeforeEnter. Setup overwrites it, and ExecuteInAdvance also reads it
		/// to decide whether the character upgrade image bundle is preloaded, so Setup has to run
		/// before that.
		/// </summary>
		State initializeState = State.CharacterDeck;
		/// <summary>
		/// Set by ChangeState to the state being left; read only by GoToPreviousState.
		/// </summary>
		State previousState;

		// 装備強化後に「＋５」表示制御のため装備強化前の経験値・レベルを保存
		int weaponExpBeforeUpgrade;
		/// <summary>
		/// Written by UpgradeWeapon before Compose is requested, so the compose effect still has
		/// the values from before the upgrade.
		/// </summary>
		int weaponLevelBeforeUpgrade;
		/// <summary>
		/// Filled in from the Compose callback and passed to StartComposeEffect together with the
		/// two saved values.
		/// </summary>
		DegreeOfSuccess degreeOfSuccess;

		/// <summary>現在のモード</summary>
		NoranecoViewController currentViewController;

		/// <summary>[汎用] コンストラクタ</summary>
		protected CharacterDeckScene() : base(SceneType.CharacterDeck) {
		}

		/// <summary>[汎用] インスタンスの生成</summary>
		public static CharacterDeckScene Create() {
			// Created with new rather than attached to a GameObject; coroutines in this class are
			// started through GameSceneManager.Instance.StartCoroutine.
			return new CharacterDeckScene();
		}

		/// <summary>[汎用] 明示的なロード</summary>
		public override void ExecuteInAdvance() {

			// Only starts the loads. OnBeforeEnter polls AssetLoader.allAssetsReady and the
			// player's loaded flags before using any of this data.
			var soundAssetNames = new List<string>(){
				"sounds/se/home.unity3d"
			};

			// 事前に読み込んでおくアセットを設定
			var sceneAssetNames = new List<string>(){
				UIUtility.GetSceneBackgroundAssetBundlePath("nbg_001_001"),
				UIUtility.GetSceneBackgroundAssetBundlePath("nbg_002_001"),
			};

			// The character upgrade image bundle is preloaded only when the scene opens directly
			// on the character upgrade list.
			if (initializeState == State.CharacterUpgradeList) {
				sceneAssetNames.Add("ui/uiimage/charaupgrade.unity3d");
			}

			AssetLoader.LoadAssets(soundAssetNames.ToArray(), AssetLoader.AssetType.NoBattle);
			AssetLoader.LoadAssets(sceneAssetNames.ToArray(), AssetLoader.AssetType.None);
			// Weapons and characters load in the background; their isLoaded flags are awaited in
			// OnBeforeEnter.
			GameDataManager.Instance.player.LoadWeapons();
			GameDataManager.Instance.player.LoadCharacters();
		}

		/// <summary>[汎用] シーン開始前の処理</summary>
		public override IEnumerator OnBeforeEnter() {

			//初期化
			UIUtility.LoadSceneBGM(sceneType);

			// Base setup runs after the BGM is loaded but before the waits below, so the loads
			// started in ExecuteInAdvance can progress in the meantime.
			yield return base.OnBeforeEnter();

			// アセットの読み込みが終わるまで待機
			while (AssetLoader.allAssetsReady == false) {
				yield return null;
			}

			// Checks both flags once per frame until the weapons and characters requested in
			// ExecuteInAdvance have both loaded.
			while (!GameDataManager.Instance.player.isLoadedWeapons || !GameDataManager.Instance.player.isLoadedCharacters) {
				yield return null;
			}

			yield return UIEventManager.Instance.Preload();
			//3Dキャラの撮影カメラ
			var cameraUIObject = new GameObject("CameraUI");
			cameraUI = cameraUIObject.AddComponent<Camera>();
			cameraUI.transform.SetParent(UIManager.instance.Container, false);
			// Shifts bind tighter than |, so the mask is the union of the two layers; with Unity's
			// built-in indices 0 and 5 it is 1 | 32 = 33.
			cameraUI.cullingMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("UI");


			// The shared temporary background shows the captured home image on a screen-space
			// overlay canvas at sort order 100, starting in its idle shown pose.
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.SetBackground(Home3DManager.Instance.GetCaptureHome());
			background.gameObject.SetActive(true);
			background.canvas.sortingOrder = 100;
			background.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			background.animator.Play("ShowIdle");

			//3Dモデルを生成
			if (GameSceneManager.Instance.currentScene.prevSceneType == SceneType.Home) {
				yield return UIUtility.LoadHome3D();
			} else {
				yield return UIUtility.LoadHome3D(true);
				Home3DManager.Instance.Capture();
			}

			// The common frame is prepared in inventory mode before the first state is entered.
			SetCommonFrame();
			commonFrameController.SetInventoryMode();

			// Scene-level back leads to Home; several screens later register or push their own
			// back handlers.
			RegisterOnBack(OnBackScene, false);

			// オープニング
			SetState(initializeState);

			// For alpha-fade transitions the first view is put in its hidden idle pose here, and
			// OnEnter then plays ShowStart on it.
			if (GameSceneManager.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade && currentViewController != null) {
				var animator = currentViewController.gameObject.GetComponent<Animator>();
				if (animator != null) {
					animator.Play("HideIdle");
				}
			}
		}

		/// <summary>[汎用] シーン開始後の処理</summary>
		public override IEnumerator OnEnter() {

			// The BGM was only loaded in OnBeforeEnter; playback starts once the scene is entered.
			UIUtility.PlaySceneBGM(sceneType);

			// ユーザー操作を受け付けるようにする
			UIEventManager.Instance.shouldExecute = true;

			// AlphaFade演出
			if (GameSceneManager.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade && currentViewController != null) {
				var animator = currentViewController.GetComponent<Animator>();
				if (animator != null) {
					animator.Play("ShowStart");
				}
			}

			yield return base.OnEnter();
        }

		/// <summary>[汎用] シーン終了時の処理</summary>
		public override IEnumerator OnExit() {

			// ユーザー操作を受け付けないようにする
			UIEventManager.Instance.shouldExecute = false;

			// AlphaFade演出
			if (GameSceneManager.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade && currentViewController != null) {
				// Both branches wait 0.2 seconds, so exit timing is the same whether or not the
				// view has an Animator to play HideStart.
				var animator = currentViewController.GetComponent<Animator>();
				if (animator != null) {
					animator.Play("HideStart");
					yield return new WaitForSeconds(0.2f);
				} else {
					yield return new WaitForSeconds(0.2f);
				}
			}

			yield return base.OnExit();
		}

		/// <summary>[汎用] シーン終了後の処理</summary>
		public override IEnumerator OnAfterExit() {

			// After exit every view is hidden and the UI camera is destroyed; a later entry builds
			// a new camera in OnBeforeEnter.
			ClearView();

			if (cameraUI != null) {
				UnityEngine.Object.Destroy(cameraUI.gameObject);
			}

			// For other transition types the background is left in its current state.
			if (GameSceneManager.Instance.transitionType == GameSceneManager.TransitionType.Normal) {
				// HomeScene に追従して破棄する
				var background = GameSceneManager.Instance.GetTemporaryBackground();
				background.gameObject.SetActive(false);
			}

			yield break;
		}

		/// <summary>[汎用] 状態の指定</summary>
		public void Setup(State state) {
			// Has to be called before ExecuteInAdvance and OnBeforeEnter to affect both the
			// preloaded assets and the first screen.
			initializeState = state;
		}

		/// <summary>状態遷移</summary>
		void ChangeState(State state) {
			// previousState is read before the assignment, so it always holds the state being
			// left, which GoToPreviousState goes back to.
			previousState = base.state;
			base.state = state;
			// Each Show method builds its own screen and back handling; a state without a case
			// only logs an error, though base.state has already been set to it.
			switch (state) {
			case State.CharacterDeck:
				ShowEditCharacterDeck();
				break;
			case State.CharacterList:
				ShowCharacterList();
				break;
			case State.WeaponList:
				ShowWeaponList();
				break;
			case State.CharacterUpgradeList:
				ShowCharacterUpgradeList();
				break;
			case State.CharacterUpgrade:
				ShowCharacterUpgrade();
				break;
			case State.CharacterEvolve:
				ShowCharacterEvolve();
                break;
			case State.CharacterAwake:
				ShowCharacterAwake();
					break;
				case State.WeaponUpgradeList:
					ShowWeaponUpgradeList();
					break;
				case State.WeaponUpgradeMain:
					ShowWeaponUpgradeMain();
					break;
				case State.WeaponEvolveList:
					ShowWeaponEvolveList();
					break;
				case State.WeaponEvolveMain:
					ShowWeaponEvolveMain();
					break;
				case State.WeaponUpgradeEvolveWeaponEffect:
					ShowWeaponUpgradeEloveEffect();
					break;
				case State.WeaponSellList:
					ShowWeaponSellList();
				break;
			default:
				Debug.LogError("undefined state. state =" + state);
				break;
			}
		}

		/// <summary>状態遷移</summary>
		IEnumerator ChangeStateCoroutine(State state, float delay) {

			// Escape and touch input stay blocked for the whole delay and are re-enabled only
			// after ChangeState returns, so the pending screen change cannot be interrupted by
			// them.
			GameSceneManager.Instance.SetEnableEscapeKey(false);
			GameSceneManager.Instance.GuardInput(true);

			yield return new WaitForSeconds(delay);
			ChangeState(state);

			GameSceneManager.Instance.SetEnableEscapeKey(true);
			GameSceneManager.Instance.GuardInput(false);
		}

		/// <summary>状態遷移</summary>
		void SetState(State state, float delay = 0) {
			// Requests for the current state are ignored. With a delay, base.state changes only
			// when the coroutine fires, so calls made during the wait are compared against the old
			// state.
			if (state == this.state) {
				return;
			}

			if (delay > 0) {
				// Delays above zero go through ChangeStateCoroutine; zero or negative delays
				// switch at once.
				GameSceneManager.Instance.StartCoroutine(ChangeStateCoroutine(state, delay));
			} else {
				ChangeState(state);
			}
		}

		/// <summary>表示していたビューをクリア</summary>
		void ClearView() {
			// Only deactivates; the controllers stay referenced so InitViewController can reuse
			// them. The evolution and awakening views are not touched here, since their own
			// coroutines manage them.
			if (charaDeckController != null) {
				charaDeckController.gameObject.SetActive(false);
			}
			if (charaDeckListController != null) {
				charaDeckListController.gameObject.SetActive(false);
			}
			if (changeEquipmentListController != null) {
				changeEquipmentListController.gameObject.SetActive(false);
			}
			if (charaUpgradeListController != null) {
				charaUpgradeListController.gameObject.SetActive(false);
			}
			if (charaUpgradeController != null) {
				charaUpgradeController.gameObject.SetActive(false);
			}
			if (weaponUpgradeListController != null) {
				weaponUpgradeListController.gameObject.SetActive(false);
			}
			if (weaponEvolveListController != null) {
				weaponEvolveListController.gameObject.SetActive(false);
			}
			if (weaponUpgradeMaterialSelectController != null) {
				weaponUpgradeMaterialSelectController.gameObject.SetActive(false);
			}
			if (weaponUpgradeMaterialListController != null) {
				weaponUpgradeMaterialListController.gameObject.SetActive(false);
			}
			if (weaponSaleListController != null) {
				weaponSaleListController.gameObject.SetActive(false);
			}
		}

		/// <summary>編集中のキャラクターデッキ画面</summary>
		void ShowEditCharacterDeck() {
			// The live 3D home is hidden while the deck editor is shown.
			ClearView();
			InitViewController(ref charaDeckController, "charaDeck", UICanvasSortOrder.EventQuest);
			charaDeckController.gameObject.SetActive(true);
			currentViewController = charaDeckController;

			Home3DManager.Instance.Show(false);

			// 編成画面初期化
			charaDeckController.Init(() => {
				UIUtility.PopBackButtonCallback();

				SetState(State.CharacterList, 0.1f);
			}, () => {
				UIUtility.PopBackButtonCallback();

				SetState(State.WeaponList, 0.1f);
			}, (ICharacter chara) => {

				// Detail screens take two callbacks: on open the UI camera is set up for the
				// detail and this view hidden; on close the home background is restored and the
				// view shown again.
				UIUtility.ShowCharaDetail(chara, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					charaDeckController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					charaDeckController.gameObject.SetActive(true);
				});
			}, (IWeapon weapon) => {

				UIUtility.ShowWeaponDetail(weapon, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					charaDeckController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					charaDeckController.gameObject.SetActive(true);
				});
			});

			// Pushed last so it is the top back handler while the deck editor is active; leaving
			// for a list pops it first.
			UIUtility.PushBackButtonCallback(OnBackScene);
		}

		/// <summary>キャラクター一覧画面</summary>
		void ShowCharacterList() {
			ClearView();
			InitViewController(ref charaDeckListController, "charaDeckList", UICanvasSortOrder.UpgradeWeaponMaterialSelect);
			charaDeckListController.gameObject.SetActive(true);
			currentViewController = charaDeckListController;

			// Slot index 0 never counts as edit mode, even when it holds a character; any other
			// slot does when a character is selected in it.
			var isEditMode = charaDeckController.selectedCharacterIndex != 0 && charaDeckController.selectedCharacter != null;

			// Sort type and order are stored as ints in UIPlayerPrefs and cast back to the enums
			// here.
			var sortType = (CharaSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_DECK_LIST);
			var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_DECK_LIST);

			// Callbacks in order: pick a character, show character detail, show weapon detail,
			// open the sort modal.
			charaDeckListController.Init(sortType, sortOrder, charaDeckController.selectedCharacterIndex, charaDeckController.selectedCharacter, isEditMode, (ICharacter chara) => {

				// 確認モーダルを開く
				var modalController = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
				modalController.SetCharaChangeConfirmMode(
					charaDeckController.selectedCharacterIndex,
					charaDeckController.selectedCharacter,
					chara,
					() => {
						// 変更前のキャラは「所属の無い」状態になるようにする
						var deck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
						var position = charaDeckController.selectedCharacterIndex;

						// キャラクターをデッキにセットする
						var error = deck.CanSetCharacter(position, chara);
						// A null chara empties the slot, and that is still allowed when
						// CanSetCharacter reports CostOverrun; any other error code throws and the
						// deck is not changed.
						if (error == ErrorCode.Ok || chara == null && error == ErrorCode.CostOverrun) {
							deck.SetCharacter(position, chara);
						} else {
							throw new NoranecoException("can not set character :" + error.ToString());
						}

						// Returns to the deck immediately, without the 0.1 s delay used by the
						// back button.
						SetState(State.CharacterDeck);
					});
			}, (ICharacter chara) => {

				UIUtility.ShowCharaDetail(chara, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					charaDeckListController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					charaDeckListController.gameObject.SetActive(true);
				});

			}, (IWeapon weapon) => {

				UIUtility.ShowWeaponDetail(weapon, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					charaDeckListController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					charaDeckListController.gameObject.SetActive(true);
				});

			}, () => {

				// ソートモーダル変更
				var modalController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				// This callback only re-sorts the list; it writes nothing to UIPlayerPrefs.
				modalController.SetCharaDeckListSortMode((sortKey, order) => {
					charaDeckListController.Sort((CharaSortType)sortKey, (SortOrder)order);

				});
			});

			UIUtility.PushBackButtonCallback(()=> SetState(State.CharacterDeck, 0.1f));
		}

		/// <summary>
		/// Equipment change screen for the character selected in the deck editor; it reads
		/// charaDeckController.selectedCharacter, so the deck editor has to have been created
		/// first.
		/// </summary>
		void ShowWeaponList() {

			ClearView();
			InitViewController(ref changeEquipmentListController, "changeEquipmentList", UICanvasSortOrder.UpgradeWeaponMaterialList);
			changeEquipmentListController.gameObject.SetActive(true);
			currentViewController = changeEquipmentListController;

			var sortType = (WeaponSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHANGE_EQUIPMENT_LIST);
			var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHANGE_EQUIPMENT_LIST);

			// Callbacks in order: confirm, sort, character detail, weapon detail. On confirm a
			// null selected weapon leaves the equipment as it was.
			changeEquipmentListController.Init(sortType, sortOrder, charaDeckController.selectedCharacter, () => {

				var chara = charaDeckController.selectedCharacter;
				var equipWeapon = changeEquipmentListController.selectedWeapon;
				
				// 装備交換
				if (equipWeapon != null) {
					// ChangeEqiupment also skips the swap when the weapon is already equipped, and
					// throws if CanEquip does not return Ok.
					ChangeEqiupment(chara, equipWeapon);
				}

				UIUtility.PopBackButtonCallback();

				SetState(State.CharacterDeck);

			}, () => {

				// ソートモーダル変更
				var modalController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalController.SetChangeEquipmentSortMode((sortKey, order) => {
					changeEquipmentListController.Sort((WeaponSortType)sortKey, (SortOrder)order);

				});
			}, (ICharacter chara) => {

				UIUtility.ShowCharaDetail(chara, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					changeEquipmentListController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					changeEquipmentListController.gameObject.SetActive(true);
				});

			}, (IWeapon weapon) => {
				
				UIUtility.ShowWeaponDetail(weapon, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					changeEquipmentListController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					changeEquipmentListController.gameObject.SetActive(true);
				});
			});

			UIUtility.PushBackButtonCallback(() => SetState(State.CharacterDeck, 0.1f));
		}

		/// <summary>キャラクター強化一覧画面</summary>
		void ShowCharacterUpgradeList() {
			// When the tutorial manager says the new-feature tip should show, its progress is
			// advanced as soon as this list opens.
			if(Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_CHARA_UPGRADE_NEW)){
				Singleton<TutorialManager>.Instance.DoProgressAdvancedTutorial(TutorialManager.TIPS_ID_CHARA_UPGRADE_NEW);
			}
			// Camera and background are set before ClearView; the list shows over the second
			// garage capture with the live home hidden.
			SetupCharaUpgradeListCamera();
			ClearView();

			InitViewController(ref charaUpgradeListController, "charaUpgradeList", UICanvasSortOrder.UpgradeWeaponMaterialList);
			charaUpgradeListController.gameObject.SetActive(true);
			currentViewController = charaUpgradeListController;

			var sortType = (CharaSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_UPGRADE_LIST);
			var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_UPGRADE_LIST);

			// During the upgrade tutorial the tutorial sort is forced and also written back to
			// UIPlayerPrefs, replacing the saved choice.
			if (Singleton<TutorialManager>.Instance.IsCharaUpgradeTutorial()) {
				sortType = CharaSortType.Tutorial;
				sortOrder = SortOrder.Descending;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_UPGRADE_LIST,(int)CharaSortType.Tutorial);
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_UPGRADE_LIST,(int)SortOrder.Descending);
			}

			charaUpgradeListController.Init(sortType, sortOrder, () => {

				// キャラクター強化画面へシフトする
				CameraFade.FadeToBlack(0.5f,0.0f, ()=>{
                    CameraFade.FadeFromBlack(0.5f,0.0f);
					UIUtility.PopBackButtonCallback();
					SetState(State.CharacterUpgrade);
				});

			}, () => {

				//ソートモーダル開く
				var modalController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalController.SetChangeUpgradeListSortMode((sortKey, order) => {
					charaUpgradeListController.Sort((CharaSortType)sortKey, (SortOrder)order);

				});
			}, (ICharacter chara) => {

				UIUtility.ShowCharaDetail(chara,() => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					charaUpgradeListController.gameObject.SetActive(false);
				},() => {
					// Closing detail restores the upgrade list's garage background rather than the
					// home one.
					SetupCharaUpgradeListCamera();

					charaUpgradeListController.gameObject.SetActive(true);
				});
			});

			// Back from this list leaves for Home with true as the first argument, unlike
			// OnBackScene, which passes false.
			UIUtility.PushBackButtonCallback(()=> {
			    SceneChangeUtility.ChangeHomeScene (true,HomeScene.InitState.Initialize);
			});
		}


		/// <summary>装備強化一覧画面</summary>
		void ShowWeaponUpgradeList() {
			if(Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_WEAPON_UPGRADE_NEW)){
				Singleton<TutorialManager>.Instance.DoProgressAdvancedTutorial(TutorialManager.TIPS_ID_WEAPON_UPGRADE_NEW);
			}

			// The weapon upgrade list uses the garage capture as background with the live home
			// hidden.
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.gameObject.SetActive(true);
			background.SetBackground(Home3DManager.Instance.GetCaptureGarage());
			Home3DManager.Instance.Show(false);

			ClearView();
			InitViewController(ref weaponUpgradeListController, "weaponUpgradeList", UICanvasSortOrder.EventQuest);
			weaponUpgradeListController.gameObject.SetActive(true);
			currentViewController = weaponUpgradeListController;

			var sortType = (WeaponSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_UPGRADE_LIST);
			var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_UPGRADE_LIST);

			if (Singleton<TutorialManager>.Instance.IsWeaponUpgradeTutorial()) {
				sortType = WeaponSortType.Tutorial;
				sortOrder = SortOrder.Descending;
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_UPGRADE_LIST,(int)WeaponSortType.Tutorial);
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_UPGRADE_LIST,(int)SortOrder.Descending);
			}

			weaponUpgradeListController.Init(sortType, sortOrder , () => {

				//　装備強化画面へ遷移する
				CameraFade.FadeToBlack(0.5f,0.0f,()=>{
                    CameraFade.FadeFromBlack(0.5f,0.0f);
					// 撮影したテクスチャを解放
					if (weaponUpgradeMaterialSelectController != null) {
						weaponUpgradeMaterialSelectController.ClearComposeMaterials();
					}
					if (weaponUpgradeMaterialListController != null) {
						weaponUpgradeMaterialListController.listWidget.Clear();
					}
					UIUtility.PopBackButtonCallback();
					// ShowWeaponUpgradeMain reads weaponUpgradeListController.selectedWeapon, so
					// this list controller has to stay alive while the upgrade screen is open.
					SetState(State.WeaponUpgradeMain);
				});

			}, () => {

				// ソートモーダル開く
				var modalController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalController.SetWeaponUpgradeListSortMode((sortKey, order) => {
					weaponUpgradeListController.Sort((WeaponSortType)sortKey, (SortOrder)order);

				});

			}, (IWeapon weapon) => {

				UIUtility.ShowWeaponDetail(weapon, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					weaponUpgradeListController.gameObject.SetActive(false);
				}, () => {
					SetupHomeGarageCamera();

					weaponUpgradeListController.gameObject.SetActive(true);
				});
			});

			UIUtility.PushBackButtonCallback(()=> {
			    SceneChangeUtility.ChangeHomeScene (true,HomeScene.InitState.Initialize);
			});
		}

		/// <summary>キャラクター強化メイン画面</summary>
		void ShowCharacterUpgrade() {
			// The upgrade screen uses the live 3D home from camera preset 2 with characters
			// hidden, instead of a captured image.
			Home3DManager.Instance.ShowWeaponUpgradeBackground();
			SetupCharaUpgradeCamera();
			ClearView();

			InitViewController(ref charaUpgradeController, "charaUpgrade");
			charaUpgradeController.gameObject.SetActive(true);
			currentViewController = charaUpgradeController;
			// The character comes from the upgrade list, so that list controller must exist before
			// this state is entered.
			charaUpgradeController.Init(charaUpgradeListController.selectedCharacter, 
				() => { // evolveCallback
					// Evolve and awaken each switch to an animation state; both animation
					// coroutines end by returning to CharacterUpgrade.
					SetState(State.CharacterEvolve);
			}, ()=> { // awakeCallback
					SetState(State.CharacterAwake);
			});

			// Back is registered through RegisterOnBack rather than the push/pop stack; it
			// terminates the controller and returns to the list while the screen is black.
			RegisterOnBack(()=> {
				CameraFade.FadeToBlack(0.5f,0.0f,()=>{
                    CameraFade.FadeFromBlack(0.5f,0.0f);
					charaUpgradeController.Terminate();
					SetState(State.CharacterUpgradeList);
				});
			},false);
		}

		/// <summary>装備強化メイン画面</summary>
		void ShowWeaponUpgradeMain() {
			ClearView();

			InitViewController(ref weaponUpgradeMaterialSelectController, "weaponUpgradeMaterialSelect");
			weaponUpgradeMaterialSelectController.gameObject.SetActive(true);
			currentViewController = weaponUpgradeMaterialSelectController;

			SetupWeaponUpgradeCamera();
			// Callbacks in order: open the material list, then run the upgrade with the materials
			// currently chosen in the select view.
			weaponUpgradeMaterialSelectController.InitUpgradeMode(weaponUpgradeListController.selectedWeapon, () => {

				// 装備強化画面へ遷移する
				ShowWeaponUpgradeMaterialList();

			}, () => {
				// 経験値強化
				UpgradeWeapon(weaponUpgradeListController.selectedWeapon, weaponUpgradeMaterialSelectController.GetComposeMaterials().ToArray(), () => {
					// Runs only from UpgradeWeapon's onFinish, after the Compose callback has set
					// degreeOfSuccess and the pre-upgrade values were saved.
					weaponUpgradeMaterialSelectController.StartComposeEffect(degreeOfSuccess, weaponExpBeforeUpgrade, weaponLevelBeforeUpgrade);

				});
			});

			RegisterOnBack(() => {
				CameraFade.FadeToBlack(0.5f,0.0f, ()=>{
                    // The weapon model is destroyed while the screen is black, before the list
                    // reappears.
                    weaponUpgradeMaterialSelectController.DestroyModel();
                    SetState(State.WeaponUpgradeList);
                    CameraFade.FadeFromBlack(0.5f,0.0f);
                });
			}, false);
		}

		/// <summary>装備強化素材一覧画面</summary>
		void ShowWeaponUpgradeMaterialList() {

			// There is no ClearView here: the material list opens over the still-active select
			// view, which is switched to list mode below.
			InitViewController(ref weaponUpgradeMaterialListController, "weaponUpgradeMaterialList", UICanvasSortOrder.UpgradeWeaponMaterialList);
			weaponUpgradeMaterialListController.gameObject.SetActive(true);
			currentViewController = weaponUpgradeMaterialListController;

			var sortType = (WeaponSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_UPGRADE_MATERIAL_LIST);
			var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_UPGRADE_MATERIAL_LIST);

			weaponUpgradeMaterialSelectController.SetMaterialListMode();
			// The select view's current materials seed the list's selection, and its status widget
			// is handed to the list as well.
			weaponUpgradeMaterialListController.Init(weaponUpgradeMaterialSelectController.GetComposeMaterials(),
				sortType, sortOrder, weaponUpgradeListController.selectedWeapon, weaponUpgradeMaterialSelectController.statusWidget, () => {
					// Confirm copies the list's selection back into the select view, switches it
					// to select mode and hides the list.
					weaponUpgradeMaterialSelectController.SetComposeMaterials(weaponUpgradeMaterialListController.listWidget.GetComposeMaterials());
					weaponUpgradeMaterialSelectController.SetMaterialSelectMode();
					weaponUpgradeMaterialListController.gameObject.SetActive(false);

					UIUtility.PopBackButtonCallback();
				}, () => {
					// ソートモーダル開く
					var modalController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
					modalController.SetWeaponUpgradeMaterialListSortMode((sortKey, order) => {
						weaponUpgradeMaterialListController.Sort((WeaponSortType)sortKey, (SortOrder)order);

					});
				}, (IWeapon weapon) => {
					// Weapon detail hides both the select view and the list, and closing it
					// restores both together with the upgrade camera.
					UIUtility.ShowWeaponDetail(weapon, () => {
						UIUtility.SetupCharaDetailCamera(ref cameraUI);
						weaponUpgradeMaterialSelectController.gameObject.SetActive(false);
						weaponUpgradeMaterialListController.gameObject.SetActive(false);
					}, () => {
						SetupWeaponUpgradeCamera();
						weaponUpgradeMaterialSelectController.gameObject.SetActive(true);
						weaponUpgradeMaterialListController.gameObject.SetActive(true);
					});
				});

			UIUtility.PushBackButtonCallback(() => {
				// Back does the same copy and hide as confirm before calling SetState.
				weaponUpgradeMaterialSelectController.SetComposeMaterials(weaponUpgradeMaterialListController.listWidget.GetComposeMaterials());
				weaponUpgradeMaterialSelectController.SetMaterialSelectMode();
				weaponUpgradeMaterialListController.gameObject.SetActive(false);

				SetState(State.WeaponUpgradeMain);
			});
		}

		/// <summary>
		/// Weapon sale list over the home background; back is registered through RegisterOnBack and
		/// leads to Home.
		/// </summary>
		void ShowWeaponSellList() {
			ClearView();
			Home3DManager.Instance.Show(false);

			InitViewController(ref weaponSaleListController, "weaponSaleList", UICanvasSortOrder.EventQuest);
			weaponSaleListController.gameObject.SetActive(true);
			currentViewController = weaponSaleListController;

			var sortType = (WeaponSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_SALE_LIST);
			var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_SALE_LIST);
			
			weaponSaleListController.Init(sortType, sortOrder, () => {

				// ソートモーダル
				var modalController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalController.SetWeaponSaleListSortMode((sortKey, order) => {
					weaponSaleListController.Sort((WeaponSortType)sortKey, (SortOrder)order);

				});
			}, (IWeapon weapon) => {

				UIUtility.ShowWeaponDetail(weapon, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					weaponSaleListController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					weaponSaleListController.gameObject.SetActive(true);
				});
			});

			RegisterOnBack(OnBackScene, false);
		}

		/// <summary>装備進化一覧画面</summary>
		void ShowWeaponEvolveList() {
			ClearView();

			// Same garage background as the weapon upgrade list, with the live home hidden.
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.gameObject.SetActive(true);
			background.SetBackground(Home3DManager.Instance.GetCaptureGarage());
			Home3DManager.Instance.Show(false);

			InitViewController(ref weaponEvolveListController, "weaponEvolveList", UICanvasSortOrder.EventQuest);
			weaponEvolveListController.gameObject.SetActive(true);
			currentViewController = weaponEvolveListController;

			var sortType = (WeaponSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_EVOLVE_LIST);
			var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_EVOLVE_LIST);

			weaponEvolveListController.InitEvolveMode(sortType, sortOrder, () => {

				//　装備強化画面へ遷移する
                CameraFade.FadeToBlack(0.5f,0.0f,()=>{
                    CameraFade.FadeFromBlack(0.5f,0.0f);
                    // 撮影したテクスチャを解放
                    if (weaponUpgradeMaterialSelectController != null) {
                        weaponUpgradeMaterialSelectController.ClearComposeMaterials();
                    }
                    if (weaponUpgradeMaterialListController != null) {
                        weaponUpgradeMaterialListController.listWidget.Clear();
                    }
                    //tutorial
                    if(Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_WEAPON_EVOLVE)){
                        // When the evolve tip should be shown, it is queued through UIEventManager
                        // before the evolve screen opens.
                        UIEventManager.Instance.Add(new TutorialTipsEvent(TutorialType.CHARA_DECK,TutorialManager.TIPS_ID_WEAPON_EVOLVE),-1);
                    }
                    UIUtility.PopBackButtonCallback();
                    // ShowWeaponEvolveMain reads weaponEvolveListController.selectedWeapon, so
                    // this list must stay alive behind it.
                    SetState(State.WeaponEvolveMain);
                });
			}, () => {

				//ソートモーダル開く
				var modalController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalController.SetWeaponEvolveListSortMode((sortKey, order) => {
					weaponEvolveListController.Sort((WeaponSortType)sortKey, (SortOrder)order);

				});

			}, (IWeapon weapon) => {

				UIUtility.ShowWeaponDetail(weapon, () => {
					UIUtility.SetupCharaDetailCamera(ref cameraUI);

					weaponEvolveListController.gameObject.SetActive(false);
				}, () => {
					SetupHomeBgCamera();

					weaponEvolveListController.gameObject.SetActive(true);
				});
			});

			UIUtility.PushBackButtonCallback(()=> {
				SceneChangeUtility.ChangeHomeScene (true,HomeScene.InitState.Initialize);
			});
		}

		/// <summary>装備進化メイン画面</summary>
		void ShowWeaponEvolveMain() {
			ClearView();

			// 背景質素化のためテンポラリ背景を非表示にする
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.gameObject.SetActive(false);
			// 背景質素化のためキャラデッキシーン３Ｄ背景を解除する
			Home3DManager.Instance.ShowWeaponUpgradeBackground();

			InitViewController(ref weaponUpgradeMaterialSelectController, "weaponUpgradeMaterialSelect");
			weaponUpgradeMaterialSelectController.gameObject.SetActive(true);
			currentViewController = weaponUpgradeMaterialSelectController;
			SetupWeaponUpgradeCamera();
			// Evolve mode takes a single callback, which runs EvolveWeapon on the list's selected
			// weapon and then starts the evolve effect.
			weaponUpgradeMaterialSelectController.InitEvolveMode(weaponEvolveListController.selectedWeapon, () => {
				EvolveWeapon(weaponEvolveListController.selectedWeapon, () => {
					weaponUpgradeMaterialSelectController.StartEvolveEffect();
				});
			});

			RegisterOnBack(() => {
				CameraFade.FadeToBlack(0.5f,0.0f, ()=>{
                    weaponUpgradeMaterialSelectController.DestroyModel();
                    SetState(State.WeaponEvolveList);
                    CameraFade.FadeFromBlack(0.5f,0.0f);
                });
			}, false);
		}

		/// <summary>
		/// 装備強化・進化の戻り準備
		/// </summary>
		void ShowWeaponUpgradeEloveEffect() {
			// Clears the material selections, refreshes the select view and fades in over one
			// second before handing back to the evolve main screen.
			if (weaponUpgradeMaterialSelectController != null) {
				weaponUpgradeMaterialSelectController.ClearComposeMaterials();
			}
			if (weaponUpgradeMaterialListController != null) {
				weaponUpgradeMaterialListController.listWidget.Clear();
			}
			weaponUpgradeMaterialSelectController.Refresh();
            CameraFade.FadeFromBlack(1.0f,0.0f);
			// Called from ChangeState, so base.state is already WeaponUpgradeEvolveWeaponEffect
			// and this nested SetState goes through.
			SetState(State.WeaponEvolveMain);
		}

		/// <summary>
		/// キャラ進化開始
		/// </summary>
		/// <param name="onFinish">Callback on finish evoltion animation</param>
		IEnumerator PlayCharacterEvolveAnimation(System.Action onFinish) {

			// Set by the fade and animation callbacks and polled once per frame; it is reused for
			// three waits and reset before each one.
			bool finished = false;

			GameSceneManager.Instance.GuardInput(true);
			GameSceneManager.Instance.SetEnableEscapeKey(false);

			CameraFade.FadeToBlack(0.5f,0.0f, ()=>{
				finished = true;
            });

			while (!finished) {
				yield return null;
			}
			yield return null;

			ClearView();

			// キャラクター進化画面

			if (charaEvolutionController == null) {
				// Created on demand and registered in sceneViews under its name; both are undone
				// at the end of this coroutine.
				charaEvolutionController = UIManager.instance.AddView("charaEvolution") as CharaEvolutionController;
				sceneViews.Add("charaEvolution", charaEvolutionController);
			}

			// キャラクター進化の撮影用カメラに切り替え
			var mainCamera = Camera.main;
			// The main and UI cameras are disabled so only the evolution view's own camera
			// renders.
			mainCamera.enabled = false;

			if (cameraUI != null) {
				cameraUI.enabled = false;
			}

			charaEvolutionController.mainCamera.enabled = true;
			commonFrameController.gameObject.SetActive(false);

			CameraFade.FadeFromBlack(0.5f,0.0f);

			// 背景の待避
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			// Whether the background was active is saved before hiding it and applied again after
			// the animation.
			var visibleBackgroud = background.gameObject.activeSelf;
			background.gameObject.SetActive(false);
			Home3DManager.Instance.Show(false);

			// The input guard is lifted for the animation itself; escape stays disabled until the
			// end of the coroutine.
			GameSceneManager.Instance.GuardInput(false);

			finished = false;
			charaEvolutionController.gameObject.SetActive(true);
			// Init is yielded on, then the loop waits for its finish callback, so both setup and
			// playback complete before the fade out.
			yield return charaEvolutionController.Init(charaUpgradeController.character, () => {
				finished = true;
			});

			while (!finished) {
				yield return null;
			}

			finished = false;
			CameraFade.FadeToBlack(0.5f,0.0f, ()=>{
				finished = true;
			});

			while (!finished) {
				yield return null;
			}
			yield return null;

			GameSceneManager.Instance.GetTemporaryBackground().gameObject.SetActive(visibleBackgroud);
			commonFrameController.gameObject.SetActive(true);


			background.gameObject.SetActive(true);
			Home3DManager.Instance.Show(false);

			// 撮影用のカメラからキャラデッキシーン用のカメラへ戻す
			mainCamera.enabled = true;

			if (cameraUI != null) {
				cameraUI.enabled = true;
			}

			charaEvolutionController.mainCamera.enabled = false;

			// The view is removed and the field nulled, so the next evolve creates it again.
			UIManager.instance.RemoveView(charaEvolutionController);
			charaEvolutionController = null;
			sceneViews.Remove("charaEvolution");

			GameSceneManager.Instance.SetEnableEscapeKey(true);

			// onFinish runs with the screen still black; the caller fades back in.
			onFinish();
		}

		/// <summary>キャラクター進化演出表示</summary>
		void ShowCharacterEvolve() {

			// The character is evolved in the data only after the animation, then the upgrade
			// screen is rebuilt and faded in.
			GameSceneManager.Instance.StartCoroutine(PlayCharacterEvolveAnimation(() => {
				EvolveCharacter(charaUpgradeController.character);
				SetState(State.CharacterUpgrade);
				CameraFade.FadeFromBlack(0.5f,0.0f);
			}));
		}

		/// <summary>
		/// 限界突破開始
		/// </summary>
		/// <param name="onFinish">Callback on finish awake animation</param>
		IEnumerator PlayCharacterAwakeAnimation(System.Action onFinish) {

			GameSceneManager.Instance.GuardInput(true);
			GameSceneManager.Instance.SetEnableEscapeKey(false);

			bool finished = false;

			CameraFade.FadeToBlack(0.5f,0.0f, ()=>{
				finished = true;
            });

			while (!finished) {
				yield return null;
			}

			// 限界突破のサウンド読み込み
			var chara = charaUpgradeListController.selectedCharacter;
			// The character's home voice bundle name is built from its master asset, and the
			// bundle is loaded during the black screen with the communication indicator shown
			// until AssetLoader reports all assets ready.
			var master = Master.Asset.Get(chara.masterObject.masterAssetId);
			var assetName = SoundUtility.ConvertYugoAndAkiraAssetName(master.assetName);
			AssetLoader.LoadAssets(new string[]{SoundUtility.GetAssetBundleNameOfCharaHomeVoice(assetName)}, AssetLoader.AssetType.None);
			GameSceneManager.Instance.PlayUnderCommunication();

			while (AssetLoader.allAssetsReady == false) {
				yield return null;
			}
			GameSceneManager.Instance.StopUnderCommunication();

			GameSceneManager.Instance.GuardInput(false);

			var mainCamera = Camera.main;
			mainCamera.enabled = false;
			if (cameraUI != null) {
				cameraUI.enabled = false;
			}

			ClearView();

			// 背景の待避
			GameSceneManager.Instance.GetTemporaryBackground().gameObject.SetActive(false);
			commonFrameController.gameObject.SetActive(false);

			if (charaAwakeningController == null) {
				charaAwakeningController = UIManager.instance.AddView("charaAwakening") as CharaAwakeningController;
				sceneViews.Add("charaAwakening", charaAwakeningController);
			}

			charaAwakeningController.mainCamera.enabled = true;

			var background = GameSceneManager.Instance.GetTemporaryBackground();
			var visibleBackgroud = background.gameObject.activeSelf;
			background.gameObject.SetActive(false);
			// Unlike evolution, awakening shows the live 3D home with its characters hidden.
			Home3DManager.Instance.Show(true);
			Home3DManager.Instance.ShowCharacters(false);

			CameraFade.FadeFromBlack(0.5f,0.0f);

			finished = false;
			// The awake item id chosen on the upgrade screen is passed in; the same id is later
			// given to ExecuteCharacterAwake.
			yield return charaAwakeningController.Init(charaUpgradeListController.selectedCharacter, charaUpgradeController.awakeMasterItemId, () => {
				finished = true;
			});
			while (!finished) {
				yield return null;
			}

			// Input is guarded again for the closing fade and released only after cameras, views
			// and the frame are restored.
			GameSceneManager.Instance.GuardInput(true);

			finished = false;
			CameraFade.FadeToBlack(0.5f,0.0f, ()=>{
				finished = true;
			});

			while (!finished) {
				yield return null;
			}
			yield return null;

			charaAwakeningController.mainCamera.enabled = false;
			UIManager.instance.RemoveView(charaAwakeningController);
			charaAwakeningController = null;

			sceneViews.Remove("charaAwakening");

			mainCamera.enabled = true;

			if (cameraUI != null) {
				cameraUI.enabled = true;
			}

			background.gameObject.SetActive(true);
			Home3DManager.Instance.Show(false);

			commonFrameController.gameObject.SetActive(true);

			GameSceneManager.Instance.GuardInput(false);
			GameSceneManager.Instance.SetEnableEscapeKey(true);

			onFinish();
		}

		/// <summary>キャラクター限界突破演出表示</summary>
		void ShowCharacterAwake() {

			GameSceneManager.Instance.StartCoroutine(PlayCharacterAwakeAnimation(() => {
				// The awakening is applied to the data after the animation, then the upgrade
				// screen is rebuilt and its awake animation started before the fade in.
				ExecuteCharacterAwake(charaUpgradeListController.selectedCharacter, charaUpgradeController.awakeParameter, charaUpgradeController.awakeMasterItemId);
				SetState(State.CharacterUpgrade);
				charaUpgradeController.StartAwakeAnimation();
				CameraFade.FadeFromBlack(0.5f,0.0f);
			}));
		}

		/// <summary>シーン戻る通知</summary>
		void OnBackScene() {
			// Leaves for Home with false as the first argument, unlike the list back handlers,
			// which pass true.
			SceneChangeUtility.ChangeHomeScene (false,HomeScene.InitState.Initialize);
		}

		#region 装備強化処理

		/// <summary>
		/// キャラクター限界突破を実行
		/// </summary>
		void ExecuteCharacterAwake(ICharacter character, CharacterParameter paramter, int masterItemId) {
			
			// The check runs first and Awake is called only on Ok; any other code throws before
			// Awake is called.
			var error = character.my.CanAwake(paramter, masterItemId);
			// 限界突破出来ない場合は例外
			if (error == ErrorCode.Ok) {
				character.my.Awake(paramter, masterItemId);
			}
			else {
				throw new NoranecoException("Can not limit break:" + error.ToString());
			}
		}

		/// <summary>
		/// キャラクター進化を実行
		/// </summary>
		void EvolveCharacter(ICharacter character) {

			// Same pattern as awakening: Evolve is called only when CanEvolve returns Ok,
			// otherwise an exception carries the error code.
			var error = character.my.CanEvolve();
			// 進化出来ない場合は例外
			if (error == ErrorCode.Ok) {
				character.my.Evolve();
			}
			else {
				throw new NoranecoException("Can not evolve:" + error.ToString());
			}
		}

		/// <summary>
		/// 装備強化を実行
		/// </summary>
		void UpgradeWeapon(IWeapon weapon, IWeapon[] materials, System.Action onFinish) {
			// The communication indicator started here is stopped in the Compose callback, before
			// that callback checks its error code.
			GameSceneManager.Instance.PlayUnderCommunication();

			// 強化前の経験値・レベルを保存
			weaponLevelBeforeUpgrade = weapon.level;
			weaponExpBeforeUpgrade = weapon.exp;

			// The material set is checked with CanCompose before Compose is requested.
			var error = weapon.my.CanCompose(materials);

			if (error == ErrorCode.Ok) {
				// Compose finishes asynchronously. onFinish and degreeOfSuccess are set only
				// inside the callback, and only when the error code it passes in is Ok.
				weapon.my.Compose(materials, (ErrorCode e, DegreeOfSuccess response) => {
					GameSceneManager.Instance.StopUnderCommunication();
					if (e != ErrorCode.Ok) {
						throw new NoranecoException("Can not compose weapon :" + e.ToString());
					}
					this.degreeOfSuccess = response;
					onFinish();
				});
			}
			else {
				throw new NoranecoException("Can not compose weapon :" + error.ToString());
			}
		}

		/// <summary>
		/// 装備進化を実行
		/// </summary>
		void EvolveWeapon(IWeapon weapon, System.Action onFinish) {
			// Unlike UpgradeWeapon, this calls Evolve and then onFinish directly, without waiting
			// on a callback.
			GameSceneManager.Instance.PlayUnderCommunication();

			var error = weapon.my.CanEvolve();
			if (error != ErrorCode.Ok) {
				throw new NoranecoException("Can not evolve weapon");
			}
			weapon.my.Evolve();
			GameSceneManager.Instance.StopUnderCommunication();
			onFinish();
		}

		#endregion
		#region 装備交換処理
		/// <summary>
		/// 変更前の状態を開始
		/// </summary>
		void GoToPreviousState() {
			// Goes back to whichever state ChangeState last left.
			SetState(previousState);
		}

		/// <summary>
		/// 強化・進化フロー用　キャラクター一覧へ移動
		/// </summary>
		void GoToCharacterUpgradeList() {
			// Shorter 0.3 s fades wrap the switch to the upgrade list.
			CameraFade.FadeToBlack(0.3f, 0.0f, () => {
				SetState(State.CharacterUpgradeList);
				CameraFade.FadeFromBlack(0.3f,0.0f);
			});
		}
		/// <summary>
		/// 装備を交換
		/// </summary>
		void ChangeEqiupment(ICharacter chara, IWeapon equipWeapon) {

			// 装備品が変更されている場合は交換を行う
			if (equipWeapon != null && chara.weapon != equipWeapon) {
				// The swap only happens when the weapon differs from the one already equipped; a
				// CanEquip error throws with its code.
				var errorCode = chara.my.CanEquip(equipWeapon);
				if (errorCode == ErrorCode.Ok) {
					chara.my.Equip(equipWeapon);

				} else {
					throw new NoranecoException("can not equip weapon :" + errorCode);
				}
			}
		}
		#endregion

		/// <summary>
		/// カメラを切り替え
		/// </summary>
		void SetupHomeBgCamera() {
			// Restores the home capture as background and hides the live home; used when detail
			// screens close over the deck, list and sale screens.
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.SetBackground(Home3DManager.Instance.GetCaptureHome());
			background.gameObject.SetActive(true);

			Home3DManager.Instance.Show(false);
		}

		/// <summary>
		/// Same as SetupHomeBgCamera but with the garage capture, used when detail closes over the
		/// weapon upgrade list.
		/// </summary>
		void SetupHomeGarageCamera() {
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.SetBackground(Home3DManager.Instance.GetCaptureGarage());
			background.gameObject.SetActive(true);

			Home3DManager.Instance.Show(false);
		}

		void SetupWeaponUpgradeCamera() {
			// Weapon upgrade uses camera preset 1 from the home info; the live home is shown and
			// the flat background hidden.
			var home = Home3DManager.Instance.homeInfo.cameraList[1];
			SetupCamera(home);
			Home3DManager.Instance.Show(true);

			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.gameObject.SetActive(false);
		}

		/// <summary>
		/// Only swaps in the second garage capture; cameraUI is not moved here.
		/// </summary>
		void SetupCharaUpgradeListCamera() {
			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.gameObject.SetActive(true);
			background.SetBackground(Home3DManager.Instance.GetCaptureGarage2());
			Home3DManager.Instance.Show(false);
		}

		void SetupCharaUpgradeCamera() {
			// Character upgrade uses camera preset 2, with the live home shown but its characters
			// hidden.
			var home = Home3DManager.Instance.homeInfo.cameraList[2];
			SetupCamera(home);
			Home3DManager.Instance.Show(true);
			Home3DManager.Instance.ShowCharacters(false);

			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.gameObject.SetActive(false);
		}

		void SetupCamera(HomeInfo.CameraLocation cameraLocation) {
			// cameraUI has to exist already, so these helpers only work between OnBeforeEnter and
			// OnAfterExit.
			cameraUI.gameObject.SetActive(true);
			cameraUI.transform.localPosition = cameraLocation.position;
			cameraUI.transform.rotation = cameraLocation.rotation;
			// The field of view is scaled from a 16:9 reference to the real aspect: at aspect 2.0
			// a preset of 60 degrees becomes 60 × 1.778 / 2.0 ≈ 53.3, and at exactly 16:9 it is
			// unchanged.
			cameraUI.fieldOfView = cameraLocation.fieldOfView * ((16.0f / 9.0f) / cameraUI.aspect);
			cameraUI.orthographic = false;
			cameraUI.farClipPlane = 3000;
			cameraUI.depth = 1;
			cameraUI.backgroundColor = UnityEngine.Color.black;
		}

		// ストーリー通信
		IEnumerator RequestStoryGetCoroutine(int masterStoryPartId, System.Action onFinish) {
			// Starts the story request, polls the loaded flag once per frame, then calls onFinish
			// before hiding the communication indicator.
			GameSceneManager.Instance.PlayUnderCommunication();
			GameDataManager.Instance.player.story.RequestStoryByMasterStoryPartId(masterStoryPartId);
			while (!GameDataManager.Instance.player.story.isLoaded) {
				yield return null;
			}
			onFinish();
			GameSceneManager.Instance.StopUnderCommunication();
			yield return null;
		}
	}

}
