using System;
using System.Linq;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.ServerAPI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>J13: a story battle from its start answer, through the native battle stand-in, to its finish request.</summary>
    public class BattleTests : ServerTest
    {
        const int Episode = 1;

        /// <summary>Signs the client in on the stand-in (home/get into GameDataManager) and asks battle/pve/start through BattleLauncher.</summary>
        BattleInfo StartPve(BattleInfo info)
        {
            Environment.SetEnvironmentVariable("NORANECO_BATTLE_FRAMES", "30");
            new GameObject("main").AddComponent<NoranecoMain>().UserId = 1;
            CommunicationEngine.APIRoot = Server.BaseUrl + "/game_client/";
            var home = new HomeGet();
            var loaded = false;
            home.onReceiveResponse += r => { GameDataManager.Load(r.json); loaded = true; };
            CommunicationEngine.GetInstance().AddCommand(home);
            Assert.True(RunUntil(() => loaded));

            string json = null;
            BattleLauncher.RequestPveStart(Episode, 0, 0, j => json = j);
            Assert.True(RunUntil(() => json != null));
            info.SetBattleServerData(json);
            return info;
        }

        static void RunToEnd(BattleEngine engine)
        {
            engine.StartBattle();
            for (var i = 0; i < 1000 && !engine.Done; i++)
                engine.Update();
            Assert.True(engine.Done);
        }

        [Fact]
        public void J13_PveBattleRunsOnTheNativeEngineAndTheFinishRequestCarriesItsResult()
        {
            var info = StartPve(new BattleInfo());
            var engine = new BattleEngine();
            Assert.Equal(0, engine.InitializeNoraneco(info, null));
            RunToEnd(engine);

            var result = engine.GetResult();
            Assert.Contains("\"state\":2", result);
            string answer = null;
            BattleLauncher.RequestPveFinish(result, j => answer = j);
            Assert.True(RunUntil(() => answer != null));
            var finish = Server.Requests.Last(r => r.Path.EndsWith("battle/pve/finish"));
            Assert.Equal(result, (string)finish.Body["result"]);
            engine.Destroy();
        }

        [Fact]
        public void InitHandsStageLevelAndQuestIdToTheirOwnNativeParameters()
        {
            var info = new BattleInfo();
            info.SetModes(BattleInfo.BattleMode.GuildBattle, default(BattleInfo.PlayMode), default(BattleInfo.AttackMode));
            info.guildBattleDifficulty = 3;
            StartPve(info).SetQuestId(7);
            var engine = new BattleEngine();
            Assert.Equal(0, engine.InitializeNoraneco(info, null));

            Assert.Equal(3, engine.GetStageLevel());
            Assert.Contains("\"stageLevel\":3,\"storyEpisodeId\":7", engine.GetResult());
            engine.Destroy();
        }
    }
}
