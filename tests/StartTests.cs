// The program's start: scene 0 as the player stand-in builds it, then a few frames.
using System.Linq;
using Jalsato.Service.Noraneco;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests : ServerTest
    {
        [Fact]
        public void Scene0_FewFrames_StartTheFirstScenesTransition_WhichStopsAtTheMissingViews()
        {
            UnityPlayer.Scene0.Build(Server.BaseUrl + "/game_client/");

            RunUntil(() => LoggedExceptions.Any(e => e.Contains("ChangeSceneCoroutine")), 30);

            // GameMain.Start ran (it adds the global Debug) and OnStart asked GameSceneManager for the first scene
            // (the opening, as no basic tutorial is done on this device).
            Assert.NotNull(GameObject.Find("Utilities").GetComponent<global::Debug>());
            Assert.False(Singleton<TutorialManager>.Instance.GetBasicTutorialDone());
            Assert.Equal(GameSceneManager.TransitionType.AlphaFade, GameSceneManager.Instance.transitionType);
            // Without prefabs GameSceneManager's Awake stopped at its first view (underCommunication), so the
            // transition stops at the input guard it never made, before the scene becomes current.
            Assert.StartsWith("ArgumentException", LoggedExceptions[0]);
            Assert.Contains("GameSceneManager.Init", LoggedExceptions[0]);
            Assert.Contains(LoggedExceptions, e => e.StartsWith("NullReferenceException") && e.Contains("ChangeSceneCoroutine"));
            Assert.Null(GameSceneManager.Instance.currentScene);
        }

        [Fact]
        public void Start_SetsTheFrameRateTheBattleCountsIn_AndTheScreenScale()
        {
            Application.targetFrameRate = -1; // Unity's "no target" until the game sets one
            UnityPlayer.Scene0.Build(Server.BaseUrl + "/game_client/");

            RunUntil(() => false, 2);

            Assert.Equal(30, Application.targetFrameRate);
            Assert.True(Jalsato.Ville.ClientCapability.SCALE >= 1);
        }
    }

    /// <summary>Error 1012 (the server holds another master): the main restarts the game, and the start-up runs again.</summary>
    public class StartMasterMismatchTests : SceneTest
    {
        [Fact]
        public void MasterMismatch_RestartsOnce_AndTheStartUpLoadsTheMasterAgain()
        {
            int builds = 0;
            SceneManager.sceneBuilder = index => { builds++; UnityPlayer.Scene0.Build(Server.BaseUrl + "/game_client/"); };
            try
            {
                var first = NoranecoMain.Instance;
                first.enabled = true;
                Server.FailNext("home/get", (int)Jalsato.Service.Noraneco.ServerAPI.Error.INCORRECT_MASTER_HASH, 1, "incorrect master hash 6559d703");
                InitAssetsDownloaded();

                Step(new Initialize().Update, () => NoranecoMain.Instance != first, 5000);

                Assert.NotSame(first, NoranecoMain.Instance);
                // The restarted scene's start-up (the title's Initialize) loads the master again.
                StartGame();
                RunUntil(() => false, 30);
                Assert.Equal(1, builds);
                Assert.True(Jalsato.Service.Noraneco.Master.MasterManager.Instance.ready);
                Assert.Equal(2, Server.Requests.Count(r => r.Path == "meta/all"));
            }
            finally
            {
                SceneManager.sceneBuilder = null;
            }
        }
    }

    /// <summary>NoranecoMain's time sync: the server clock is asked again when the app comes back, unless a battle turned it off.</summary>
    public class StartTimeSyncTests : CommTest
    {
        [Fact]
        public void Resume_SyncsTheServerClock_UnlessABattleTurnedSyncOff()
        {
            Server.FixedTime = 1500000000;
            var main = NoranecoMain.Instance;

            main.IsTimeSync = false;
            PlayerLoop.SendApplicationPause(false);
            RunUntil(() => false, 30);
            Assert.DoesNotContain(Server.Requests, r => r.Path == "get/server/time");

            main.IsTimeSync = true;
            PlayerLoop.SendApplicationPause(false);
            Assert.True(RunUntil(() => Server.Requests.Any(r => r.Path == "get/server/time") && ServerTime.now < 1500000100));
            Assert.InRange(ServerTime.now, 1500000000, 1500000002);
        }
    }
}
