// Server-backed jobs (notes/jobs.md), each through the data call its screen makes, CommunicationEngine and the
// game server stand-in: J6 error recovery, J7 home, J8 login bonus, J10 story map, J12 story skit, J15 event quest,
// J16 expedition, J27 gacha, J30 item shop, J31 item use, J41 presents, J42 missions, J43 provider messages.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Jalsato.Master;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using Xunit;
using M = Jalsato.Service.Noraneco.Master;
using Mission = Jalsato.Service.Noraneco.GameData.Mission;
using GachaData = Jalsato.Service.Noraneco.GameData.Gacha;

namespace Tests
{
    /// <summary>The shipped master loaded as start-up loads it, then the player.</summary>
    public abstract class JobTest : CommTest
    {
        protected JobTest()
        {
            LoadMaster();
            LoadPlayer();
        }

        public override void Dispose()
        {
            M.MasterManager.Restart();
            base.Dispose();
        }

        /// <summary>The shipped table as registered on its wrapper.</summary>
        protected static T Table<T>() where T : ScriptableObject
        {
            return (T)Wrapper<T>().GetType().GetField("master").GetValue(Wrapper<T>());
        }

        /// <summary>Adds the test's rows to a shipped table and registers it again.</summary>
        protected static void Rows<T, E>(params E[] rows) where T : MasterBase<E>
        {
            var table = Table<T>();
            table.list.AddRange(rows);
            Wrapper<T>().SetData(table);
        }

        static IMasterWrapper Wrapper<T>()
        {
            return (IMasterWrapper)typeof(T).GetProperty("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
        }

        protected void Set(string key, string json)
        {
            lock (Server.Sync) Server.Document[key] = JsonNode.Parse(json);
        }

        protected int ServerInt(string key, string field)
        {
            lock (Server.Sync) return (int)Server.Document[key][field];
        }

        protected bool Requested(string path)
        {
            lock (Server.Sync) return Server.Requests.Any(r => r.Path == path);
        }

        protected static Player Me { get { return GameDataManager.Instance.player; } }

        protected static int Owned(IItemCollection items, int masterItemId)
        {
            foreach (var item in items)
                if (item.masterItem.id == masterItemId) return item.quantity;
            return 0;
        }

        protected const string Open = "2000-01-01 00:00:00", Close = "2099-12-31 00:00:00";
    }

    /// <summary>J41 presents, J42 missions, J43 provider messages, J8 login bonus: what home and its header open.</summary>
    public class JobInboxTests : JobTest
    {
        [Fact]
        public void J41_PresentBox_ListsThePresents_AndReceivingAllCreditsThePlayer()
        {
            int sc = Me.sc.amount;
            int count = -1;
            Singleton<PresentManager>.Instance.GetPresentCount((error, n) => count = n);
            IList<Player.Present> list = null;
            Me.GetPresentList(Player.SortOrder.NewestFirst, 0, 10, (error, presents, total) => list = presents);
            Assert.True(RunUntil(() => list != null));
            Assert.Equal(2, count);
            Assert.Equal(new[] { 502, 501 }, list.Select(p => p.id));

            List<Player.Present> received = null;
            Me.ReceivePresent(list.ToList(), (error, r) => received = r);
            Assert.True(RunUntil(() => received != null));

            Assert.All(received, p => Assert.Equal(ErrorCode.Ok, p.receiveErrorCode));
            Assert.Equal(sc + 1000, Me.sc.amount);
            Assert.Equal(25, Me.materialCollection.TryGetByMasterItemId(3000001).quantity);
            Assert.Equal(2, GameDataManager.Instance.presentHistoryList.GetList().Count);
            count = -1;
            Singleton<PresentManager>.Instance.GetPresentCount((error, n) => count = n);
            Assert.True(RunUntil(() => count >= 0));
            Assert.Equal(0, count);
        }

        [Fact]
        public void J42_Missions_CurrentListAndBadge_ThenCompletingAnAccomplishedOne()
        {
            Rows<M.Mission, M.Mission.Element>(
                new M.Mission.Element { id = 9000001, requirement = 1 }, new M.Mission.Element { id = 9000002, requirement = 1 });
            var missions = Singleton<MissionManager>.Instance;
            var all = missions.GetMissionAll();
            Assert.True(RunUntil(() => !all.MoveNext() && missions.isFinishEvent && missions.isFinishDaily));
            Assert.Equal(Mission.Status.Accomplished, missions.GetMissionList(Mission.Type.Normal).Single().status);
            Assert.Equal(1, missions.currentMissionBadge.normalSum);

            ErrorCode? result = null;
            missions.CompleteMission(9000001, error => result = error);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.Ok, result);
            Assert.Equal(0, missions.currentMissionBadge.normalSum);
            lock (Server.Sync) Assert.Equal(3, (int)Server.Document["missions"][0]["status"]);
        }

