/*
 * Shows the title screen while the game initializes, then waits for a tap to move on.
 * OnBeforeEnter creates the title and loading views and a new Initialize object. OnEnter steps
 * that object once per frame and advances the ProgresssingLoader enumerator by hand to animate the
 * loading bar. It then waits for story data and a short pause before showing tap-to-start. The
 * state field marks each stage, and TapToStart acts only in WaitForTapToStart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class TitleScene : BaseScene<TitleScene.State>
    {
        public enum State
        {
            Initializing,

            WaitForAuthentication,

            StartLoadingCompletion,
            WaitLoadingCompletion,
            ShowTapToStart,
            WaitForTapToStart,
        }


        // コントローラー
        private TitleController titleController;
        private CommonLoadingController loader;

        // ローダー
        private Initialize initialize;
        /// <summary>
        /// An enumerator advanced by hand from OnEnter, not started as a coroutine.
        /// </summary>
        private IEnumerator progressingLoader;
        /// <summary>
        /// The Initialize status the loading bar is currently showing; a change in status starts a
        /// new bar cycle.
        /// </summary>
        private int prevInitializedStatus;

        protected TitleScene() : base(SceneType.Title)
        {
        }

        public static TitleScene Create()
        {
            return new TitleScene();
        }

        public override IEnumerator OnExit()
        {
            yield return Resources.UnloadUnusedAssets() ;
            yield return base.OnExit();
        }

        public override IEnumerator OnBeforeEnter()
        {
            yield return base.OnBeforeEnter();

            SingletonMonoBehaviour<GameSceneManager>.Instance.InitTapEffect();

            NoranecoSoundEngine.GetInstance().Play("bgm_op");

            UICharacterCache.Initialize();

            // コントローラーの生成
            sceneViews = new Dictionary<string, NoranecoViewController>();
            sceneViews.Add("title", UIManager.instance.AddView("title", null) as NoranecoViewController);
            sceneViews.Add("commonLoading", UIManager.instance.AddView("commonLoading", null) as NoranecoViewController);

            // ローダーの準備
            loader = sceneViews["commonLoading"] as CommonLoadingController;
            loader.SetLayoutForNormalTitle();
            loader.Init();
            loader.SetFontColor(Color.black, Color.black);
            // The loader is configured now but stays hidden until OnEnter.
            loader.gameObject.SetActive(false);

            // ローダーを徐々に進行させるコルーチンの準備
            progressingLoader = ProgresssingLoader();
            // The enumerator is created here, but it runs only when OnEnter calls MoveNext on it.
            prevInitializedStatus = 0;

            state = State.WaitForAuthentication;

            initialize = new Initialize();

            titleController = sceneViews["title"] as TitleController;

            yield return UIUtility.PreloadCommonlyUsedControllers();
            var commonFrame = (CommonFrameController)UIManager.instance.GetView("commonFrame");
            if (commonFrame != null)
            {
                commonFrame.SetTitleMode();
            }
        }



        public override IEnumerator OnEnter()
        {
            UIUtility.PlaySceneBGM(this.sceneType);

            var temporaryBg = GameSceneManager.Instance.GetTemporaryBackground();
            if (temporaryBg != null && temporaryBg.gameObject.activeSelf)
            {
                temporaryBg.gameObject.SetActive(false);
            }

            loader.gameObject.SetActive(true);

            var userId = 0;

            titleController.Init(() => { TapToStart(); });

            // 初期化を呼び、初期化が完了するまでループ
            while (!initialize.Done)
            {
                initialize.Update();

                // UserIDの取得処理が暗黙的になっている
                if (userId == 0 && NoranecoMain.Instance != null && NoranecoMain.Instance.UserId != 0)
                {
                    // The user ID is shown on the first frame NoranecoMain reports a nonzero ID;
                    // the nonzero userId then keeps this block from running again.
                    userId = NoranecoMain.Instance.UserId;
                    
                    titleController.SetUserID(userId);
                    titleController.SetBuildVersion("1.0.27354");
                }

                // Runs one step of the loader animation per frame. Each yield inside it, including
                // the WaitForSeconds, only ends that step, because no coroutine scheduler runs
                // this enumerator.
                progressingLoader.MoveNext();
                yield return null;
            }
            state = State.StartLoadingCompletion;

            yield return null;

            // Initialization can finish before the player's story data is loaded, so the scene
            // also waits for that flag.
            while(!GameDataManager.Instance.player.story.isLoaded)
            {
                yield return null;
            }

            // 終盤の演出終了まで少し待機
            state = State.WaitLoadingCompletion;
            // About a third of a second of frames lets the loader's final animation play out
            // before the loader is hidden.
            var timeEnd = Time.time + 0.3333f;
            while (Time.time < timeEnd)
            {
                yield return null;
            }

            state = State.ShowTapToStart;

            loader.gameObject.SetActive(false);
            titleController.ShowTapToStart();

            state = State.WaitForTapToStart;

            // The tutorial manager is set up once tap-to-start can be used, before GoNextScene can
            // query it.
            Singleton<TutorialManager>.Instance.Init();

            yield return null;

            // Weapon and character loading start one frame after tap-to-start appears, with no
            // callbacks.
            GameDataManager.Instance.player.LoadWeapons(null);
            GameDataManager.Instance.player.LoadCharacters(null);
        }

        /// <summary>
        /// Runs one cycle per Initialize status. It shows progress while the status stays the same,
        /// fills the bar to 100, waits for the loader to report finished, and then starts over for
        /// the next status, until initialize.Done.
        /// </summary>
        private IEnumerator ProgresssingLoader()
        {
            while (!initialize.Done)
            {
                // 再ダウンロードが必要な場合はトップページへのリンクを表示する
                loader.Init(!initialize.Downloading);
                prevInitializedStatus = initialize.Status;

                while (!initialize.Done && prevInitializedStatus == initialize.Status)
                {
                    loader.SetProgress(initialize.Status, initialize.MaxStatus);
                    loader.Set(initialize.Percent);
                    yield return null;
                }
                loader.Set(100);

                while (!loader.IsFinish())
                {
                    yield return null;
                }
                yield return new WaitForSeconds(0.05f);
            }
        }

        public void TapToStart()
        {
            // Taps before loading completes are ignored, since the callback is already registered
            // in OnEnter before the state reaches WaitForTapToStart.
            if (state != State.WaitForTapToStart)
            {
                return;
            }

            Toast.SharedInstance().ClearMessages();
            // Without agreement, the terms modal opens, and only its confirm callback records
            // agreement and continues. With agreement, the OK sound plays and the scene moves on
            // at once.
            if (!IsTermsOfServiceAgreed)
            {
                var termsModal = (ModalWindowMController)UIManager.instance.AddView("modalWindowM", "terms");
                termsModal.SetTermsMode(() =>
                {
                    AgreeTermsOfService();
                    GoNextScene();
                });
            }
            else
            {
                NoranecoSoundEngine.GetInstance().Play("se_common_ok");
                GoNextScene();
            }
        }

        /// <summary>
        /// Goes to the home scene if the extension tutorial is finished; otherwise hands control to
        /// the tutorial.
        /// </summary>
        private void GoNextScene()
        {
            if (Singleton<TutorialManager>.Instance.IsEndExtentionTutorial())
            {
                SceneChangeUtility.ChangeHomeScene(true, HomeScene.InitState.Initialize);
            }
            else
            {
                Singleton<TutorialManager>.Instance.GoTutorial();
            }

        }

        #region implemented abstract members of BaseScene

        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion

        /// <summary>
        /// The agreement state is kept by TutorialManager, so this returns whatever it has stored
        /// for the player.
        /// </summary>
        public static bool IsTermsOfServiceAgreed
        {
            get
            {
                return Singleton<TutorialManager>.Instance.IsPlayerSignedAgreement();
            }
        }

        private void AgreeTermsOfService()
        {
            Singleton<TutorialManager>.Instance.SetPlayerSignedAgreement();
        }
    }
}
