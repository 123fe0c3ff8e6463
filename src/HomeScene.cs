/*
 * Builds the home screen in two phases. ExecuteInAdvance starts server and store requests whose
 * callbacks only store counts and raise readiness flags. OnBeforeEnter is a coroutine that loads
 * assets and sets up the common frame and home view, then waits on each flag in a fixed order
 * before filling the warning and badges, the ticket sale header and the gacha widgets. CheckPopup
 * and LoadHome run alongside it: one gathers popup events into popupEventList and the other
 * prepares and captures the 3D home. The view is shown and the gathered events are queued only
 * once both report ready. OnBeforeEnter relies on ExecuteInAdvance having run first, because that
 * method creates popupEventList and resets the flags being polled.
 */
using JalsatoGameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using static Jalsato.Service.Noraneco.GameData.LoginBonus;
using static Jalsato.Service.Noraneco.GameData.Character;
using Jalsato.Service.Common;
using static Jalsato.Service.Noraneco.GameData.Ticket;
using static Jalsato.Service.Noraneco.GameData.Gacha;
using System.IO;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco {
    /// <summary>
    /// Scene for the home screen; SceneType.Home is what the base class receives, and instances
    /// come only from Create because the constructor is protected.
    /// </summary>
    public class HomeScene : BaseScene<TitleScene.State> {
        /// <summary>
        /// Chooses which shop, if any, OnBeforeEnter opens once all assets are ready; Initialize is
        /// the enum's default value and opens none.
        /// </summary>
        public enum InitState {
            Initialize,
            ItemShop,
            HcShop,
            TicketShop
        }

        public enum State {
            Initializing,
            WaitForAuthentication,
            WaitForPlayerData
        }

        private HomeController homeController;
        private HomeEffectController homeEffectController;

        /// <summary>
        /// Filled by CheckPopup by pushing the login bonus data list in order, so the last entry of
        /// that list sits on top of the stack.
        /// </summary>
        private Stack<LoginBonusData> loginBonusStack;
        /// <summary>
        /// Background sprites keyed by bundle file name without extension; one entry per distinct
        /// background, however many bonuses share it.
        /// </summary>
        private Dictionary<string, Sprite> loginBonusBgDict;
        private Dictionary<string, Sprite> loginBonusCharaDict;
        private LoginBonusController loginBonusController;

        private InitState initState;
        /// <summary>
        /// Raised either at once when popups are not gathered or at the end of CheckPopup;
        /// OnBeforeEnter waits on it before requesting badges.
        /// </summary>
        private bool readyPopup;

        /// <summary>
        /// The flag is raised after both counts are stored in the same callback, so code that waits
        /// on it reads this round's counts.
        /// </summary>
        private bool providerBadgeReady;
        private int providerMessageCount;
        private int providerUnreadMessageCount;

        /// <summary>
        /// hcBoxReady marks the end of the store check; showHcBox starts from a PlayerPrefs flag
        /// and can be cleared by CheckTicketForHcBox.
        /// </summary>
        private bool hcBoxReady;
        private bool showHcBox;

        private bool gachaInfoReady;
        private bool ticketReady;

        /// <summary>
        /// Events gathered by CheckPopup; they are handed to UIEventManager only after the home
        /// view is visible.
        /// </summary>
        private List<UIEvent> popupEventList;

        /// <summary>
        /// Set by LoadHome once the 3D home has been posed and captured; OnBeforeEnter waits on it
        /// before showing anything.
        /// </summary>
        private bool home3DReady;

        protected HomeScene() : base(SceneType.Home) {
        }

        public static HomeScene Create() {
            return new HomeScene();
        }

        /// <summary>
        /// Must be called before OnBeforeEnter reaches its shop check, which happens after all
        /// assets are ready.
        /// </summary>
        public void SetInitState(InitState state) {
            initState = state;
        }

        /// <summary>
        /// Each flag is cleared right before its request, so OnBeforeEnter waits for this round's
        /// callback and not a stale value.
        /// </summary>
        public override void ExecuteInAdvance() {
            popupEventList = new List<UIEvent>();

            providerBadgeReady = false;
            providerMessageCount = 0;
            // The callback stores the counts and raises the flag without looking at the error
            // argument.
            GameDataManager.Instance.player.CountProviderMessage((error, messageCount) => {
                providerUnreadMessageCount = messageCount.unread;
                providerMessageCount = messageCount.count;
                providerBadgeReady = true;
            });

            GameDataManager.Instance.presentHistoryList.UpdateList();
            Singleton<MissionManager>.Instance.UpdateCompletedMissionList();

            hcBoxReady = false;
            // The PlayerPrefs key defaults to 0, so the sale box is considered until a store check
            // finds no "ticket170" product and stores 1. From then on the store query is skipped
            // and hcBoxReady is raised at once.
            showHcBox = PlayerPrefs.GetInt("ticket170Purchased", 0) == 0;
            if(showHcBox) {
                CheckTicketForHcBox(() => {
                    hcBoxReady = true;
                });
            } else {
                hcBoxReady = true;
            }

            ticketReady = false;
            // Only completion matters here; the ticket list is read later through GetTicket once
            // this flag is up.
            GameDataManager.Instance.player.GetTicketList((error) => {
                ticketReady = true;
            });

            gachaInfoReady = false;
            GameDataManager.Instance.gacha.RequestGachaInfo(() => {
                gachaInfoReady = true;
            });
        }

        public override IEnumerator OnBeforeEnter() {
            // Pausing UIEventManager keeps queued events from running while the scene is built;
            // OnEnter turns it back on.
            SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;

            // Input stays guarded until OnEnter releases it.
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
            // With a Cut transition the temporary background is hidden now and shown again with
            // the captured home after the 3D home is ready.
            if(SingletonMonoBehaviour<GameSceneManager>.Instance.transitionType == GameSceneManager.TransitionType.Cut) {
                var background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
                background.gameObject.SetActive(false);
            }
            AssetLoader.LoadAssets(new string[] {
                "ui/uiimage/home.unity3d",
                UIUtility.GetSceneBackgroundAssetBundlePath( "nbg_001_001" )
            });

            // With AlphaFade the home image bundle must be loaded before the captured home is put
            // on the overlay, which happens before the base setup runs.
            if(SingletonMonoBehaviour<GameSceneManager>.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade) {
                while(AssetLoader.allAssetsReady == false) {
                    yield return null;
                }
                InitBackGround();
            }


            yield return base.OnBeforeEnter();

            // The BGM is only loaded here; it starts playing once every asset is ready.
            UIUtility.LoadSceneBGM( sceneType );
            AssetLoader.LoadAssets(AssetLoader.noBattleAssetBundles, AssetLoader.AssetType.NoBattle);
            // LoadHome runs on GameSceneManager's coroutine runner in parallel with this method,
            // which later waits on home3DReady.
            SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(LoadHome());

            SetCommonFrame();
            commonFrameController.Init();
            commonFrameController.externalManageFlag = true;
            commonFrameController.SetHomeMode();
            // The header menu button opens the large modal window in home menu mode.
            commonFrameController.header.openMenu.onUpAction = () => {
                ModalWindowLController modal = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                modal.SetHomeMenuMode();
            };
            commonFrameController.SetInteractiveButton(true);

            // The home view is created and initialised but kept inactive until the 3D home is
            // ready, so it cannot appear over an unfinished scene.
            InitViewController(ref homeController, "home", UICanvasSortOrder.Home, true);
            homeController.Init();
            homeController.gameObject.SetActive(false);

            yield return SingletonMonoBehaviour<UIEventManager>.Instance.Preload();

            readyPopup = false;
            // Popups are gathered only after the basic tutorial has ended and when no UI event
            // already exists; otherwise readyPopup is raised at once and popupEventList stays
            // empty.
            bool canRecieveLoginBonus = Singleton<TutorialManager>.Instance.IsEndBasicTutorial() && !SingletonMonoBehaviour<UIEventManager>.Instance.ExistEvent();
            if(canRecieveLoginBonus) {
                SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(CheckPopup());
            } else {
                readyPopup = true;
            }

            // This wait also covers the no-battle bundles started above, not only the home
            // bundles.
            while(AssetLoader.allAssetsReady == false) {
                yield return null;
            }

            if(initState == InitState.ItemShop) {
                homeController.OpenItemShop();
            } else if(initState == InitState.HcShop) {
                homeController.OpenHcShop();
            } else if(initState == InitState.TicketShop) {
                homeController.OpenTicketShop();
            }

            UIUtility.PlaySceneBGM( sceneType );

            // The waits run in a fixed order, and each one only blocks until its own flag is up.
            // The ticket is read after both hcBoxReady and ticketReady, because the header needs
            // the final sale flag and the loaded ticket list.
            while(!providerBadgeReady) { yield return null; }
            homeController.UpdateWarning(providerMessageCount);

            while(!hcBoxReady) { yield return null; }
            while(!ticketReady) { yield return null; }
            GameData.Ticket ticket170 = GameDataManager.Instance.player.GetTicket("ticket170");
            homeController.header.ShowHcBoxSale(showHcBox, ticket170);

            while(!gachaInfoReady) { yield return null; }
            homeController.subMenuGacha.OnGachaInfoReady();
            homeController.eventBanner.OnGachaInfoReady();

            while(!readyPopup) { yield return null; }

            // The badge requests are not awaited; their callbacks update the view whenever the
            // replies arrive.
            Singleton<MissionManager>.Instance.GetMissionBadge(() => {
                // Base Sceneが既に破棄されてる場合とHomeControllerがない場合
                if(this != null && homeController != null) {
                    homeController.UpdateMissisonBadge(Singleton<MissionManager>.Instance.currentMissionBadge.total);
                }
            });
            Singleton<PresentManager>.Instance.GetPresentCount((error, count) => {
                if(homeController != null) {
                    homeController.UpdatePresentBadge(count);
                }
            });
            Singleton<FriendManager>.Instance.GetFriendCount((error, friendCount) => {
                homeController.UpdateFriendBadge();
            });

            // Showing must wait for LoadHome, since the characters and the captured background
            // come from it.
            while(!home3DReady) { yield return null; }

            Home3DManager home3dManager = Singleton<Home3DManager>.Instance;
            // Cut shows the view immediately and plays HideIdle on the overlay. The other
            // transitions reset the pose, run the animated Show and play HideStart.
            if(SingletonMonoBehaviour<GameSceneManager>.Instance.transitionType == GameSceneManager.TransitionType.Cut) {
                home3dManager.ShowCharacters( true );
                homeController.gameObject.SetActive(true);
                homeController.ShowImmidiate();

                InitBackGround();
                SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().GetComponent<Animator>().Play( "HideIdle" );
            } else {
                home3dManager.ShowCharacters( true );
                home3dManager.SetStandingPose();
                homeController.gameObject.SetActive(true);
                homeController.Show();
                InitBackGround();
                SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().GetComponent<Animator>().Play( "HideStart" );
            }
            // Events are added with -1 as the second argument; they cannot run yet because
            // UIEventManager stays paused until OnEnter.
            if(popupEventList != null) {
                foreach(UIEvent popupEvent in popupEventList) {
                    SingletonMonoBehaviour<UIEventManager>.Instance.Add(popupEvent, -1);
                }
            }
            // The friend request tied to a custom URL runs only on entries where popups were
            // gathered.
            if(canRecieveLoginBonus) {
                UIUtility.RequestFriendFromCustomURL();
            }
        }

        /// <summary>
        /// Covers the screen with a still capture of the 3D home on a screen-space overlay canvas,
        /// so a picture of the home shows while the live scene changes underneath.
        /// </summary>
        private void InitBackGround(){
            TemporaryBackgroundController temporaryBackground = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            temporaryBackground.SetBackground(Singleton<Home3DManager>.Instance.GetCaptureHome());
            temporaryBackground.canvas.sortingOrder = 103;
            temporaryBackground.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            temporaryBackground.gameObject.SetActive(true);
        }

        /// <summary>
        /// Gathers popup events in this order: login bonuses, ticket bonuses, announcement, unread
        /// provider warnings, then the guild ranking result. Raising readyPopup last releases
        /// OnBeforeEnter.
        /// </summary>
        private IEnumerator CheckPopup() {
            bool isFinish = false;

            int now = ServerTime.now;
            if(GameDataManager.Instance.loginBonus.ShouldShow(now)) {
                // The request time is stored with the same server time that was checked, before
                // the request is sent.
                GameDataManager.Instance.loginBonus.SetLastRequestAt(now);
                isFinish = false;
                GameDataManager.Instance.loginBonus.RequestLoginBonus(() => {
                    isFinish = true;
                });
                while(!isFinish) { yield return null; }
                loginBonusBgDict = new Dictionary<string, Sprite>();
                loginBonusCharaDict = new Dictionary<string, Sprite>();
                loginBonusStack = new Stack<LoginBonusData>();
                List<string> assetNames = new List<string>();
                // Null entries are skipped, and each background path is added once. Two bonuses
                // that share a background therefore give one path and one load.
                foreach(LoginBonusData data in GameDataManager.Instance.loginBonus.GetLoginBonusDataList()) {
                    if(data != null) {
                        loginBonusStack.Push(data);
                        if(!assetNames.Contains(UIUtility.GetLoginBonusAssetBundlePath(data.master.backgroundAssetName))) {
                            assetNames.Add(UIUtility.GetLoginBonusAssetBundlePath(data.master.backgroundAssetName));
                        }
                    }
                }
                if(assetNames.Count > 0) {
                    AssetLoader.LoadAssets(assetNames.ToArray());
                    while(!AssetLoader.allAssetsReady) { yield return null; }
                    // The file name without extension is both the sprite name inside the bundle
                    // and the dictionary key; for example, "a/b/c.unity3d" gives "c".
                    foreach(string assetName in assetNames) {
                        string loadedName = Path.GetFileNameWithoutExtension(assetName);
                        string path = assetName;
                        Sprite sprite = AssetLoader.GetLoadedSprite(path, loadedName);
                        // A missing sprite is logged and left out of the dictionary; each sprite
                        // that is found is unloaded from AssetLoader once it is kept here.
                        if(sprite == null) {
                            Debug.LogError("Sprite: cannot load " + (path + "/" + loadedName));
                        } else {
                            if(!loginBonusBgDict.ContainsKey(loadedName)) {
                                loginBonusBgDict.Add(loadedName, sprite);
                            }
                            AssetLoader.UnloadAsset(path, loadedName);
                        }
                    }
                }

                // The login bonus event is added only when at least one non-null bonus was pushed.
                if(loginBonusStack.Count > 0) {
                    LoginBonusEvent loginBonusEvent = new LoginBonusEvent((int)ModalWindowController.Priority.System, loginBonusStack, loginBonusBgDict, loginBonusCharaDict);
                    popupEventList.Add(loginBonusEvent);
                }

                // Each ticket bonus becomes its own event; a null list adds none.
                List<TicketBonusData> ticketList = GameDataManager.Instance.loginBonus.GetTicketBonusDataList();
                if(ticketList != null) {
                    foreach(TicketBonusData ticketData in ticketList) {
                        TicketBonusEvent ticketBonusEvent = new TicketBonusEvent((int)ModalWindowController.Priority.System, ticketData);
                        popupEventList.Add(ticketBonusEvent);
                    }
                }
            }

            if(GameDataManager.Instance.announcement.shouldShow) {
                // The announcement is marked as published through the event's callback, not here.
                popupEventList.Add(new InformationEvent((int)ModalWindowController.Priority.System, () => {
                    GameDataManager.Instance.announcement.Published();
                }));
            }

            isFinish = false;
            // The warning count is applied here too, because this coroutine can finish before
            // OnBeforeEnter reaches its own update.
            while(!providerBadgeReady) { yield return null; }
            homeController.UpdateWarning(providerMessageCount);
            if(providerUnreadMessageCount > 0) {
                // Only messages whose readAt is 0 become warning events. isFinish is reused so the
                // coroutine waits for this reply before going on.
                GameDataManager.Instance.player.ReadProviderMessage((error, list) => {
                    foreach(ProviderMessage pm in list) {
                        if(pm.readAt == 0) {
                            popupEventList.Add(new WarningEvent((int)ModalWindowController.Priority.System, pm));
                        }
                    }
                    isFinish = true;
                });
                while(!isFinish) { yield return null; }
            }

            // The guild ranking result event is added on every pass, with null as its second
            // argument.
            popupEventList.Add(new GuildRankingResultEvent((int)ModalWindowController.Priority.System, null));

            readyPopup = true;

            yield break;
        }

        /// <summary>
        /// Releases input and resumes UIEventManager, so the popup events queued in OnBeforeEnter
        /// can now run.
        /// </summary>
        public override IEnumerator OnEnter() {
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
            SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = true;
            yield return base.OnEnter();
            BackgroundPoolManager.CreateInstance();
            BackgroundPoolManager.GetInstance().Init(false);
            BackgroundPoolManager.GetInstance().Pool();
        }

        /// <summary>
        /// With AlphaFade the captured home is put back over the screen before the view hides, and
        /// only then is the 3D home hidden, so the change of scene is covered by the still.
        /// </summary>
        public override IEnumerator OnExit() {
            SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;

            if(SingletonMonoBehaviour<GameSceneManager>.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade) {
                TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
                background.SetBackground(Singleton<Home3DManager>.Instance.GetCaptureHome());
                background.gameObject.SetActive(true);
                background.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                background.animator.Play("ShowIdle");
                yield return homeController.HideWithWait();
                Singleton<Home3DManager>.Instance.Show(false);
            }
            yield return base.OnExit();
        }

        /// <summary>
        /// Hides the 3D home on every exit, including Cut transitions, where OnExit leaves it
        /// visible.
        /// </summary>
        public override IEnumerator OnAfterExit() {
            yield return base.OnAfterExit();
            Singleton<Home3DManager>.Instance.Show(false);
        }

        public override void Destroy() {
            base.Destroy();
        }

        /// <summary>
        /// Loads the 3D home, sets the standing pose, hides the characters and captures, with one
        /// frame after each change. Capture therefore runs two frames after the pose is set and one
        /// frame after the characters are hidden. OnBeforeEnter shows the characters again.
        /// </summary>
        private IEnumerator LoadHome() {
            home3DReady = false;

            yield return UIUtility.LoadHome3D(true);

            Home3DManager home3dManager = Singleton<Home3DManager>.Instance;

            home3dManager.SetStandingPose();
            yield return null;

            home3dManager.ShowCharacters(false);
            yield return null;

            home3dManager.Capture();

            yield return null;

            home3DReady = true;
        }

        /// <summary>
        /// These bundles are requested as the no-battle type, and the method returns only when
        /// AssetLoader reports every asset ready.
        /// </summary>
        protected override IEnumerator PreloadAssets() {
            string[] requiredAssets = new string[] {
                "sounds/se/home.unity3d",
                "ui/uiimage/commonframe.unity3d",
                "ui/uiimage/guild.unity3d",
                "ui/uiimage/loginbonus.unity3d",
                UIUtility.GetSceneBackgroundAssetBundlePath( "nbg_001_001" )
            };
            AssetLoader.LoadAssets(requiredAssets, AssetLoader.AssetType.NoBattle);
            while(AssetLoader.allAssetsReady == false) {
                yield return null;
            }
        }

        /// <summary>
        /// Searches the store product list for the amenity label "ticket170", skipping null
        /// products and stopping at the first match. For example, [x, null, ticket170] matches at
        /// index 2. With no match the sale box is turned off and the PlayerPrefs flag is saved, so
        /// later visits skip the query. On error nothing changes, but onFinish still runs, so
        /// hcBoxReady is always raised.
        /// </summary>
        private void CheckTicketForHcBox(Action onFinish) {
            GGLP.queryProductList(
                (productList) => {
                    bool hasTicket = false;
                    int count = productList.getProductCount();
                    for(int i = 0; i < count; i++) {
                        Product product = productList.getProduct(i);
                        if(product == null) {
                            continue;
                        }
                        string amenityLabel = product.getAmenityLabel();
                        if(amenityLabel == "ticket170") {
                            hasTicket = true;
                            break;
                        }
                    }
                    if(!hasTicket) {
                        showHcBox = false;
                        PlayerPrefs.SetInt("ticket170Purchased", 1);
                        PlayerPrefs.Save();
                    }

                    if(onFinish != null) {
                        onFinish();
                    }
                },
                (error, errorMessage) => {
                    if(onFinish != null) {
                        onFinish();
                    }
                }
            );
        }
    }
}
