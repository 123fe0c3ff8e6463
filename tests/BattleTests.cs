using System;
using System.Linq;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.ServerAPI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>J13: a story battle from its start answer, through the native battle stand-in, to its finish request.</summary>
    public class BattleTests : CommTest
    {
        const int Episode = 1;

        /// <summary>The shipped master over the stand-in's CDN, as start-up loads it (AssetLoader, then MasterManager).</summary>
        void LoadMaster()
        {
            var root = new GameObject("Main Root");
            root.AddComponent<AssetLoader>();
            root.AddComponent<Jalsato.Service.Noraneco.Master.MasterManager>();
            PlayerLoop.RunFrame(); // the loader's Start makes its bundle manager
            AssetLoader.Instance.Init(Server.BaseUrl + "/cdn");
            Assert.True(RunUntil(() => AssetLoader.initialized && AssetLoader.allAssetsReady));
            Jalsato.Service.Noraneco.Master.MasterManager.Instance.Load();
            Assert.True(RunUntil(() => Jalsato.Service.Noraneco.Master.MasterManager.Instance.ready));
        }

        /// <summary>Loads the player from home/get and asks battle/pve/start through BattleLauncher, as PrepareBattleAsync does.</summary>
        BattleInfo StartPve(BattleInfo info)
        {
            LoadMaster();
            LoadPlayer();

            string json = null;
            BattleLauncher.RequestPveStart(Episode, 0, 0, j => json = j);
            Assert.True(RunUntil(() => json != null));
            info.SetBattleServerData(json);

            return info;
        }

        /// <summary>
        /// BattleEngine.InitializeNoraneco as BattleScene calls it, with the battle scene's own objects: its map camera and
        /// the tagged overall effect. The effect's Refresh (which the camera's Awake calls) sets its battle clock, then
        /// throws on the missing skill camera rig prefab (art, not shipped; Unity throws too); the camera comes first so
        /// that its Awake completes, and the test calls Refresh itself.
        /// </summary>
        static BattleEngine Initialize(BattleInfo info)
        {
            new GameObject("MapCamera").AddComponent<MapCamera>();
            new GameObject("OverallEffect") { tag = "OverallEffect" }.AddComponent<OverallEffect>();
            Assert.Throws<ArgumentException>(() => OverallEffect.SharedInstance().Refresh());
            var engine = new BattleEngine();
            Assert.Equal(0, engine.InitializeNoraneco(info, null));
            return engine;
        }

        /// <summary>Tears the native battle down as BattleEngine.Destroy does (its map teardown refreshes the overall effect: art).</summary>
        static void Destroy(BattleEngine engine)
        {
            ((NoranecoPlugin)engine).Destroy();
        }

        [Fact]
        public void J13_PveBattleRunsOnTheNativeEngineAndTheFinishRequestCarriesItsResult()
        {
            var info = StartPve(new BattleInfo());
            var engine = Initialize(info);
            engine.StartBattle();
            for (var i = 0; i < 400 && !engine.Done; i++)
                engine.Update();
            Assert.True(engine.Done);

            var result = engine.GetResult();
            Assert.Contains("\"state\":2", result);
            string answer = null;
            BattleLauncher.RequestPveFinish(result, j => answer = j);
            Assert.True(RunUntil(() => answer != null));
            var finish = Server.Requests.Last(r => r.Path.EndsWith("battle/pve/finish"));
            Assert.Equal(result, (string)finish.Body["result"]);
            Destroy(engine);
        }

        [Fact]
        public void InitHandsStageLevelAndQuestIdToTheirOwnNativeParameters()
        {
            var info = new BattleInfo();
            info.SetModes(BattleInfo.BattleMode.GuildBattle, default(BattleInfo.PlayMode), default(BattleInfo.AttackMode));
            info.guildBattleDifficulty = 3;
            StartPve(info).SetQuestId(7);
            var engine = Initialize(info);

            Assert.Equal(3, engine.GetStageLevel());
            Assert.Contains("\"stageLevel\":3,\"storyEpisodeId\":7", engine.GetResult());
            Destroy(engine);
        }
    }
}
