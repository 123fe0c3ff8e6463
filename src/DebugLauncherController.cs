/*
 * Builds a debug launcher menu that slides down into place when Init runs, then slides back up and
 * removes itself from UIManager when closed. Init fills the widget with named entries whose
 * actions jump to battles, scenes, popups, tutorial or API sub-lists and device reports, and most
 * of them call Close afterwards. The close button and the modal background also route to Close.
 * The open and close coroutines share the field top as the off position and TIME as the duration.
 * Sub-lists go to a DebugController view that the launcher opens before closing itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Debug launcher controller.
    /// </summary>
    public class DebugLauncherController : NoranecoViewController
    {
        /// <summary>
        /// The debug launcher widget.
        /// </summary>
        public DebugLauncherWidget debugLauncherWidget;

        /// <summary>
        /// The top.
        /// </summary>
        private Vector2 top = new Vector2(0f, 386f);

        /// <summary>
        /// The animation time.
        /// </summary>
        private const float TIME = 0.1f;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            Canvas canvas = GetComponent<Canvas>();
            // Only raises the sort order to 19000, above the loading screen's 14100, so the menu
            // draws over it; this Awake does not call base.Awake.
            canvas.sortingOrder = 19000;
        }

        /// <summary>
        /// Opens the coroutine.
        /// </summary>
        /// <returns>The coroutine.</returns>
        private IEnumerator OpenCoroutine()
        {
            RectTransform rt = debugLauncherWidget.GetComponent<RectTransform>();

            // Slides from top to the origin over TIME (0.1 s). t counts down by frame time, so the
            // weight on start falls from 1 to 0; at t = 0.05 the position is (0, 193).
            Vector2 start = this.top;
            Vector2 end = Vector2.zero;

            float t = TIME;
            while (t > 0f)
            {
                rt.anchoredPosition = (t / TIME) * start + ((TIME - t) / TIME) * end;

                t -= UnityEngine.Time.deltaTime;

                yield return null;
            }

            // The loop exits once t reaches zero or below without writing the end position, so it
            // is set exactly here.
            rt.anchoredPosition = end;
        }

        /// <summary>
        /// Close this instance.
        /// </summary>
        private void Close()
        {
            // Returns at once; the view is removed only when CloseCoroutine finishes.
            StartCoroutine(CloseCoroutine());
        }

        /// <summary>
        /// Goes the battle.
        /// </summary>
        public static void GoBattle()
        {
            int stageId = 0;

            // Takes the id of the first element the master enumeration yields and stops; if the
            // master is empty, the stage id stays 0.
            foreach (var item in Master.StoryEpisode.GetAll())
            {
                stageId = item.Value.id;
                break;
            }

            QuestMapScene.StartSingleModeBattle(stageId, true);
        }

        /// <summary>
        /// Closes the coroutine.
        /// </summary>
        /// <returns>The coroutine.</returns>
        private IEnumerator CloseCoroutine()
        {
            RectTransform rt = debugLauncherWidget.GetComponent<RectTransform>();

            // Starts from the current position rather than the origin, so closing while the open
            // slide is still running continues from wherever the panel is.
            Vector2 start = rt.anchoredPosition;
            Vector2 end = this.top;

            float t = TIME;
            while (t > 0f)
            {
                rt.anchoredPosition = (t / TIME) * start + ((TIME - t) / TIME) * end;

                t -= UnityEngine.Time.deltaTime;

                yield return null;
            }

            rt.anchoredPosition = end;

            // Removal waits for the slide, and the coroutine reaches this point only while this
            // GameObject stays active.
            UIManager.instance.RemoveView(this);
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
        public void Init()
        {
            // Debug settings are initialized before the list is built because the first entry
            // opens their window.
            DebugSetting.Initialize();

            List <DebugLauncherWidget.Item> itemList = new List<DebugLauncherWidget.Item>()
            {
                new DebugLauncherWidget.Item()
                {
                    name = "Debug Setting",
                    action = () =>
                    {
                        DebugSetting.Instance.OpenWindow();
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "バトル直行",
                    action = () =>
                    {
                        GoBattle();
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "CDN error",
                    action = () =>
                    {
                        if (AssetLoader.Instance != null && !string.IsNullOrEmpty(AssetLoader.Instance.cdn))
                        {
                            string errorcdn = string.Empty;
                            string[] tmpArray = AssetLoader.Instance.cdn.Split('/');
                            for (int i = 0; i < tmpArray.Length - 1; ++i)
                            {
                                errorcdn += tmpArray[i] + "/";
                            }
                            errorcdn += "ErrorTest";
                        }
                        Close();
                        NoranecoMain.Instance.Restart(false);
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "no exist asset download",
                    action = () =>
                    {
                        // Requests a bundle named ErrorBundle with AssetType.None, to exercise
                        // loading of an asset that the entry label calls nonexistent.
                        AssetLoader.LoadAssets(new string[] { "ErrorBundle" }, AssetLoader.AssetType.None, false);
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "core profile",
                    action = () =>
                    {
                        // Reports six SystemInfo values as separate toast messages.
                        Toast.SharedInstance().PopupMessage("model name  : " + SystemInfo.deviceModel);
                        Toast.SharedInstance().PopupMessage("cpu type : " + SystemInfo.processorType);
                        Toast.SharedInstance().PopupMessage("core number : " + SystemInfo.processorCount);
                        Toast.SharedInstance().PopupMessage("clock MHz : " + SystemInfo.processorFrequency);
                        Toast.SharedInstance().PopupMessage("system memory size : " + SystemInfo.systemMemorySize);
                        Toast.SharedInstance().PopupMessage("graphics memory size : " + SystemInfo.graphicsMemorySize);
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "Image Test",
                    action = () =>
                    {
                        // Image Test and WebView hand a freshly created test scene to
                        // GameSceneManager.Fade, and unlike most entries they do not call Close.
                        GameSceneManager sceneManager = SingletonMonoBehaviour<GameSceneManager>.Instance;
                        IBaseScene imagetest = ImageTestScene.Create();
                        sceneManager.Fade(imagetest, 0.5f, true);
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "Tutorial",
                    action = () =>
                    {
                        // Tutorial and Sever API each open a DebugController sub-list; the helper
                        // methods close the launcher themselves.
                        MakeTutorialList ();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "Sever API",
                    action = () =>
                    {
                        MakeServerAPIList ();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "stage select",
                    action = () =>
                    {
                        // The stage list prefab is loaded from Resources and instantiated directly
                        // under the UIManager container instead of going through AddView.
                        GameObject debugStageList = (GameObject) UnityEngine.Object.Instantiate (Resources.Load("Prefabs/DevUI/DebugStageList"));
                        debugStageList.transform.SetParent (UIManager.instance.Container);
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "遠征リセット",
                    action = () =>
                    {
                        Toast.SharedInstance().PopupMessage("EXPEDITION RESET");
                        GameDataManager.Instance.player.DevExpeditionReset();
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "HcBoxReceive",
                    action = () =>
                    {
                        UIUtility.DoAfterPurchaseTicket("ticket170");
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "HcBoxConfirm",
                    action = () =>
                    {
                        // Adds the modal window view and puts it in its received-confirm mode with
                        // a sample ticket bonus for ticket170.
                        ModalWindowMController modalWindow = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
                        var rewards = new GameData.LoginBonus.TicketBonusData("ticket170", 1, 4);
                        modalWindow.SetHcBoxReceivedConfirmMode(rewards, null);
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "TitleIn",
                    action = () =>
                    {
                        SceneChangeUtility.ChangeTitleInScene();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "WebView",
                    action = () =>
                    {
                        GameSceneManager sceneManager = SingletonMonoBehaviour<GameSceneManager>.Instance;
                        IBaseScene testScene = WebViewTestScene.Create();
                        sceneManager.Fade(testScene, 0f, false);
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "ErrorPopup",
                    action = () =>
                    {
                        // Shows a network error popup with code 3005, one of whose callbacks
                        // restarts the game.
                        ErrorPopup.Show(ErrorType.Network, 3005, string.Empty, null, () => { NoranecoMain.Instance.Restart(false); }, null);
                        Close();
                    }
                },
                new DebugLauncherWidget.Item()
                {
                    name = "LoadingTips loop",
                    action = () =>
                    {
                        // The loading view removes itself through the callback passed to
                        // InitForDownloadAllAsset.
                        LoadingController loading = UIManager.instance.AddView("loading", null) as LoadingController;
                        loading.InitForDownloadAllAsset(() => { UIManager.instance.RemoveView(loading); });
                        loading.SetLoadingDataList();
                        Close();
                    }

                },
                new DebugLauncherWidget.Item()
                {
                    name = "CustomURL",
                    action = () =>
                    {
                        // Feeds the parser two custom URLs that differ only in the fr value.
                        UIUtility.ParseCustomURL("wfsnoraneco0://lynx?fr=" + 400000000);
                        UIUtility.ParseCustomURL("wfsnoraneco0://lynx?fr=" + 132956686);
                        Close();
                    }

                }
            };

            // The widget gets its items first; then the close button and the modal background are
            // both wired to Close, and only then does the slide-in start.
            debugLauncherWidget.Init(itemList);

            debugLauncherWidget.closeButton.onUpAction = Close;

            AddModalBackground(ViewController.DEFAULT_MODAL_BACKGROUND_COLOR, Close);

            StartCoroutine(OpenCoroutine());
        }

        /// <summary>
        /// Makes the tutorial list.
        /// </summary>
        private void MakeTutorialList ()
        {
            DebugController debugList = UIManager.instance.AddView("debugList", null) as DebugController;
            List <DebugController.Item> itemList = new List<DebugController.Item>();

            // num gives each entry a sequential name: "All" is 0, and the Tips types follow from 1
            // in enum order.
            int num = 0;

            itemList.Add( new DebugController.Item(
                num.ToString(),
                "All",
                () =>
                {
                    SingletonMonoBehaviour<UIEventManager>.Instance.Add(new DebugTutorialTipsAllEvent(UIEventType.TutorialMove, true));
                }
                ));
            num++;

            foreach (Master.Tips.Type type in Enum.GetValues(typeof(Master.Tips.Type)))
            {
                // Copies the loop variable so each closure raises the event for its own type.
                var temp = type;

                itemList.Add(new DebugController.Item(
                    num.ToString(),
                    temp.ToString(),
                    () =>
                    {
                        SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(UIEventType.TutorialMove, temp, true));
                    })
                 );

                num++;
            }

            debugList.Init(itemList);

            Close();
        }

        /// <summary>
        /// Makes the server API list.
        /// </summary>
        private void MakeServerAPIList ()
        {
            // Opens the view under the key "debug", unlike the tutorial list's "debugList". Its
            // single entry is titled present/list but calls GetHelperList, logging each helper's
            // name and hp and then the error code.
            DebugController debugList = UIManager.instance.AddView("debug", null) as DebugController;
            List <DebugController.Item> itemList = new List<DebugController.Item>()
            {
                new DebugController.Item(
                    "001",
                    "present/list",
                    () =>
                    {
                        GameDataManager.Instance.player.GetHelperList((errorCode, list) =>
                        {
                            foreach (var item in list)
                            {
                                Debug.LogError(item.name + " : " + item.character.hp);
                            }
                            Debug.LogError(errorCode);
                        });
                    }
                )
            };

            debugList.Init(itemList);

            Close();
        }

        /// <summary>
        /// Coroutines the treasure box.
        /// </summary>
        /// <returns>The treasure box.</returns>
        private IEnumerator CoroutineTreasureBox()
        {
            // Preloads the Rare box before Init and shows it. After 4 s it plays the exit
            // animation and removes the view in the same frame.
            OpenTreasureBoxController treasureBox = UIManager.instance.AddView("openTreasureBox", null) as OpenTreasureBoxController;
            yield return treasureBox.PreloadTreasureBox(FullScreenTreasureBoxWidget.BoxRank.Rare);
            treasureBox.Init(FullScreenTreasureBoxWidget.BoxRank.Rare, null, null);
            treasureBox.OnEntryAnimation();

            yield return new WaitForSeconds(4.0f);
           
            treasureBox.OnExitAnimation();
            UIManager.instance.RemoveView(treasureBox);
        }

        /// <summary>
        /// Tests the web view.
        /// </summary>
        /// <returns>The web view.</returns>
        private IEnumerator TestWebView()
        {
            // Opens the inquiry page, waits 3 s, shows a network error popup with message TimeOut
            // and empty callbacks, then closes the launcher.
            UIUtility.OpenInquiry();

            yield return new WaitForSeconds(3.0f);

            ErrorPopup.Show(ErrorType.Network, 3005, "TimeOut", () => { }, () => { }, () => { });


            Close();
        }
    }
}