        [Fact]
        public void J42_CompletingAMissionNotYetAccomplished_IsRefused()
        {
            ErrorCode? result = null;
            Singleton<MissionManager>.Instance.CompleteMission(9000002, error => result = error);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.MissionNotAccomplished, result);
            lock (Server.Sync) Assert.Equal(1, (int)Server.Document["missions"][1]["status"]);
        }

        [Fact]
        public void J43_ProviderMessages_CountShowsUnread_AndReadingMarksThemRead()
        {
            Player.ProviderMessageCount count = null;
            Me.CountProviderMessage((error, c) => count = c);
            Assert.True(RunUntil(() => count != null));
            Assert.Equal(1, count.unread);

            IList<Player.ProviderMessage> read = null;
            Me.ReadProviderMessage((error, messages) => read = messages);
            Assert.True(RunUntil(() => read != null));
            // Handed to the warning popup while still unread.
            Assert.Equal("Thank you for playing.", read.Single().message);
            Assert.Equal(0, read.Single().readAt);

            count = null;
            Me.CountProviderMessage((error, c) => count = c);
            Assert.True(RunUntil(() => count != null));
            Assert.Equal(1, count.count);
            Assert.Equal(0, count.unread);
        }

        [Fact]
        public void J8_LoginBonus_HandsTheDaysRewardsToTheHomePopup_AndCreditsTheTicketBonus()
        {
            Rows<M.LoginBonus, M.LoginBonus.Element>(
                new M.LoginBonus.Element { id = 1, type = M.LoginBonus.Type.Beginner, category = M.LoginBonus.Category.Hc, quantity = 50 },
                new M.LoginBonus.Element { id = 2, type = M.LoginBonus.Type.Week, category = M.LoginBonus.Category.Sc, quantity = 500 });
            Rows<M.Ticket, M.Ticket.Element>(new M.Ticket.Element { id = "ticket170", days = 30, defaultHc = 170 });
            Set("loginBonus", "{\"beginner\":{\"progress\":1,\"message\":\"Day 1\"},\"week\":{\"progress\":2,\"message\":\"Monday\"}}");
            Set("ticketBonuses", "[{\"amenityLabel\":\"ticket170\",\"day\":3,\"quantity\":170,\"issuingResult\":1}]");
            int hc = Me.hc.amount;

            // As HomeScene.CheckPopup asks for it, once a day.
            var bonus = GameDataManager.Instance.loginBonus;
            int now = ServerTime.now;
            Assert.True(bonus.ShouldShow(now));
            bonus.SetLastRequestAt(now);
            var done = false;
            bonus.RequestLoginBonus(() => done = true);
            Assert.True(RunUntil(() => done));

            Assert.Equal(new[] { "HC", "SC" }, bonus.GetLoginBonusDataList().Select(b => b.name));
            Assert.Equal("Monday", bonus.loginBonusWeek.description);
            Assert.Equal(3, bonus.GetTicketBonusDataList().Single().day);
            Assert.Equal(hc + 170, Me.hc.amount);
            Assert.False(bonus.ShouldShow(now));
        }
    }

    /// <summary>J7: the home screen's work before its view, and the badges it asks for once the view is up.</summary>
    public class JobHomeTests : JobTest
    {
        static T Held<T>(HomeScene home, string field)
        {
            return (T)typeof(HomeScene).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(home);
        }

        [Fact]
        public void J7_Home_AdvanceRequestsGiveTheHeadersCounts_AndTheBadges()
        {
            var home = HomeScene.Create();
            home.ExecuteInAdvance();
            Assert.True(RunUntil(() => Held<bool>(home, "providerBadgeReady") && Held<bool>(home, "hcBoxReady")
                && Held<bool>(home, "ticketReady") && Held<bool>(home, "gachaInfoReady")));

            // The header's warning count and the unread ones that become popups; the HC box sale, as the store lists its
            // ticket and the player holds none.
            Assert.Equal(1, Held<int>(home, "providerMessageCount"));
            Assert.Equal(1, Held<int>(home, "providerUnreadMessageCount"));
            Assert.True(Held<bool>(home, "showHcBox"));
            Assert.Null(Me.GetTicket("ticket170"));
            Assert.True(Requested("player/present/history/list") && Requested("player/mission/completed/get") && Requested("gacha/info"));

            // The badges, as OnBeforeEnter asks for them past its views.
            bool missions = false;
            int presents = -1;
            Player.FriendCount friends = null;
            Singleton<MissionManager>.Instance.GetMissionBadge(() => missions = true);
            Singleton<PresentManager>.Instance.GetPresentCount((error, count) => presents = count);
            Singleton<FriendManager>.Instance.GetFriendCount((error, count) => friends = count);
            Assert.True(RunUntil(() => missions && presents >= 0 && friends != null));
            Assert.Equal(1, Singleton<MissionManager>.Instance.currentMissionBadge.total);
            Assert.Equal(2, presents);
            Assert.Equal(1, friends.approvals);
        }
    }

    /// <summary>J6: the error recovery a player meets during a session.</summary>
    public class JobRecoveryTests : JobTest
    {
        [Fact]
        public void J6_ARefusedCallIsResentOnce_ThenMaintenanceMidSessionStopsTheNextCallAtItsPopup()
        {
            int sc = Me.sc.amount;
            Server.FailNext("player/present/receive", (int)Jalsato.Service.Noraneco.ServerAPI.Error.INVALID_DATA);
            IList<Player.Present> list = null;
            Me.GetPresentList(Player.SortOrder.NewestFirst, 0, 10, (error, presents, total) => list = presents);
            Assert.True(RunUntil(() => list != null));
            List<Player.Present> received = null;
            Me.ReceivePresent(list.ToList(), (error, r) => received = r);
            Assert.True(RunUntil(() => received != null));

            // Resent once and credited once.
            Assert.Equal(new[] { 0, 1 }, RetryCounts("player/present/receive"));
            Assert.Equal(sc + 1000, Me.sc.amount);

            Server.Maintenance = true;
            var answered = false;
            Me.CountProviderMessage((error, count) => answered = true);
            RunUntil(() => false, 60);

            // Not resent, and the caller is never answered. The maintenance popup, whose OK restarts, has no prefab; the
            // engine's fallback, its network error popup, then stops at its error catalogue (Resources Error/ErrorData).
            Assert.Contains(LoggedExceptions, e => e.Contains("CommunicationEngine.OpenRetryPopup") && e.Contains("ErrorPopup.Show"));
            Assert.False(answered);
            Assert.Single(Server.Requests, r => r.Path == "provider/message/count");
        }
    }

    /// <summary>J27 gacha, J30 item shop, J31 item use: the HC and item spends.</summary>
    public class JobGachaAndShopTests : JobTest
    {
        const int Boost = 4000001;

        void GachaMaster()
        {
            Rows<M.Gacha, M.Gacha.Element>(
                new M.Gacha.Element { id = 70, type = M.Gacha.GachaType.Character, openAt = Open, closeAt = Close });
            Rows<M.GachaSpec, M.GachaSpec.Element>(
                new M.GachaSpec.Element { id = 7000001, masterGachaId = 70, type = M.GachaSpec.GachaSpecType.SingleGacha, hc = 100 },
                new M.GachaSpec.Element { id = 7000002, masterGachaId = 70, type = M.GachaSpec.GachaSpecType.MultipleGacha, hc = 1000 });
            var info = false;
            GameDataManager.Instance.gacha.RequestGachaInfo(() => info = true);
            Assert.True(RunUntil(() => info));
        }

        void BoostMaster()
        {
            Table<M.Item>().list.Single(i => i.id == Boost).category = M.Item.Category.BoostItem;
            Rows<M.BoostItem, M.BoostItem.Element>(
                new M.BoostItem.Element { id = Boost, buyHc = 30, availableTime = 3600, scBoost = 20 });
        }

        [Fact]
        public void J27_GachaDraw_SpendsHc_AndAddsTheCharacterWithItsWeapon()
        {
            GachaMaster();
            lock (Server.Sync) Server.Document["gacha"][0]["pool"] = JsonNode.Parse("[{\"masterObjectId\":1000002,\"masterWeaponId\":2000002}]");
            int characters = Me.characterCollection.Count(), weapons = Me.weaponCollection.Count();

            List<GachaData.Result> result = null;
            GameDataManager.Instance.gacha.RequestGachaLot(7000001, r => result = r);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(1000002, result.Single().masterObject.id);
            Assert.Equal(400, Me.hc.amount);
            Assert.Equal(400, ServerInt("player", "hc"));
            Assert.Equal(characters + 1, Me.characterCollection.Count());
            Assert.Equal(weapons + 1, Me.weaponCollection.Count());
            Assert.Equal(1, GameDataManager.Instance.gacha.gachaData[7000001].totalPlayCount);
        }

        [Fact]
        public void J27_GachaDraw_WithTooLittleHc_IsRefusedBeforeAnyRequest()
        {
            GachaMaster();
            var error = Assert.Throws<NoranecoException>(() => GameDataManager.Instance.gacha.RequestGachaLot(7000002, r => { }));

            Assert.StartsWith("HC insufficient", error.Message);
            Assert.Equal(500, Me.hc.amount);
            RunUntil(() => false, 30);
            Assert.False(Requested("gacha/lot"));
        }

        [Fact]
        public void J30_ItemShopBuy_SpendsHc_AndAddsTheItems()
        {
            BoostMaster();
            ErrorCode? result = null;
            Me.BuyBoostItem(Boost, 2, (error, presentId) => result = error);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.Ok, result);
            Assert.Equal(440, Me.hc.amount);
            Assert.Equal(440, ServerInt("player", "hc"));
            Assert.Equal(4, Owned(Me.itemCollection, Boost));
        }

        [Fact]
        public void J30_ItemShopBuy_BeyondTheHcBalance_IsRefusedBeforeAnyRequest()
        {
            BoostMaster();
            ErrorCode? result = null;
            Me.BuyBoostItem(Boost, 17, (error, presentId) => result = error);

            Assert.Equal(ErrorCode.ResourceInsufficient, result);
            Assert.Equal(500, Me.hc.amount);
            RunUntil(() => false, 30);
            Assert.False(Requested("player/boost/item/buy"));
        }

        [Fact]
        public void J31_BoostItemUse_ConsumesOne_AndStartsTheBoost()
        {
            BoostMaster();
            ErrorCode? result = null;
            int expireAt = 0;
            Me.UseBoostItem(Boost, (error, expire) => { result = error; expireAt = expire; });
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.Ok, result);
            Assert.Equal(1, Owned(Me.itemCollection, Boost));
            Assert.Equal(20, Me.GetBoost().sc);
            Assert.Equal(expireAt, Me.GetBoost().scExpireAt);
            Assert.InRange(expireAt - ServerTime.now, 3590, 3600);
            lock (Server.Sync) Assert.Equal(1, (int)Server.Document["item"][0]["quantity"]);
        }
    }

    /// <summary>J10 story map, J12 story skit, J15 event quest, J16 expedition: the story data the maps read and the battles they start.</summary>
    public class JobQuestTests : JobTest
    {
        const int EventPart = 30001, EventChapter = 31001, EventEpisode = 310001;

        void StoryMaster(string eventOpen = Open, string eventClose = Close)
        {
            Rows<M.StoryPart, M.StoryPart.Element>(
                new M.StoryPart.Element { id = EventPart, type = (int)M.StoryPart.StoryPartType.Event, openAt = eventOpen, closeAt = eventClose });
            Rows<M.StoryChapter, M.StoryChapter.Element>(
                new M.StoryChapter.Element { id = EventChapter, masterStoryPartId = EventPart });
            Rows<M.StoryEpisode, M.StoryEpisode.Element>(
                new M.StoryEpisode.Element { id = EventEpisode, masterStoryChapterId = EventChapter, type = (int)M.StoryEpisode.EpisodeType.EventQuest });
        }

        /// <summary>The basic story as start-up requests it and the quest map waits for it.</summary>
        void LoadStory()
        {
            Me.story.RequestBasicStory(null);
            Assert.True(RunUntil(() => Me.story.isLoaded));
        }

        [Fact]
        public void J10_StoryMap_LoadsTheServersProgress_IntoTheEpisodesTheMapShows()
        {
            StoryMaster();
            Set("story", "{\"parts\":[{\"masterStoryPartId\":10001,\"completed\":false,\"cleared\":false,\"chapters\":[{\"masterStoryChapterId\":11001,\"completed\":false,\"cleared\":false,"
                + "\"episodes\":[{\"masterStoryEpisodeId\":110001,\"cleared\":true,\"questMissionStatus\":[1,0,1],\"bosses\":[]}]}]}]}");
            LoadStory();

            var first = StoryUtility.Instance.GetEpisodeDataById(110001);
            Assert.Equal(StoryNodeState.Clear, first.currentState);
            Assert.Equal(new[] { 1, 0, 1 }, first.missionStates);
            Assert.Equal(StoryNodeState.New, StoryUtility.Instance.GetEpisodeDataById(110003).currentState);
            Assert.Equal("Part 1", StoryUtility.Instance.GetPartDataById(10001).masterStoryPart.partTitle);
        }

        [Fact]
        public void J10_AClearedEpisodeWithEveryMissionGot_IsComplete()
        {
            StoryMaster();
            Set("story", "{\"parts\":[{\"masterStoryPartId\":10001,\"completed\":false,\"cleared\":false,\"chapters\":[{\"masterStoryChapterId\":11001,\"completed\":false,\"cleared\":false,"
                + "\"episodes\":[{\"masterStoryEpisodeId\":110001,\"cleared\":true,\"questMissionStatus\":[1,1,1],\"bosses\":[]}]}]}]}");
            LoadStory();

            Assert.Equal(StoryNodeState.Complete, StoryUtility.Instance.GetEpisodeDataById(110001).currentState);
        }

        [Fact]
        public void J12_StorySkit_TheEpisodesSkitLoadsFromTheCdn_WithItsBeforeBattleDialogue()
        {
            LoadStory();
            // As the story map starts episode 3's battle: its skit is fetched while the deck is chosen.
            var info = QuestMapScene.CreateBattleInfoOfSingleModeBattle(110003);
            Assert.True(info.hasStoryCollection);
            Assert.True(RunUntil(() => info.isStoryCollectionReady));

            // What GoBattle reads to open the storyboard scene before the battle.
            var skit = info.GetStoryCollection();
            Assert.Equal(110003, skit.masterStoryEpisodeId);
            Assert.True(skit.ContainsDialogue(StoryCommands.DialogueType.BeforeBattle));
            Assert.False(skit.ContainsDialogue(StoryCommands.DialogueType.AfterBattle));
            Assert.Equal("They are coming. Get ready.", skit.startStory.timeline[0].commands[0].textArgument);
        }

        [Fact]
        public void J15_EventQuestStart_SendsTheEventEpisodeWithTheCurrentDeck_AndGetsItsBattle()
        {
            StoryMaster();
            LoadStory();
            var part = M.StoryPart.Get(EventPart);
            Assert.True(EventQuestController.IsOpen(part, ServerTime.now));

            var info = EventQuestScene.CreateBattleInfoOfSingleModeBattle(EventEpisode);
            Assert.True(info.isFirstTime);
            Assert.True(info.IsPveBattle());
            string json = null;
            BattleLauncher.RequestPveStart(info.masterStoryEpisode.id, info.GetHelperPlayerId(), info.GetHelperPlayerObjectId(), j => json = j);
            Assert.True(RunUntil(() => json != null));
            info.SetBattleServerData(json);

            Assert.Equal(EventEpisode, info.serverData.stage.id);
            Assert.Equal(new[] { 101, 102, 103 }, info.serverData.player.characters.Select(c => c.id));
            lock (Server.Sync) Assert.Equal(EventEpisode, (int)Server.Document["battle"]["masterStoryEpisodeId"]);
        }

        [Fact]
        public void J15_AnEventPastItsCloseTime_IsNotOpen()
        {
            StoryMaster(eventClose: "2001-01-01 00:00:00");
            Assert.False(EventQuestController.IsOpen(M.StoryPart.Get(EventPart), ServerTime.now));
        }

        [Fact]
        public void J16_Expedition_TeamThenDeckSet_AndGetReturnsThem()
        {
            StoryMaster();
            LoadStory();
            ErrorCode? team = null, deck = null, got = null;
            // As QuestMapScene.OnExpeditionMakeTeam: the team, then its first three as the deck.
            Me.SetExpeditionTeam(new List<int> { 101, 102, 103 }, new List<int> { 201, 202, 203 }, e => team = e);
            Assert.True(RunUntil(() => team != null));
            Me.SetExpeditionDeckCharacters(new List<int> { 103, 101 }, e => deck = e);
            Assert.True(RunUntil(() => deck != null));
            Me.GetExpedition((e, expedition) => got = e);
            Assert.True(RunUntil(() => got != null));

            Assert.Equal(ErrorCode.Ok, team);
            Assert.Equal(ErrorCode.Ok, deck);
            Assert.Equal(ErrorCode.Ok, got);
            Assert.True(Me.expedition.IsActive());
            Assert.Equal(new[] { 101, 102, 103 }, Me.expedition.teamCharacters.Select(c => c.id));
            Assert.Equal(new[] { 103, 101 }, Me.GetExpeditionDeckCharacters().Select(c => c.id));
            Assert.Equal(2000013, Me.expedition.teamCharacters[2].weapon.masterWeapon.id);
        }
    }
}
