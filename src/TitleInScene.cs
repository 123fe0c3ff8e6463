/*
 * Runs the opening title-in sequence. A generic storyboard plays over a title-in view, and the
 * storyboard's callbacks drive the awakening and title animations and their sound effects.
 * OnBeforeEnter clears loaded assets, adds the storyboard and title-in views, and calls
 * AsyncInitialize. AsyncInitialize sets up the storyboard, registers its callbacks, and waits
 * until the storyboard is ready before giving it its resources. The two delay coroutines are
 * created in AsyncInitialize, started on the GameSceneManager by storyboard callbacks, and stopped
 * in OnExit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
  public class TitleInScene : BaseScene<StoryBoardScene.State>
  {
    public enum State
    {
      Initializing,

      WaitForAuthentication,
      WaitForPlayerData,
    }

    // コントローラー
    StoryboardController storyboardController;
    TitleInController titleInController;

    // バトル情報
    BattleInfo battleInfo;
    
    // 一連のシーンが辿り終わったか
    bool isStartSkit = false;

    //
    // STATIC
    //

    protected TitleInScene () : base(SceneType.TitleIn) {}

    public static TitleInScene Create()
    {
      return new TitleInScene();
    }
    //
    // IMPLEMENTS BASESCENE
    //

    public override IEnumerator OnBeforeEnter()
    {
      // Records a tutorial KPI log entry before any asset work begins.
      Singleton<TutorialManager>.Instance.SaveKPILog(
        TutorialManager.KPI_LOG_ID_GENERIC2,
        false
      );

      yield return base.OnBeforeEnter();
      // Clears the loader's references, waits one frame so they are gone, then has Unity unload
      // assets that nothing references anymore.
      AssetLoader.Clear();
      yield return null; // ファイル参照が消えるように１フレーム待つ
      yield return Resources.UnloadUnusedAssets();

      SetCommonFrame();

      // csvから読み込んだ台詞リストを、台詞収集に渡す
      storyboardController = UIManager.instance.AddView("Storyboard", null) as StoryboardController;

      // The storyboard is created hidden; OnEnter later fades it in and shows it.
      storyboardController.Hide();

      titleInController = UIManager.instance.AddView("titleIn", null) as TitleInController;
      // The awakening entry animation starts now, while initialization continues behind it.
      titleInController.awakening.OnEntryAnimation();
      
      if (commonFrameController != null)
      {
        commonFrameController.gameObject.SetActive(false);
      }

      yield return AsyncInitialize();

      // The temporary background is hidden only after AsyncInitialize has finished.
      var background = GameSceneManager.Instance.GetTemporaryBackground();

      background.gameObject.SetActive(false);

      // あると一瞬ロード画面が見えやすくなる
      yield return new WaitForEndOfFrame();
    }

    public override void Destroy()
    {
      sceneViews.Clear();
      base.Destroy();
    }

    /// <summary>
    /// Requests four bundles plus the home stage bundle without waiting for them, then polls
    /// AssetLoader.allAssetsReady once per frame until everything has loaded.
    /// </summary>
    protected override IEnumerator PreloadAssets() 
    {
      string[] requiredAssets = {
        "sounds/se/home.unity3d",
        "ui/uiimage/openingtalk.unity3d",
        "ui/uiimage/talk.unity3d",
        "ui/storyboard/generic/2.unity3d"
      };

      AssetLoader.LoadAssets(requiredAssets,
        AssetLoader.AssetType.NoBattle,
        false);
      
      AssetLoader.LoadAsset(
        Map.Stage.GetAssetBundlePath("home_001_0", true)
      );

      while(!AssetLoader.allAssetsReady)
      {
        yield return null;
      }
    }

    public override IEnumerator OnAfterExit()
    {
      // 共通SE、VOICEのキャッシュを削除
      // 必ずOnExitメソッドより前に実行すること！
      Sound.SoundUtility.ReleaseAllCacheAndAssetBundles();
      SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;

      // Both views are removed before the frame wait and the bundle unload.
      UIManager.instance.RemoveView("Storyboard");
      UIManager.instance.RemoveView("titleIn");

      yield return new WaitForEndOfFrame();
      AssetLoader.UnloadAssets(new string[]{
        "ui/uiimage/openingtalk.unity3d",
        "ui/storyboard/generic/2.unity3d",
      });
      // 絶対にこの処理削ってはいけない(Toast)
      yield return Resources.UnloadUnusedAssets();
      yield return base.OnAfterExit();
    }

    public override IEnumerator OnExit()
    {
      // Either coroutine may still be waiting in its WaitForSeconds. Stopping them keeps their
      // later animation steps from touching the title-in view after exit. They are null only if
      // AsyncInitialize never ran.
      if (delayPlaybackCo != null)
      {
        SingletonMonoBehaviour<GameSceneManager>.Instance.StopCoroutine(delayPlaybackCo);
      }

      if (delayTitleInSwapCo != null)
      {
        SingletonMonoBehaviour<GameSceneManager>.Instance.StopCoroutine(delayTitleInSwapCo);
      }
      NoranecoSoundEngine.GetInstance().StopAll(Sound.SoundParameter.Category.SE);
      SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;

      yield return base.OnExit();
    }

    public override IEnumerator OnEnter()
    {
      // UI events are enabled here and disabled again in OnExit and OnAfterExit.
      SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = true;
      
      yield return base.OnEnter();
      storyboardController.background.gameObject.SetActive(true);
      // The background starts active but fully transparent. The FadeSelf completion callback then
      // shows the storyboard, loads its frame and enables the progress button.
      storyboardController.background.color = new Color(1,1,1,0);

      storyboardController.FadeSelf(1f, 0.2f, () => {
        storyboardController.Show();
        storyboardController.LoadFrame(true);
        storyboardController.progressButton.interactable = true;
      });
    }

    //
    // METHODS
    //
    private IEnumerator delayTitleInSwapCo;
    private IEnumerator delayPlaybackCo;

    /// <summary>
    /// Waits for the given seconds, then plays the title-in animation; it is started from
    /// onPlayTitleIn.
    /// </summary>
    private IEnumerator DelayPlayback(float seconds)
    {
      yield return new WaitForSeconds(seconds);
      titleInController.titleIn.OnTitleInAnimation();
    }

    /// <summary>
    /// Starts the awakening exit animation and switches to the title background at once. After the
    /// delay, it hides the awakening objects and starts the title-in entry animation.
    /// </summary>
    private IEnumerator DelayTitleInSwap(float seconds)
    {
      titleInController.awakening.OnExitAnimation();
      titleInController.background.sprite = AssetLoader.GetLoadedSprite(
        "ui/background/sbg_031_001.unity3d",
        "sbg_031_001"
      );
      titleInController.backgroundCG.alpha = 1;
      yield return new WaitForSeconds(seconds);
      titleInController.effectCameraAwakeing.gameObject.SetActive(false);
      titleInController.awakening.gameObject.SetActive(false);
      titleInController.titleIn.gameObject.SetActive(true);
      titleInController.titleIn.OnEntryAnimation();
    }

    // 非同期で初期化を行う場合はこちらに記述
    private IEnumerator AsyncInitialize()
    {
      StoryCollection storyCollection = StoryboardUtility.GetStoryboard(2, StoryCollectionType.Generic);
      // A high sorting order keeps the storyboard canvas drawn above the other views.
      storyboardController.GetComponent<Canvas>().sortingOrder = 9102;
      
      storyboardController.isStorySeen = false;
      // GoNextTutorial is handed to the storyboard setup, and the storyboard decides when it is
      // called.
      storyboardController.SetupAsync(storyCollection, StoryCommands.DialogueType.Generic, true, GoNextTutorial);
      titleInController.titleIn.gameObject.SetActive(false);
      storyboardController.PreloadData(StoryCommands.DialogueType.Generic);

      if (commonFrameController != null) commonFrameController.gameObject.SetActive(false);
      titleInController.gameObject.SetActive(true);
      titleInController.titleIn.gameObject.SetActive(false);

      NoranecoSoundEngine.GetInstance().Play("se_home_titlein_awake", false, 0.5f);

      // Hides the scene locator, replaces the first awakening sound with the second, and hides the
      // progress button until onPlayAwakeDone shows it again.
      storyboardController.onPlayAwake = () => {
        // 封印指輪装着演出
        LeanTween.alphaCanvas(storyboardController.sceneLocator, 0, 0.1f);
        NoranecoSoundEngine.GetInstance().StopAll(Sound.SoundParameter.Category.SE, true);
        NoranecoSoundEngine.GetInstance().Play("se_home_titlein_awake2", false, 0.5f);
        titleInController.awakening.OnNextAnimation();
        storyboardController.progressButton.gameObject.SetActive(false);
      };
      
      // Both enumerators are built now so that OnExit can stop them. They only begin running when
      // the callbacks below start them on the GameSceneManager.
      delayPlaybackCo = DelayPlayback(1f);
      delayTitleInSwapCo = DelayTitleInSwap(1f);

      storyboardController.onPlayAwakeDone = () => {
        LeanTween.alphaCanvas(storyboardController.sceneLocator, 1f, 0.1f);
        NoranecoSoundEngine.GetInstance().StopAll(Sound.SoundParameter.Category.SE, true);
        SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(delayTitleInSwapCo);
        storyboardController.progressButton.gameObject.SetActive(true);
      };

      // voice終了演出
      storyboardController.onPlayTitleIn = () => {
        titleInController.effectCameraAwakeing.SetActive(false);
        titleInController.awakening.gameObject.SetActive(false);
        titleInController.titleIn.gameObject.SetActive(true);
        // Shows the title-in object immediately and starts the delayed title-in animation, while
        // the storyboard background and locator fade out.
        SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(delayPlaybackCo);
        LeanTween.alpha(storyboardController.background.rectTransform, 0f, 0.1f);
        LeanTween.alphaCanvas(storyboardController.sceneLocator, 0f, 0.1f);
        storyboardController.progressButton.gameObject.SetActive(false);
      };

      storyboardController.onPlayTitleInDone = () => {
      };
      
      while (!storyboardController.isReady) yield return null;

      // Resources are fetched only after the loop above has seen isReady, because they are built
      // from storyboardController.storyPiece. SetResources runs before InitializeRuntime.
      List<StoryResource> resourceData = StoryboardUtility.GetStoryboardResource(
        storyboardController.storyPiece,
        // ゲーム内参照ファイルを読み込んだ直後なので、スキップで良い
        false,
        AssetLoader.AssetType.None
      );
      storyboardController.SetResources(resourceData);
      storyboardController.InitializeRuntime();
      
    }

    /// <summary>
    /// Sends the data-download-start conversion event, then changes to the home scene in its
    /// Initialize state.
    /// </summary>
    public void GoNextTutorial()
    {
      Ads.Send(Ads.CVID.PLAY_DATA_DOWNLOAD_START);
      SceneChangeUtility.ChangeHomeScene(true, HomeScene.InitState.Initialize);
    }
  }


}
