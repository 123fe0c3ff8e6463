// Scene flow and start-up: Initialize, first launch, tutorial gates, account transfer, support menu,
// gem shop, web pages, scene changes.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using JalsatoGameLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Progress = Jalsato.Service.Noraneco.GameData.Player.BasicTutorial.Progress;

namespace Tests
{
    /// <summary>
    /// Scene 0 as the player stand-in builds it, with the main held before its Start (which would open the first
    /// scene with its own Initialize). The UI has no prefabs: GameSceneManager's Awake already stops at its first
    /// view (underCommunication), as it would in Unity without the art.
    /// </summary>
    public abstract class SceneTest : ServerTest
    {
        protected SceneTest()
        {
            UnityPlayer.Scene0.Build(Server.BaseUrl + "/game_client/");
            NoranecoMain.Instance.enabled = false;
            // A fresh launch: the platform logins run (the flag outlives only a restart), and the static state
            // that a restart clears (GameMain.RestartNow) starts clear.
            Initialize.DoAllLogins = true;
            AssetLoader.Restart();
            Jalsato.Service.Noraneco.Master.MasterManager.Restart();
        }

        /// <summary>
        /// Steps Initialize once a frame as TitleScene.OnEnter's loop does. An exception ends the loop as it ends
        /// that coroutine in Unity (logged, the frames go on); it is returned, null when the loop ran on.
        /// </summary>
        protected static Exception Step(Initialize init, int maxFrames = 5000)
        {
            return Step(init.Update, () => init.Done, maxFrames);
        }

        protected static Exception Step(Action update, Func<bool> done, int maxFrames)
        {
            Exception stopped = null;
            RunUntil(() =>
            {
                try { update(); }
                catch (Exception e) { stopped = e; UnityEngine.Debug.LogException(e); }
                return done() || stopped != null;
            }, maxFrames);
            return stopped;
        }

        /// <summary>A device that finished the first asset download: Initialize skips the download confirmation.</summary>
        protected static void InitAssetsDownloaded()
        {
            UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_FLAG_INIT_DOWNLOAD, 1);
        }

        /// <summary>The scene 0 builds of the restarts RestartAndRebuild ran.</summary>
        protected int Builds;

        /// <summary>
        /// The main, enabled, runs the restart that the call starts; the host builds scene 0 again (its new main held
        /// before its Start when hold), within the frames given.
        /// </summary>
        protected void RestartAndRebuild(Action restart, bool hold = false, int maxFrames = 3000)
        {
            SceneManager.sceneBuilder = index =>
            {
                Builds++;
                UnityPlayer.Scene0.Build(Server.BaseUrl + "/game_client/");
                if (hold) NoranecoMain.Instance.enabled = false;
            };
            var main = NoranecoMain.Instance;
            main.enabled = true;
            restart();
            Assert.True(RunUntil(() => NoranecoMain.Instance != main, maxFrames));
        }

        public override void Dispose()
        {
            SceneManager.sceneBuilder = null;
            base.Dispose();
        }

