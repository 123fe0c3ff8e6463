/*
 * Holds one scene manager that owns the active scene, calls its per-frame update and runs each
 * scene change as a coroutine. Fade starts ChangeSceneCoroutine, which runs the old scene's exit
 * hooks, destroys every UI view and the old scene, then runs the new scene's entry hooks. The swap
 * is wrapped either in a camera fade to black or in a loading-frame transition. The escape key is
 * guarded by a lock count shared by transitions, the under-communication indicator and the input
 * guard; the two shouldUnlock flags pair each of those locks with one release. Update clears the
 * running transition's handle one frame after it ends, and only then does Fade accept the next
 * request.
 */
using Jalsato.Ville;
using System.Collections;
using System;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GameSceneManager : SingletonMonoBehaviour<GameSceneManager>
    {
        /// <summary>
        /// ChangeSceneCoroutine picks BlackFade when the camera fades to black and AlphaFade for
        /// the loading-frame path.
        /// </summary>
        public enum TransitionType
        {
            BlackFade,
            AlphaFade,
            Cut,
            Normal,
        }

        /// <summary>
        /// Carries state across scene changes; Awake starts it as QuestScene with no character, and
        /// GuildBattleHomeScene writes its scene type and episode id before starting a battle.
        /// </summary>
        public class SceneInfo
        {
            public ICharacter selectedCharacter;
            public int masterStoryEpisodeId;
            public SceneType sceneType;
        }

        public TransitionType transitionType { get; private set; }
        public IBaseScene currentScene { get; private set; }
        public SceneInfo savedSceneInfo { get; set; }
        /// <summary>
        /// Accumulates frame time in Update and wraps at ANIMATION_TIME_MAX, so it stays near [0,
        /// 10000]; e.g. 9999.99 plus 0.02 becomes 0.01.
        /// </summary>
        public float animationTimer { get; private set; }
        public bool isEnableEscapeKey
        {
            get
            {
                // The key works when no lock is outstanding, or when forced on, whatever the
                // count.
                return (escapeKeyLockCount <= 0) || forceEscapeKeyEnabled;
            }
        }
        /// <summary>
        /// Raised once per frame by LoadingCoroutine while that coroutine runs; StartLoadingUIImage
        /// drops all subscribers.
        /// </summary>
        public event Action loadingEvent;              //  scene change時のローディングイベント
        /// <summary>
        /// The forced flag overrides the lock count, and every scene transition resets it to false.
        /// </summary>
        public void SetEnableEscapeKeyForce(bool b)
        {
            forceEscapeKeyEnabled = b;
        }
        public bool IsEscapeKeyEnabledForce()
        {
            return forceEscapeKeyEnabled;
        }
        /// <summary>
        /// Acts as a counted lock: each false adds one, each true removes one, and the count never
        /// drops below zero, so a true with no locks is ignored. Two false calls then one true
        /// leave the count at 1 and the key disabled.
        /// </summary>
        public void SetEnableEscapeKey(bool b)
        {
            if (b)
            {
                if (1 <= escapeKeyLockCount)
                {
                    escapeKeyLockCount--;
                }
            }
            else
            {
                escapeKeyLockCount++;
            }
        }

        private void Awake()
        {
            CheckInstance();

            currentScene = null;
            Init();
            // The enumerator must exist before StartLoadingUIImage runs it; keeping the same
            // instance lets StopLoadingUIImage stop it by reference.
            loadingCoroutine = LoadingCoroutine();
            StartLoadingUIImage();

            savedSceneInfo = new SceneInfo();
            savedSceneInfo.sceneType = SceneType.QuestScene;
            savedSceneInfo.selectedCharacter = null;

            escapeKeyLockCount = 0;

            transitionCount = 0;
        }

        /// <summary>
        /// Loops forever, raising loadingEvent at most once per frame; the null check skips frames
        /// with no subscribers.
        /// </summary>
        private IEnumerator LoadingCoroutine()
        {
            while (true)
            {
                if (loadingEvent != null)
                {
                    loadingEvent();                             //  loadingEvent発行
                }
                yield return null;
            }
        }

        public void StartLoadingUIImage()
        {
            loadingEvent = null;
            StartCoroutine(loadingCoroutine);
        }

        public void StopLoadingUIImage()
        {
            StopCoroutine(loadingCoroutine);
        }

        /// <summary>
        /// Creates the shared views through UIManager and marks each one externally managed; all
        /// but the tap effect start hidden, and the temporary background is created last.
        /// </summary>
        void Init()
        {
            cachedUnderCommunicationController = Common.UIManager.instance.AddView("underCommunication") as UnderCommunicationController;
            cachedUnderCommunicationController.externalManageFlag = true;
            cachedUnderCommunicationController.gameObject.SetActive(false);

            commonFrameController =
                Common.UIManager.instance.AddView("commonFrame") as CommonFrameController;
            commonFrameController.externalManageFlag = true;
            commonFrameController.gameObject.SetActive(false);

            //  元になるテクスチャのサンプリング設定弄られてしまうみたいなのでPointに戻す（おそらくフォントの問題）
            UIText widget = commonFrameController.GetComponentInChildren<UIText>();
            widget.font.material.mainTexture.filterMode = FilterMode.Point;

            //  タップエフェクト
            tapEffect =
                Common.UIManager.instance.AddView("tapEffect") as TapEffectController;
            tapEffect.externalManageFlag = true;

            inputGuard =
                Common.UIManager.instance.AddView("inputGuard") as InputGuardController;
            inputGuard.externalManageFlag = true;
            inputGuard.gameObject.SetActive(false);

            CreateTemporaryBackground();
        }

        /// <summary>
        /// The scene update is skipped while isTransitioning is set. When there is no current scene
        /// and shouldFade is false, StartNowLoading never runs, so the flag stays false.
        /// </summary>
        private void Update()
        {
            if (currentScene != null && !isTransitioning)
            {
                currentScene.OnUpdate();
            }

            animationTimer += Time.deltaTime;
            if (animationTimer > ANIMATION_TIME_MAX)
            {
                animationTimer -= ANIMATION_TIME_MAX;
            }

            // Clearing the handle one frame after the coroutine sets hasSceneChanged is what lets
            // Fade accept the next transition.
            if (hasSceneChanged && changeSceneCoroutine != null)
            {
                changeSceneCoroutine = null;
                hasSceneChanged = false;
            }
        }

        /// <summary>
        /// Ignores a null scene and any request made while a transition is still running or not yet
        /// cleared by Update. shouldFade chooses the camera fade over the loading frame.
        /// </summary>
        public void Fade(IBaseScene nextScene, float duration, bool shouldFade = false)
        {
            if (nextScene == null)
            {
                return;
            }
            if (changeSceneCoroutine != null)
            {
                return;
            }
            changeSceneCoroutine = ChangeSceneCoroutine(nextScene, duration, shouldFade);

            // Reset so Update cannot clear the new handle before this coroutine reaches its end.
            hasSceneChanged = false;
            StartCoroutine(changeSceneCoroutine);
        }

        /// <summary>
        /// ExecuteInAdvance runs first so the next scene's work overlaps the outgoing transition.
        /// The fade-out runs alongside the old scene's OnExit, and both are awaited before
        /// OnAfterExit and teardown.
        /// </summary>
        private IEnumerator ChangeSceneCoroutine(IBaseScene nextScene, float duration, bool shouldFade)
        {
            transitionCount++;

            SetEnableEscapeKey(false);

            transitionType = shouldFade ? TransitionType.BlackFade : TransitionType.AlphaFade;

            if (nextScene != null)
            {
                nextScene.ExecuteInAdvance();
            }

            // Stays null when not fading and no scene is current, so the first scene shown on the
            // loading path has no exit-side transition.
            Coroutine startTransition = null;
            if (shouldFade)
            {
                startTransition = StartCoroutine(FadeOut(duration));
            }
            else
            {
                if (currentScene != null)
                {
                    PlayUnderCommunication(false);
                    commonFrameController.FadeOut();
                    startTransition = StartCoroutine(StartNowLoading());
                }
            }

            if (currentScene != null)
            {
                yield return StartCoroutine(currentScene.OnExit());                 // 最初のActionでReleaseしない場合はここでUnload
            }

            if (startTransition != null)
            {
                // Waiting here ensures the fade or loading start has also finished, since it ran
                // in parallel with OnExit.
                yield return startTransition;
            }

            if (currentScene != null)
            {
                yield return StartCoroutine(currentScene.OnAfterExit());            // ReleaseしてUnloadしない場合にオーバレイ
            }

            Common.UIManager.instance.DestroyAll();
            inputGuard.gameObject.SetActive(false);

            escapeKeyLockCount = 0;
            forceEscapeKeyEnabled = false;
            shouldUnlockEscapeKay = false;
            shouldUnlockGuardInput = false;
            SetEnableEscapeKey(false);

            if (currentScene != null)
            {
                currentScene.Destroy();
            }
            
            // On small-memory devices a full GC and asset unload runs when the count exceeds
            // EXEC_GC_COUNT, i.e. on every fourth transition: the count reaches 4, which is
            // greater than 3, and resets to 0.
            if (ClientCapability.IsMemorySizeSmall() && transitionCount > EXEC_GC_COUNT)
            {
                GC.Collect();
                Resources.UnloadUnusedAssets();
                transitionCount = 0;
            }
            
            // Copied before currentScene is replaced, so the new scene can tell which scene it
            // came from.
            if (currentScene != null)
            {
                nextScene.prevSceneType = currentScene.sceneType;
            }

            currentScene = nextScene;
            if (currentScene != null)
            {
                yield return StartCoroutine(currentScene.OnBeforeEnter()); 
            }

            Coroutine endTransition;
            // The fade path shows the frame at once and fades the camera back from black; the
            // other path fades the frame in and stops the indicator through EndNowLoading.
            if (shouldFade)
            {
                commonFrameController.FadeInImmediate();
                endTransition = StartCoroutine(FadeIn(duration));
            }
            else
            {
                commonFrameController.FadeIn();
                endTransition = StartCoroutine(EndNowLoading());
            }

            yield return endTransition;

            if (currentScene != null)
            {
                yield return StartCoroutine(currentScene.OnEnter());
            }

            // Tells Update to release changeSceneCoroutine on the next frame.
            hasSceneChanged = true;
            SetEnableEscapeKey(true);
        }

        /// <summary>
        /// Starts the indicator without the black background from the callback given to
        /// FadeToBlack, then polls IsFading each frame until the fade ends.
        /// </summary>
        private IEnumerator FadeOut(float duration)
        {
            isTransitioning = true;
            CameraFade.FadeToBlack(duration, 0,() => {
                PlayUnderCommunication(false);
            });

            while (CameraFade.IsFading())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stops the indicator, releasing its lock, before fading in; isTransitioning is cleared
        /// only after the fade, so scene updates resume then.
        /// </summary>
        private IEnumerator FadeIn(float duration)
        {
            StopUnderCommunication();
            CameraFade.FadeFromBlack(duration, 0, null);

            while (CameraFade.IsFading())
            {
                yield return null;
            }

            isTransitioning = false;
        }

        /// <summary>
        /// Switches the common frame to transition mode only while it is active, then yields one
        /// frame.
        /// </summary>
        private IEnumerator StartNowLoading()
        {
            isTransitioning = true;
            
            if (commonFrameController.gameObject.activeSelf==true)
            {
                commonFrameController.SetTransitionMode();
            }
            
            yield return null;
        }

        private IEnumerator EndNowLoading()
        {
            StopUnderCommunication();
            isTransitioning = false;
            yield return null;
        }

        /// <summary>
        /// Each call adds a lock, but the pairing flag is a single bool, so StopUnderCommunication
        /// releases at most one. Two Play calls followed by one Stop leave one lock until the next
        /// transition resets the count.
        /// </summary>
        public void PlayUnderCommunication(bool useBlackBg = true)
        {
            cachedUnderCommunicationController.Play(useBlackBg);
            SetEnableEscapeKey(false);
            shouldUnlockEscapeKay = true;
        }
        public void StopUnderCommunication()
        {
            cachedUnderCommunicationController.Stop();
            if (shouldUnlockEscapeKay)
            {
                SetEnableEscapeKey(true);
            }
            shouldUnlockEscapeKay = false;
        }

        /// <summary>
        /// Repeated true calls take only one lock, and false releases it only if this guard took
        /// it.
        /// </summary>
        public void GuardInput(bool flag)
        {
            inputGuard.gameObject.SetActive(flag);
            if (flag)
            {
                if (!shouldUnlockGuardInput)
                {
                    SetEnableEscapeKey(false);
                    shouldUnlockGuardInput = true;
                }
            }
            else
            {
                if (shouldUnlockGuardInput)
                {
                    SetEnableEscapeKey(true);
                    shouldUnlockGuardInput = false;
                }
            }
        }

        public void InitTapEffect()
        {
            tapEffect.Init();
        }

        public void ShowTapEffect(bool flag)
        {
            tapEffect.SetShowFlag(flag);
        }

        public void CreateTapEffectRenderTarget()
        {
            tapEffect.CreateRenderTarget();
        }

        public void ReleaseTapEffectRenderTarget()
        {
            tapEffect.ReleaseRenderTarget();
        }

        // スナップ撮影など、一時的に撮りたいシーンへ描画するためのバックグラウンドを返します。
        public TemporaryBackgroundController GetTemporaryBackground()
        {
            return temporaryBackground;
        }

        /// <summary>
        /// Builds the view only when none exists, and always leaves it hidden.
        /// </summary>
        public void CreateTemporaryBackground()
        {
            if (temporaryBackground == null)
            {
                temporaryBackground = Common.UIManager.instance.AddView("temporaryBackground") as TemporaryBackgroundController;
                temporaryBackground.externalManageFlag = true;
            }
            temporaryBackground.gameObject.SetActive(false);
        }

        /// <summary>
        /// The reference becomes null, so GetTemporaryBackground returns null until
        /// CreateTemporaryBackground builds a new view; callers check for that.
        /// </summary>
        public void DestroyTemporaryBackground()
        {
            Common.UIManager.instance.RemoveView(temporaryBackground);
            temporaryBackground = null;
        }

        /// <summary>
        /// Tears down the current scene without a transition; with the field null, Update stops
        /// calling OnUpdate.
        /// </summary>
        public void Destroy()
        {
            if (currentScene != null)
            {
                currentScene.Destroy();
                currentScene = null;
            }
        }
        public void DestroyInstance()
        {
            instance = null;
        }

        private CommonFrameController commonFrameController;
        private UnderCommunicationController cachedUnderCommunicationController;
        private InputGuardController inputGuard;
        private TapEffectController tapEffect;
        private TemporaryBackgroundController temporaryBackground;

        /// <summary>
        /// Set by FadeOut or StartNowLoading and cleared by FadeIn or EndNowLoading; while set,
        /// Update skips the scene update.
        /// </summary>
        private bool isTransitioning = false;

        private const float ANIMATION_TIME_MAX = 10000;

        private const int EXEC_GC_COUNT = 3;   // GC実行回数

        private bool forceEscapeKeyEnabled = false;   //  強制的に有効
        /// <summary>
        /// Number of outstanding escape-key locks; kept at zero or above by SetEnableEscapeKey.
        /// </summary>
        private int escapeKeyLockCount = 0;
        private bool shouldUnlockEscapeKay = false;        //  UnderCommunicationController.Playと対応
        private bool shouldUnlockGuardInput = false;        //  InputGuard.Playと対応

        /// <summary>
        /// Non-null from Fade until Update clears it after the transition finishes; acts as the
        /// busy marker for Fade.
        /// </summary>
        private IEnumerator changeSceneCoroutine;
        private bool hasSceneChanged = false;
        private IEnumerator loadingCoroutine;           //  scene change用ローディングオブジェクト

        private int transitionCount = 0;    // transition累積回数（メモリが厳しい端末で使用する）
    }
}
