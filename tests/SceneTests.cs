// Scene flow and start-up: Initialize (J1), tutorial gates (J3), account transfer (J4), gem shop (J28), scene changes.
// Off until the scene files are out of the csproj's Pending group (they wait on the UI, data, assets and
// communication areas): define SCENE_TESTS in tests/Tests.csproj then.
#if SCENE_TESTS
using System.Linq;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using JalsatoGameLib;
using UnityEngine;
using Xunit;
using Progress = Jalsato.Service.Noraneco.GameData.Player.BasicTutorial.Progress;

namespace Tests
{
    /// <summary>Scene 0 as the game looks it up, without the main's Start (which would open the title and its own Initialize).</summary>
    public abstract class SceneTest : ServerTest
    {
        protected NoranecoMain Main;

        protected SceneTest()
        {
            new GameObject("UIContainer");
            new GameObject("CameraFade").AddComponent<CameraFade>();
            new GameObject("CameraUI").AddComponent<Camera>();
            new GameObject("Background3D");
            var root = new GameObject("Main Root");
            root.AddComponent<AssetLoader>();
            root.AddComponent<Jalsato.Service.Noraneco.Master.MasterManager>();
            root.AddComponent<ErrorReporter>();
            root.AddComponent<GameSceneManager>();
            root.AddComponent<UIEventManager>();
            Main = new GameObject("Utilities").AddComponent<NoranecoMain>();
            Main.enabled = false;
            // The setting that replaces the literal server root of meta/all and maintenance/get.
            Main.ServerURL = Server.BaseUrl + "/game_client/";
        }

        protected static bool Step(Initialize init, int maxFrames = 5000)
        {
            return RunUntil(() => { init.Update(); return init.Done; }, maxFrames);
        }

        protected bool Requested(string path)
        {
            lock (Server.Sync) return Server.Requests.Any(r => r.Path == path);
        }

        /// <summary>J1 up to Done, then the basic story the title waits for.</summary>
        protected void StartGame()
        {
            var init = new Initialize();
            Assert.True(Step(init), "Initialize did not reach Done");
            Assert.True(RunUntil(() => GameDataManager.Instance.player.story.isLoaded));
        }

        protected static void Run(int frames, System.Action each)
        {
            for (int i = 0; i < frames; i++) { each(); PlayerLoop.RunFrame(); }
        }
    }

    public class SceneStartupTests : SceneTest
    {
        [Fact]
        public void J1_Initialize_ReachesDone_WithPlayerLoadedAndServerTime()
        {
            Server.FixedTime = 1700000000;
            var init = new Initialize();

            Assert.True(Step(init));
            Assert.Equal("Player", GameDataManager.Instance.player.name);
            Assert.Equal(1700000000, ServerTime.now);
            Assert.True(Requested("meta/all") && Requested("home/get"));
        }

        [Fact]
        public void J1_Maintenance_StopsBeforeMeta()
        {
            Server.Maintenance = true;
            var init = new Initialize();

            Assert.False(Step(init, 300));
            Assert.True(Requested("maintenance/get"));
            Assert.False(Requested("meta/all"));
        }

        [Fact]
        public void J1_BadAppVersion_StopsAtMeta()
        {
            Server.FailNext("meta/all", (int)Jalsato.Service.Noraneco.ServerAPI.Error.APP_VERSION_INVALID);
            var init = new Initialize();

            Assert.False(Step(init, 300));
            Assert.True(Requested("meta/all"));
            Assert.False(Requested("home/get"));
        }
    }

    public class SceneTutorialTests : SceneTest
    {
        [Fact]
        public void J3_SavedProgress_ReachesServer_AndUnlocksByStep()
        {
            // The seed player has not cleared story part 10001, so only progress opens features.
            StartGame();
            var tutorial = TutorialManager.Instance;
            tutorial.Init();

            tutorial.SaveProgress(Progress.Tutorial_EX_1);
            Assert.True(RunUntil(() => { lock (Server.Sync) return (int)Server.Document["player"]["basicTutorial"] == 1100; }));
            tutorial.SetNextProgress();

            Assert.True(tutorial.IsUnlockedFunction(TutorialManager.FunctionType.CharaUpgrade));
            Assert.False(tutorial.IsUnlockedFunction(TutorialManager.FunctionType.Event));
        }
    }

    public class SceneAccountTransferTests : SceneTest
    {
        [Fact]
        public void J4_IssueCode_OpensSettingWithCode_ThenCloses()
        {
            StartGame();
            var transfer = new AccountTransfer();

            transfer.eventQueue.Enqueue("settings");
            Run(5, transfer.Update);
            Assert.NotNull(UIManager.instance.GetView("modalWindowL", "setting"));

            transfer.eventQueue.Enqueue("close");
            Run(3, transfer.Update);
            Assert.True(transfer.exited);
        }
    }

    public class SceneShopTests : SceneTest
    {
        [Fact]
        public void J28_GemPurchase_EndsUnpaid_WithMessage()
        {
            StartGame();
            var shop = new Shop(Shop.Mode.Gem);
            Run(20, shop.Update);
            Assert.NotNull(UIManager.instance.GetView("itemShop"));

            shop.eventQueue.Enqueue("purchase");
            shop.eventAttributeQueue.Enqueue(Billing.Products.First(p => p.productType == Constant.ProductType.TYPE_SM_HC));
            // Each modal on the way (minor alert, caution, confirm) clears the queue when it opens; answer each.
            for (int i = 0; i < 3; i++)
            {
                Run(4, shop.Update);
                shop.eventQueue.Enqueue("ok");
            }
            Run(2, shop.Update);

            Assert.Equal((int)ResponseCode.PurchaseCancelled, shop.gglCode);
            Assert.Equal(0, Billing.PaidBalance);
            Assert.NotNull(UIManager.instance.GetView("modalWindowS", "msg"));
            Assert.False(shop.exited);
        }
    }

    public class SceneChangeTests : SceneTest
    {
        [Fact]
        public void ChangeHomeScene_FromTitle_MakesHomeCurrent()
        {
            StartGame();
            SceneChangeUtility.ChangeTitleScene();
            Assert.True(RunUntil(() => GameSceneManager.Instance.currentScene is TitleScene));

            SceneChangeUtility.ChangeHomeScene();
            Assert.True(RunUntil(() => GameSceneManager.Instance.currentScene is HomeScene));
            Assert.Equal(SceneType.Title, GameSceneManager.Instance.currentScene.prevSceneType);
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
#endif
