/*
 * Runs the title screen that comes before the opening demo. OnBeforeEnter builds the title,
 * loading and effect views and gives AssetLoader the opening asset lists; unless the terms were
 * already agreed, it shows a terms modal whose callback raises startInitialization. OnEnter waits
 * for that flag and drives Initialize each frame while stepping ProgresssingLoader by hand for the
 * loading bar. It then sets up the battle stage, asks for a player name if needed and shows
 * tap-to-start. TapToStart acts only in WaitForTapToStart and calls GoNextScene, which either
 * starts the opening storyboard with a skip button or goes straight to the tutorial.
 */
using JalsatoGameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Character;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Common;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco {
    public class OpeningPerformanceScene : BaseScene<OpeningPerformanceScene.State> {

        public const string OPENING_GAME_START = "opening_start";
        public const string OPENING_BIRD = "opening_bird";
        public const string OPENING_WIN = "opening_win";

        /// <summary>
        /// Values are assigned from WaitForAuthentication onward in declaration order; only
        /// WaitForTapToStart changes behaviour, through the check in TapToStart.
        /// </summary>
        public enum State {

            Initializing,

            WaitForAuthentication,

            StartLoadingCompletion,

            WaitLoadingCompletion,

            ShowTapToStart,

            WaitForTapToStart,

            OpeningAnimationStarted,
        }

        // UIPrefab.
        private OpeningTitleController titleController;
        private SkipPerformerController skipController;
        private CommonLoadingController loader;
        private Initialize initialize;
        /// <summary>
        /// Advanced one step per OnEnter frame by MoveNext instead of being run as a coroutine, so
        /// each value it yields, the WaitForSeconds included, just ends that step. The steps stop
        /// once Initialize is done.
        /// </summary>
        private IEnumerator progressingLoader;
        /// <summary>
        /// The last Initialize.Status that the loader saw; a different status ends the loader's
        /// inner update loop.
        /// </summary>
        private int prevInitializedStatus = 0;

        // Performance.
        protected BattlePerformance battlePerformance;
        protected StoryboardController storyboardController;
		
        /// <summary>
        /// Raised in OnBeforeEnter when the terms were already agreed, or later by
        /// AgreeTermsOfService; OnEnter does nothing until it is set.
        /// </summary>
        private bool startInitialization;
        private ModalWindowMController agreementModal;
        private ModalWindowSController nameModal;
        /// <summary>
        /// Set on either branch of GoNextScene, so later calls return at once.
        /// </summary>
        private bool isSceneInitiated = false;

        protected OpeningPerformanceScene() : base( SceneType.Title ) {
        }

        public static OpeningPerformanceScene Create() {
            return new OpeningPerformanceScene();
        }

        /// <summary>
        /// Also handed to the skip button as its callback. It advances tutorial progress, logs the
        /// battle loading KPI and then enters the tutorial, in that order.
        /// </summary>
        public static void FinishOpeningScene() {
            Singleton<TutorialManager>.Instance.SetNextProgress();

            Singleton<TutorialManager>.Instance.SaveKPILog( TutorialManager.KPI_LOG_ID_BATTLE1_LOADING );

            Singleton<TutorialManager>.Instance.GoTutorial();
        }

        public override IEnumerator OnBeforeEnter() {
            // The background pool is created and filled before the base setup runs.
            BackgroundPoolManager.CreateInstance();
            BackgroundPoolManager.GetInstance().Init(true);
            BackgroundPoolManager.GetInstance().Pool();
            yield return base.OnBeforeEnter();
            SingletonMonoBehaviour<GameSceneManager>.Instance.InitTapEffect();
            // タイトル画面はBGMが特別で、AssetLoaderに新しいアセットを読まさない方で先に処理する。
            NoranecoSoundEngine.GetInstance().Play( "bgm_first_op" );

            UICharacterCache.Initialize();
            
            // UIPrefab.
            sceneViews = new Dictionary<string, NoranecoViewController>();
            sceneViews.Add("openingTitle", Jalsato.Service.Common.UIManager.instance.AddView("openingTitle") as NoranecoViewController);
            sceneViews.Add("commonLoading", Jalsato.Service.Common.UIManager.instance.AddView("commonLoading") as NoranecoViewController );
            sceneViews.Add("openingTitleEffect", Jalsato.Service.Common.UIManager.instance.AddView("openingTitleEffect") as NoranecoViewController );

            // The loading view is initialised but stays hidden until OnEnter starts
            // initialisation.
            loader = sceneViews["commonLoading"] as CommonLoadingController;
            loader.Init( true );
            loader.gameObject.SetActive(false);

            // Only creates the iterator; none of its body runs until OnEnter calls MoveNext.
            progressingLoader = this.ProgresssingLoader();
            this.prevInitializedStatus = 0;
            state = State.WaitForAuthentication;

            SingletonMonoBehaviour<AssetLoader>.Instance.customPreDownloadAssets = OpeningUtility.GetPreDownloadAssetBundleNames();
            SingletonMonoBehaviour<AssetLoader>.Instance.customPreloadGenericNoBattle = OpeningUtility.GetRequiredAssetsForOpeningPerformance();
            SingletonMonoBehaviour<AssetLoader>.Instance.customPreloadSceneNoBattle = OpeningUtility.GetSceneBundle();

            initialize = new Initialize();
            titleController = sceneViews["openingTitle"] as OpeningTitleController;
            // TapToStart is given to the title view as its tap callback.
            titleController.Init( TapToStart );

            titleController.openingTitleWidget.OnEntryAnimation();
            // Escape-key handling is forced on for the title and returned to normal once
            // tap-to-start is shown.
            SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKeyForce( true );
            
            if (!Singleton<TutorialManager>.Instance.IsPlayerSignedAgreement()) {
                agreementModal = Jalsato.Service.Common.UIManager.instance.AddView( "modalWindowM" , "terms" ) as ModalWindowMController;
                agreementModal.SetTermsMode( AgreeTermsOfService );
            } else {
                startInitialization = true;
            }
        }

        public override IEnumerator OnEnter() {
            while ( !startInitialization ) {
                yield return null;
            }
            
            titleController.openingTitleWidget.OnShowTextAnimation();
            titleController.titleSupportButton.gameObject.SetActive( true );
            titleController.titleSupportButton.support.interactable = false;

            loader.gameObject.SetActive(true);
            yield return new WaitForSeconds( 0.5f );
            // userId stays 0 until the first frame where NoranecoMain exists with a nonzero
            // UserId; the ID and build text are then set once and never again.
            int userId = 0;
            while( !this.initialize.Done ) {
                this.initialize.Update();

                // 初期表示だけを実施する。
                if ( userId == 0 ) {
                    if ( NoranecoMain.Instance != null ) {
                        if ( NoranecoMain.Instance.UserId != 0 ) {
                            userId = NoranecoMain.Instance.UserId;
                            titleController.SetUserID( userId );
                            titleController.SetBuildVersion("1.0.27354");
                        }
                    }
                }

                // ローダーが無暗に消えないように状態を作っておく。
                this.progressingLoader.MoveNext();

                yield return null;
            }

            state = State.StartLoadingCompletion;

            // ローディングとの完了を待つ
            state = State.WaitLoadingCompletion;
            loader.gameObject.SetActive(false);

            Singleton<TutorialManager>.Instance.Init();

            // タップして下さいの文字を表示する。
            state = State.ShowTapToStart;

            yield return OpeningUtility.SetupBattleStage();
            
            titleController.openingTitleWidget.OnHideTextAnimation();

            if ( !Settings.SharedInstance().AllowedEnegySave() && !ClientCapability.IsMemorySizeSmall() ) {
                MapCamera.Instance.UseCapturedTexture(); // 電池容量をセーブしない端末はカメラレンダリングを残しておく。
            }
            
            // サポート関連の Dialog が開かれていれば開かれなくなるまで待機する。
            bool supportDialogWasOpen = false;
            // supportDialogWasOpen is set only after at least one frame spent waiting, and in that
            // case one extra second passes after the dialog closes.
            while ( titleController.isSupportButtonOpen ) {
                yield return null;
                supportDialogWasOpen = true;
            }
            
            if ( supportDialogWasOpen ) {
                yield return new WaitForSeconds( 1f );
            }
            
            // Wait input name if not completed to input.
            yield return this.CoroutineInputPlayerName();

            // Shader warm-up runs only on devices that are not small on memory.
            if( !ClientCapability.IsMemorySizeSmall() ) {
                Shader.WarmupAllShaders();
            }

            titleController.openingTitleWidget.OnHideTextAnimation();
            titleController.titleSupportButton.support.interactable = true;
            yield return new WaitForSeconds( 0.5f );
            
            titleController.openingTitleWidget.OnShowTapToStartAnimation();
            yield return new WaitForSeconds( 0.5f );
            
            // メモリ量が少ない機種はここでゲーム立ち上げに使った荷物を投げ捨てる。
            if ( ClientCapability.IsMemorySizeSmall() ) {
                AssetLoader.Clear( AssetLoader.AssetType.None );
                yield return null;

                System.GC.Collect();
                yield return null;

                yield return Resources.UnloadUnusedAssets();
            }

            // Taps are ignored by TapToStart until this state is set on the next line.
            titleController.ShowTapToStart();
            state = State.WaitForTapToStart;
            SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKeyForce( false );

            yield return null;
        }

        /// <summary>
        /// For each Initialize status, the loader is re-initialised with the inverse of Downloading
        /// and updated with the progress until the status changes or loading is done. The bar is
        /// then set to 100 and waits for IsFinish. For example, when the status moves from 1 to 2,
        /// the inner loop exits, the bar fills, and the outer loop starts again for status 2.
        /// </summary>
        private IEnumerator ProgresssingLoader() {
            while ( !this.initialize.Done ) {
                loader.Init( !this.initialize.Downloading );
                this.prevInitializedStatus = this.initialize.Status;

                while ( !this.initialize.Done && this.prevInitializedStatus == this.initialize.Status ) {
                    loader.SetProgress( this.initialize.Status, this.initialize.MaxStatus );
                    loader.Set( this.initialize.Percent );
                    yield return null;
                }

                loader.Set( 100 );
                // ローディングが終わっていないのなら、待ちぼうける
                while ( !loader.IsFinish() ) {
                    yield return null;
                }
                yield return new WaitForSeconds( 0.05f );
            }
        }

        public void TapToStart() {
            // Moving to OpeningAnimationStarted before GoNextScene makes later taps return here.
            if ( this.state != State.WaitForTapToStart ) {
                return;
            }
            
            NoranecoSoundEngine.GetInstance().Play("se_common_ok");
            Toast.SharedInstance().ClearMessages();
            NoranecoSoundEngine.GetInstance().StopAll( Jalsato.Service.Noraneco.Sound.SoundParameter.Category.BGM );
            state = State.OpeningAnimationStarted;

            GoNextScene();
        }

        private IEnumerator CoroutineInputPlayerName() {
            // The name step is skipped when the tutorial flag says a name was entered, or when the
            // player data already holds a non-empty name. In that second case the flag is not set.
            if ( Singleton<TutorialManager>.Instance.IsPlayerEnteredName() ) {
                yield break;
            }

            // ログ保存
            Singleton<TutorialManager>.Instance.SaveKPILog( TutorialManager.KPI_LOG_ID_PLAYER_NAME_INPUT );

            // The player's name cannot be read until GameDataManager exists.
            while ( GameDataManager.Instance == null ) {
                yield return null;
            }

            string name = GameDataManager.Instance.player.name;
            if ( !string.IsNullOrEmpty( name ) ) {
                yield break;
            }

            // The name modal is opened again for as long as the submitted text is empty; the
            // tutorial flag is set only after a non-empty name is read.
            while ( string.IsNullOrEmpty( name ) ) {
                nameModal = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS" , "mws2") as ModalWindowSController;
                nameModal.SetPlayerNameMode( string.Empty );
                while (!nameModal.playerNameInputWidget.done) {
                    yield return null;
                }
                name = nameModal.playerNameInputWidget.inputField.text;
            }

            Singleton<TutorialManager>.Instance.SetPlayerEnteredName();
        }

        private void GoNextScene() {
            //シーン切り替え中
            if (isSceneInitiated) return;

            // When the opening movie has not been played, the performance and storyboard are built
            // and a skip button that ends in FinishOpeningScene is added. Otherwise the code goes
            // straight to the tutorial.
            if ( !Singleton<TutorialManager>.Instance.IsOpeningMoviePlayed() ) {
                isSceneInitiated = true;

                // storyboardController is filled through the ref argument and is hidden until the
                // title fade completes.
                battlePerformance = OpeningUtility.InitializeOpeningPerformance( ref storyboardController );

                skipController = Jalsato.Service.Common.UIManager.instance.AddView("skipPerformer") as SkipPerformerController;

                skipController.SetCallback( FinishOpeningScene );

                storyboardController.Hide();

                // チュートリアルの状態を次に引き継いでおく。
                Singleton<TutorialManager>.Instance.SetProgress( GameData.Player.BasicTutorial.Progress.Tutorial1 );

                // ログ保存
                Singleton<TutorialManager>.Instance.SaveKPILog( TutorialManager.KPI_LOG_ID_BATTLE1_START_DEMO );

                // When FadeSelf completes, the title is deactivated, the title effect view is
                // removed and the storyboard is shown.
                titleController.FadeSelf(0f, 1f, ()=> {
                    titleController.gameObject.SetActive(false);
                    Jalsato.Service.Common.UIManager.instance.RemoveView("openingTitleEffect");
                    storyboardController.gameObject.SetActive(true);
                });
            } else {
                isSceneInitiated = true;
                Singleton<TutorialManager>.Instance.GoTutorial();
            }
        }

        public override void Destroy() {
            base.Destroy();
        }

        /// <summary>
        /// Does not call the base OnExit. It tears down the performance, then waits for AssetLoader
        /// to unload the opening stage scene.
        /// </summary>
        public override IEnumerator OnExit() {
            DestroyPerformance();

            yield return SingletonMonoBehaviour<AssetLoader>.Instance.UnloadScene( OpeningGameStartConfig.stageId );

            yield return null;
        }

        /// <summary>
        /// Destroys effect.
        /// </summary>
        private void DestroyPerformance() {
            // battlePerformance is null when GoNextScene took the tutorial branch. The camera
            // condition matches the one in OnEnter, so the captured texture is released only where
            // it was turned on.
            if ( battlePerformance != null ) {
                battlePerformance.DestroyPerformance();
            }

            if ( !Settings.SharedInstance().AllowedEnegySave() && !ClientCapability.IsMemorySizeSmall() ) {
                MapCamera.Instance.NotUseCapturedTexture();
            }

            if( OverallEffect.ExistsInstance() ) {
                OverallEffect.SharedInstance().Refresh();
            }
        }

        /// <summary>
        /// Reads the same tutorial flag that OnBeforeEnter checks to decide whether to show the
        /// terms modal.
        /// </summary>
        public static bool IsTermsOfServiceAgreed {
            get {
                return Singleton<TutorialManager>.Instance.IsPlayerSignedAgreement();
            }
        }
        /// <summary>
        /// Callback of the terms modal. It raises startInitialization first so OnEnter can proceed,
        /// then records the agreement and sets tutorial progress to Tutorial1.
        /// </summary>
        private void AgreeTermsOfService() {
            startInitialization = true;
            Singleton<TutorialManager>.Instance.SetPlayerSignedAgreement();
            Singleton<TutorialManager>.Instance.SetProgress( GameData.Player.BasicTutorial.Progress.Tutorial1 );
        }
    }
}
