using System;
using System.Linq;
using System.Reflection;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;
using UnityEngine;
using Xunit;
using MasterItem = Jalsato.Service.Noraneco.Master.Item;

namespace Tests
{
    /// <summary>A story battle from its start answer, through the native battle stand-in, to its finish request; then its answer applied.</summary>
    public class BattleTests : CommTest
    {
        const int Episode = 110001; // a story episode of the shipped master

        /// <summary>
        /// Loads the player from home/get and its story, and asks battle/pve/start through BattleLauncher, as PrepareBattleAsync
        /// does. Without an info, the quest map's own is made.
        /// </summary>
        BattleInfo StartPve(BattleInfo info = null)
        {
            LoadMaster();
            LoadPlayer();
            LoadStory();
            info = info ?? QuestMapScene.CreateBattleInfoOfSingleModeBattle(Episode);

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

        /// <summary>Runs the native battle to its end and returns its result.</summary>
        static string Fight(BattleEngine engine)
        {
            engine.StartBattle();
            for (var i = 0; i < 400 && !engine.Done; i++)
                engine.Update();
            Assert.True(engine.Done);
            return engine.GetResult();
        }

        [Fact]
        public void PveBattleRunsOnTheNativeEngineAndTheFinishRequestCarriesItsResult()
        {
            var info = StartPve(new BattleInfo());
            var engine = Initialize(info);
            var result = Fight(engine);
            Assert.Contains("\"state\":2", result);
            string answer = null;
            BattleLauncher.RequestPveFinish(result, j => answer = j);
            Assert.True(RunUntil(() => answer != null));
            var finish = Server.Requests.Last(r => r.Path.EndsWith("battle/pve/finish"));
            Assert.Equal(result, (string)finish.Body["result"]);

            // The answer as BattleScene reads it: the won battle comes back cleared (state 2), with three mission statuses.
            var served = LitJson.JsonMapper.ToObject<BattleScene.ServerResult>(answer);
            Assert.Equal(0, served.error);
            Assert.Equal(2, served.result.state);
            Assert.Equal(3, served.player.questMissionStatus.Length);
            Destroy(engine);

            // The first clear: the quest row's exp and sc go to the player, and the next loads show them and the cleared stage.
            var quest = Quest.Get(StoryEpisode.Get(Episode).masterQuestId);
            Assert.Equal(served.player.expBefore + quest.totalExp, served.player.expAfter);
            Assert.Equal(served.player.scBefore + quest.totalSc, served.player.scAfter);
            LoadPlayer();
            Assert.Equal(served.player.expAfter, GameDataManager.Instance.player.exp);
            Assert.Equal(served.player.scAfter, GameDataManager.Instance.player.sc.amount);
            LoadStory();
            Assert.Equal(StoryNodeState.Clear, StoryUtility.Instance.GetEpisodeDataById(Episode).currentState);
        }

        [Fact]
        public void BattleResult_TheFinishAnswerGivesExpScDropsAndMissionMarks()
        {
            var info = StartPve();
            var engine = Initialize(info);
            string answer = null;
            BattleLauncher.RequestPveFinish(Fight(engine), j => answer = j);
            Assert.True(RunUntil(() => answer != null));
            Destroy(engine);
            var player = GameDataManager.Instance.player;
            var served = LitJson.JsonMapper.ToObject<BattleScene.ServerResult>(answer);
            // The material drops, each with the quantity it should come to.
            var drops = served.result.treasures.Where(t => t.masterItemId != 0 && MasterItem.Get(t.masterItemId).type == MasterItem.Type.Material)
                .GroupBy(t => t.masterItemId).ToDictionary(g => g.Key, g => (player.materialCollection.TryGetByMasterItemId(g.Key)?.quantity ?? 0) + g.Sum(t => t.quantity));

            // BattleScene's own handler of the answer (private: the battle flow calls it once its prefabs have played).
            typeof(BattleScene).GetMethod("ParseBattleResultJson", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(BattleScene.Create(info), new object[] { answer });

            Assert.Equal(served.player.expAfter, player.exp);
            Assert.Equal(served.player.scAfter, player.sc.amount);
            Assert.NotEmpty(drops);
            foreach (var drop in drops)
                Assert.Equal(drop.Value, player.materialCollection.TryGetByMasterItemId(drop.Key).quantity);
            var episode = StoryUtility.Instance.GetEpisodeDataById(Episode);
            Assert.Equal(StoryNodeState.Clear, episode.currentState);
            Assert.Equal(served.player.questMissionStatus, episode.missionStates);

            // The server kept them: the next load shows the same quantities.
            LoadPlayer();
            foreach (var drop in drops)
                Assert.Equal(drop.Value, GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(drop.Key).quantity);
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

        // BattleScene's ParseBattleResultJson (private, run only inside its prefab-driven battle flow) applies the finish
        // answer to the player through these public calls; the rules they hold are tested here.

        [Fact]
        public void FinishExpRaisesTheRankStepByStepUpToTheMaxAndNeverLowersIt()
        {
            LoadMaster();
            LoadPlayer();
            var player = GameDataManager.Instance.player;
            int max = MasterParameter.GetValue<int>("player_rank_max");
            Assert.Equal(1, player.rank);

            // Past rank 3's threshold, short of rank 4's: two steps at once.
            int exp = player.GetRequiredExpToRank(3) + 1;
            Assert.True(exp < player.GetRequiredExpToRank(4));
            player.UpdateExp(exp);
            Assert.Equal(3, player.rank);
            Assert.Equal(exp, player.exp);

            player.UpdateExp(player.GetRequiredExpToRank(max) * 10);
            Assert.Equal(max, player.rank);

            player.UpdateExp(50);
            Assert.Equal(max, player.rank);
            Assert.Equal(50, player.exp);
        }

        [Fact]
        public void TreasureAddsMaterialUpToItsCapAndWeaponsOnlyUnderNewIds()
        {
            LoadMaster();
            LoadPlayer();
            var player = GameDataManager.Instance.player;
            int cap = MasterParameter.GetValue<int>("material_quantity_max");
            int owned = player.materialCollection.TryGetByMasterItemId(3000001).quantity;

            Assert.Equal(cap - owned, player.AppendMaterial(3000001, cap - owned + 5));
            Assert.Equal(cap, player.materialCollection.TryGetByMasterItemId(3000001).quantity);
            Assert.Equal(0, player.AppendMaterial(9999999, 1));

            var weapons = player.weaponCollection.Count();
            Assert.Equal(1, player.AppendWeaponByMasterWeaponId(301, 2000002));
            Assert.Equal(0, player.AppendWeaponByMasterWeaponId(301, 2000002));
            Assert.Equal(weapons + 1, player.weaponCollection.Count());
        }
    }

    /// <summary>The battle map's models, driven frame by frame without their art.</summary>
    public class BattleMapModelTests : EngineTest
    {
        [Fact]
        public void APooledItemModelReusedForANewItemBindsItsEffectsToTheNewItem()
        {
            var model = new GameObject("item").AddComponent<ItemModel>();
            var first = new GameObject("first item");
            model.Init(first);

            // The item is picked up: its object goes and the model waits in the pool for the next item.
            GameObject.Destroy(first);
            PlayerLoop.RunFrame();
            var second = new GameObject("second item");
            second.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            model.Init(second);

            Assert.True(model.GetEffectPlayer().GetParentObjectQuaternion() == second.transform.rotation);
        }

        [Fact]
        public void ChangeAlphaFadesALoadedMeshObjectOnItsNextFrame()
        {
            var mesh = new GameObject("mesh").AddComponent<MeshFieldObject>();
            mesh.ImmediatelyUse();
            PlayerLoop.RunFrame();
            var renderer = mesh.GetComponent<Renderer>();
            renderer.sharedMaterial = new Material((Shader)null) { color = Color.white };
            // The mesh has loaded, as its loader reports.
            typeof(Jalsato.Ville.FTMesh).GetMethod("OnLoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mesh, null);

            mesh.ChangeAlpha(0.25f);
            PlayerLoop.RunFrame();

            Assert.Equal(new Color(1f, 1f, 1f, 0.25f), renderer.material.color);
        }
    }
}