        /// <summary>The start-up up to Done, then the basic story the title waits for.</summary>
        protected void StartGame()
        {
            InitAssetsDownloaded();
            var init = new Initialize();
            Assert.Null(Step(init));
            Assert.True(init.Done, "Initialize did not reach Done");
            Assert.True(RunUntil(() => GameDataManager.Instance.player.story.isLoaded));
        }
    }

    public class SceneStartupTests : SceneTest
    {
        [Fact]
        public void Initialize_ReachesDone_WithPlayerLoadedAndServerTime()
        {
            Server.FixedTime = 1700000000;
            InitAssetsDownloaded();
            var init = new Initialize();

            Assert.Null(Step(init));
            Assert.True(init.Done);
            Assert.Equal("Player", GameDataManager.Instance.player.name);
            // The gem update's balance: the server's gems through the SDK, no paid ones.
            lock (Server.Sync) Assert.Equal((int)Server.Document["player"]["hc"], GameDataManager.Instance.player.hc.amount);
            Assert.InRange(ServerTime.now, 1700000000, 1700000060);
            Assert.True(Requested("maintenance/get") && Requested("meta/all") && Requested("home/get"));
        }

        [Fact]
        public void FirstLaunch_StopsAtDownloadConfirmation_WhosePrefabIsMissing()
        {
            var init = new Initialize();

            var stopped = Step(init);

            // Master data and the server's roots are in; the size dialog (modalWindowS) has no prefab, so Unity's
            // Instantiate(null) error ends the loop before the player is asked for.
            Assert.IsType<ArgumentException>(stopped);
            Assert.Contains("StateWaitMaster", stopped.StackTrace);
            Assert.True(Jalsato.Service.Noraneco.Master.MasterManager.Instance.ready);
            Assert.False(init.Done);
            Assert.False(Requested("home/get"));
        }

        [Fact]
        public void Maintenance_StopsAtTheErrorPopup_BeforeMeta()
        {
            Server.Maintenance = true;
            var init = new Initialize();

            var stopped = Step(init, 300);

            Assert.False(init.Done);
            Assert.True(Requested("maintenance/get"));
            Assert.False(Requested("meta/all"));
            // The popup that waits for the restart has no prefab either.
            Assert.Contains("Popup.ShowMessage", stopped.StackTrace);
        }

        [Fact]
        public void BadAppVersion_StopsAtMeta()
        {
            Server.FailNext("meta/all", (int)Jalsato.Service.Noraneco.ServerAPI.Error.APP_VERSION_INVALID);
            var init = new Initialize();

            var stopped = Step(init, 300);

            Assert.False(init.Done);
            Assert.True(Requested("meta/all"));
            Assert.False(Requested("home/get"));
            Assert.Contains("Popup.ShowMessage", stopped.StackTrace);
            Assert.Contains("StateWaitMeta", stopped.StackTrace);
        }
    }

    public class SceneFirstLaunchTests : SceneTest
    {
        /// <summary>Runs one of the opening scene's own steps, which its (editor-made) windows would call.</summary>
        static object Call(object scene, string step)
        {
            return scene.GetType().GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scene, null);
        }

        [Fact]
        public void FirstLaunch_TermsAgreed_NameStepStored_AndAnEmptyNameRefused()
        {
            // A new account: no name, no tutorial step.
            lock (Server.Sync) { Server.Document["player"]["name"] = ""; Server.Document["player"]["basicTutorial"] = 0; }
            var opening = OpeningPerformanceScene.Create();
            Assert.False(OpeningPerformanceScene.IsTermsOfServiceAgreed);
            Call(opening, "AgreeTermsOfService");
            Assert.True(OpeningPerformanceScene.IsTermsOfServiceAgreed);

            // OnEnter: Initialize, the tutorial from the server's step, then the name entry, whose window has no prefab.
            StartGame();
            TutorialManager.Instance.Init();
            var nameEntry = (IEnumerator)Call(opening, "CoroutineInputPlayerName");
            Assert.Contains("UIManager.AddView", Assert.Throws<ArgumentException>(() => nameEntry.MoveNext()).StackTrace);
            Assert.True(RunUntil(() => { lock (Server.Sync) return Server.Document["player"]["basicTutorial"].ToJsonString() == "120"; }));

            // The window's name widget: a blank name is refused (its warning has no prefab either) before any request;
            // a name goes on to the communication indicator, which GameSceneManager never made, before it is sent.
            var name = new GameObject("modalWindowSPlayerNameInput").AddComponent<ModalWindowSPlayerNameInputWidget>();
            name.ok = new GameObject("ok").AddComponent<CommonButtonWidget>();
            name.ok.button = name.ok.gameObject.AddComponent<UIButton>();
            name.inputField = new GameObject("input").AddComponent<UnityEngine.UI.InputField>();
            name.Init(string.Empty, null);
            name.inputField.text = " ";
            Assert.Contains("ShowMessage", Assert.Throws<ArgumentException>(() => name.ok.button.onUpAction()).StackTrace);
            name.inputField.text = "Hero";
            name.ok.button.onUpAction();
            RunUntil(() => false, 30);
            Assert.Contains(LoggedExceptions, e => e.Contains("GameSceneManager.PlayUnderCommunication") && e.Contains("DecidePlayerName"));
            Assert.False(Requested("player/name/set"));
            Assert.False(name.done);
        }

        [Fact]
        public void ATapWhileTheBattleStageIsSetUp_IsIgnored()
        {
            // The title's views as OnBeforeEnter leaves them (their prefabs are missing), the terms agreed and Initialize
            // done as OnEnter's loop drives it.
            var opening = OpeningPerformanceScene.Create();
            var title = Widget<OpeningTitleController>("openingTitle");
            title.openingTitleWidget = Widget<OpeningTitleWidget>("openingTitleWidget");
            title.openingTitleWidget.textAnimator = title.openingTitleWidget.gameObject.AddComponent<Animator>();
            title.titleSupportButton = Widget<TitleSupportButtonWidget>("support");
            title.titleSupportButton.support = title.titleSupportButton.gameObject.AddComponent<UIButton>();
            Set(opening, "titleController", title);
            Set(opening, "loader", Widget<CommonLoadingController>("commonLoading"));
            Set(opening, "startInitialization", true);
            InitAssetsDownloaded();
            var init = new Initialize();
            Assert.Null(Step(init));
            Assert.True(RunUntil(() => GameDataManager.Instance.player.story.isLoaded));
            Set(opening, "initialize", init);

            // OnEnter up to the battle stage's set-up, which it waits on.
            var enter = opening.OnEnter();
            Assert.True(enter.MoveNext() && enter.MoveNext());
            opening.TapToStart();

            Assert.False((bool)opening.GetType().GetField("isSceneInitiated", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(opening));
        }
    }

    public class SceneTutorialTests : SceneTest
    {
        [Fact]
        public void SavedProgress_ReachesServer_AndUnlocksByStep()
        {
            // The seed player has not cleared story part 10001, so only progress opens features.
            StartGame();
            var tutorial = TutorialManager.Instance;
            tutorial.Init();

            tutorial.SaveProgress(Progress.Tutorial_EX_1);
            Assert.True(RunUntil(() => { lock (Server.Sync) return Server.Document["player"]["basicTutorial"].ToJsonString() == "1100"; }));
            tutorial.SetNextProgress();

            Assert.True(tutorial.IsUnlockedFunction(TutorialManager.FunctionType.CharaUpgrade));
            Assert.False(tutorial.IsUnlockedFunction(TutorialManager.FunctionType.Event));
        }
    }

    public class SceneAccountTransferTests : SceneTest
    {
        /// <summary>
        /// AccountTransfer's calls in its order (its windows have no prefab): the other account (the server's player 3)
        /// issues a code and sets its password; this device is refused a wrong code or password, fetches that account's
        /// profile with the right ones, migrates and restarts with every login.
        /// </summary>
        [Fact]
        public void AccountTransfer_SignsTheRestartedStartUpInAsTheAccountThatIssuedTheCode()
        {
            StartGame();
            var failures = new System.Collections.Generic.List<int>();
            Action<int, string> failed = (code, error) => failures.Add(code);
            GameLibSettings.PlayerId = "3";
            string issued = null;
            GGLP.requestMigrationCode(0, code => issued = code, failed);
            GGLP.registerMigrationPassword("password3", () => { }, failed);
            GameLibSettings.PlayerId = null;

            MigrationCodeVerifyResult verified = null;
            GGLP.verifyMigrationCode("000000000000", "password3", result => verified = result, failed);
            GGLP.verifyMigrationCode(issued, "password4", result => verified = result, failed);
            Assert.Null(verified);
            Assert.Equal(new[] { (int)ResponseCode.MigrationCodeNotFound, (int)ResponseCode.MigrationPasswordMismatch }, failures);
            GGLP.verifyMigrationCode(issued, "password3", result => verified = result, failed);
            var profile = new Jalsato.Service.Noraneco.ServerAPI.PlayerProfileGet();
            profile.request.targetPlayerId = int.Parse(verified.sourceXUID);
            string name = null;
            profile.onReceiveResponse = response => name = response.player.name;
            CommunicationEngine.GetInstance().AddCommand(profile);
            Assert.True(RunUntil(() => name != null));
            Assert.Equal("Stranger", name);

            var migrated = false;
            GGLP.requestMigration(verified, () => migrated = true, failed);
            Assert.True(migrated);
            GGLK.ResetAuthorization();
            Initialize.DoAllLogins = true;
            // The host builds scene 0 again, its main held as before.
            RestartAndRebuild(() => NoranecoMain.Instance.Restart(false), true, 100);
            var init = new Initialize();
            Assert.Null(Step(init));

            Assert.True(init.Done);
            Assert.Equal(3, NoranecoMain.Instance.UserId);
            lock (Server.Sync) Assert.Equal(3, (int)Server.Document["player"]["id"]);
        }

        public override void Dispose()
        {
            GameLibSettings.PlayerId = null;
            base.Dispose();
        }
    }

    public class SceneSupportTests : SceneTest
    {
        [Fact]
        public void SupportCacheClear_WipesPersistentData_AndRestartsWithoutThePlatformLogin()
        {
            StartGame();
            var cache = Path.Combine(Application.DataFolder, "UnityCache");
            Assert.NotEmpty(Directory.EnumerateFileSystemEntries(cache));
            Assert.NotEmpty(Directory.EnumerateFileSystemEntries(Application.persistentDataPath));
            // The support menu's cache-clear, once its confirmation (a popup without prefab) is accepted.
            RestartAndRebuild(() => NoranecoMain.Instance.Restart(true));

            Assert.False(Directory.Exists(cache));
            Assert.Empty(Directory.EnumerateFileSystemEntries(Application.persistentDataPath));
            // The new title's Initialize signs in with the cached player id: no platform login, which checks the server first.
            StartGame();
            Assert.Single(Server.Requests, r => r.Path == "maintenance/get");
            Assert.Equal(2, Server.Requests.Count(r => r.Path == "meta/all"));
        }
    }

    public class SceneShopTests : SceneTest
    {
        [Fact]
        public void GemShop_AsksTheSdk_ThenStopsAtTheMissingIndicatorView_Unpaid()
        {
            StartGame();
            var shop = new Shop(Shop.Mode.Gem);

            var stopped = Step(shop.Update, () => shop.exited, 100);

            // The purchase-alert setting comes back from the SDK stand-in; the product list query then shows the
            // communication indicator, which GameSceneManager never made (no underCommunication prefab).
            Assert.IsType<NullReferenceException>(stopped);
            Assert.Contains("GameSceneManager.PlayUnderCommunication", stopped.StackTrace);
            Assert.Contains("Shop.StateGGLPQueryProductList", stopped.StackTrace);
            Assert.Null(shop.gglProductList);
            Assert.Equal(0, shop.gglCode);
            Assert.Equal(0, Billing.PaidBalance);
            Assert.False(shop.exited);
        }
    }

    public class SceneWebPageTests : SceneTest
    {
        [Fact]
        public void WebPages_TakeTheirUrlsFromMetaAll_WithThePlayersId()
        {
            StartGame();
            int me = NoranecoMain.Instance.UserId;
            Assert.NotEqual(0, me);
            var web = Server.BaseUrl + "/webview";

            // The news page (home menu, announcement popup) and an event's page, as their widgets open them.
            Assert.Equal(web + "/announcement?player_id=" + me, UIUtility.GetInformationWebURL(me));
            Assert.Equal(web + "/event?player_id=" + me + "&event_id=30001", UIUtility.GetEventInformationWebURL(30001, me));
            Assert.Equal(web + "/qa", UIUtility.NORANECO_QA_URL);
            Assert.Equal(web + "/gacha", UIUtility.NORANECO_GACHA_RATE_URL);
        }
    }

    public class SceneChangeTests : SceneTest
    {
        [Fact]
        public void ChangeHomeScene_RunsHomesAdvanceWork_ThenStopsAtTheManagersMissingViews()
        {
            StartGame();
            Singleton<TutorialManager>.Instance.Init();

            SceneChangeUtility.ChangeHomeScene();
            RunUntil(() => Requested("provider/message/count") && Requested("player/present/history/list"), 300);

            // HomeScene.ExecuteInAdvance's requests reach the server; the transition then stops at the input guard
            // that GameSceneManager's Awake never made, so no scene becomes current.
            Assert.True(Requested("provider/message/count") && Requested("player/present/history/list"));
            Assert.Contains(LoggedExceptions, e => e.StartsWith("NullReferenceException") && e.Contains("ChangeSceneCoroutine"));
            Assert.Null(GameSceneManager.Instance.currentScene);
        }

        [Fact]
        public void LockedGuildOrEvent_FromTheirOwnScene_GoesHome()
        {
            // The seed player has unlocked neither the guild nor the event.
            StartGame();
            var tutorial = Singleton<TutorialManager>.Instance;
            tutorial.Init();
            Assert.False(tutorial.IsUnlockedFunction(TutorialManager.FunctionType.Guild));
            Assert.False(tutorial.IsUnlockedFunction(TutorialManager.FunctionType.Event));
            var current = typeof(GameSceneManager).GetProperty("currentScene");

            // Reloading the current scene would ask for the locked one again: home opens instead.
            current.SetValue(GameSceneManager.Instance, GuildScene.Create());
            SceneChangeUtility.ChangeGuildScene();
            Assert.True(RunUntil(() => Requested("provider/message/count") && Requested("player/present/history/list"), 300));
            // The same from the event scene; home's change already runs, so this one only has to return.
            current.SetValue(GameSceneManager.Instance, EventQuestScene.Create());
            SceneChangeUtility.ChangeEventQuestScene();
        }

        [Fact]
        public void BackStack_UnwindsInReverseOrder()
        {
            var scene = ShopScene.Create();
            var order = new System.Collections.Generic.List<int>();
            scene.RegisterOnBack(() => order.Add(1));
            scene.RegisterOnBack(() => order.Add(2));
            scene.RegisterOnBack(() => order.Add(3));

            scene.OnBack();
            scene.OnBack();
            scene.OnBack();

            Assert.Equal(new[] { 3, 2, 1 }, order);
            Assert.Null(scene.PopBackAction());
        }
    }
}
