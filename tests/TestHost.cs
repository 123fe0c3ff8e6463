using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.ServerAPI;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts each test on a fresh player (no objects, clock at zero, empty data folder).</summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>Exceptions the engine logged in this test (message, then stack), as Unity's console shows them.</summary>
        protected readonly List<string> LoggedExceptions = new List<string>();

        protected EngineTest()
        {
            PlayerLoop.Reset();
            ServerTime.SetTime((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.logMessageReceived += OnLog;
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            PlayerLoop.Reset();
        }

        void OnLog(string message, string stack, LogType type)
        {
            if (type == LogType.Exception) LoggedExceptions.Add(message + "\n" + stack);
        }

        /// <summary>Runs frames until the condition holds, giving background I/O a moment between frames.</summary>
        protected static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                PlayerLoop.RunFrame();
                Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Sets a private instance field, as the editor's serialized references or a scene's own steps set it.</summary>
        protected static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>A view or widget on its own inactive object, as a missing prefab leaves it to be placed by hand.</summary>
        protected static T Widget<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }
    }

    /// <summary>An engine test with the game server stand-in running on a free loopback port.</summary>
    public abstract class ServerTest : EngineTest
    {
        protected readonly GameServer.Server Server;

        protected ServerTest()
        {
            Server = new GameServer.Server();
            Server.Start(0);
            // The SDK stand-in reads its free gems from this server, as the start's --server points it.
            Environment.SetEnvironmentVariable(JalsatoGameLib.GameLibSettings.ServerVariable, Server.BaseUrl + "/game_client/");
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Stop();
        }

        protected bool Requested(string path)
        {
            lock (Server.Sync) return Server.Requests.Any(r => r.Path == path);
        }

        /// <summary>The start-up's loads: AssetLoader over the CDN that meta/all names (as Initialize starts it), then MasterManager.</summary>
        protected AssetLoader LoadMaster()
        {
            AssetLoader.Restart(); // the loader's flags are static: clear the last test's, as a restart does
            var loader = new GameObject("AssetLoader").AddComponent<AssetLoader>();
            var master = new GameObject("MasterManager").AddComponent<Jalsato.Service.Noraneco.Master.MasterManager>();
            Assert.True(RunUntil(() => loader.bundleManager != null));
            loader.Init(Server.BaseUrl + "/cdn");
            Assert.True(RunUntil(() => loader.canLoading && AssetLoader.allAssetsReady), loader.bundleManager.initError);
            master.Load();
            Assert.True(RunUntil(() => master.ready));
            return loader;
        }
    }

    /// <summary>Points the game at the stand-in as the start does: APIRoot from meta/all, ServerURL on the main.</summary>
    public abstract class CommTest : ServerTest
    {
        protected CommTest()
        {
            CommunicationEngine.APIRoot = Server.BaseUrl + "/game_client/";
            // The main of scene 0, held before its Start: only its ServerURL is used here.
            var main = new GameObject("NoranecoMain").AddComponent<NoranecoMain>();
            main.enabled = false;
            main.ServerURL = Server.BaseUrl + "/game_client/";
        }

        protected static void Send(params ICommand[] commands)
        {
            foreach (var command in commands)
                CommunicationEngine.GetInstance().AddCommand(command);
        }

        protected int[] RetryCounts(string path)
        {
            return Server.Requests.Where(r => r.Path == path).Select(r => (int)r.Body["retryCount"]).ToArray();
        }

        /// <summary>Loads the player from home/get as the start-up's StateLoadPlayer does.</summary>
        protected void LoadPlayer()
        {
            string json = null;
            var home = new HomeGet();
            home.onReceiveResponse = response => json = response.json;
            Send(home);
            Assert.True(RunUntil(() => json != null));
            GameDataManager.Load(json);
        }

        /// <summary>The basic story as start-up requests it and the quest map waits for it.</summary>
        protected static void LoadStory()
        {
            var story = GameDataManager.Instance.player.story;
            story.RequestBasicStory(null);
            Assert.True(RunUntil(() => story.isLoaded));
        }
    }
}
