// Server-backed jobs, each through the data call its screen makes, CommunicationEngine and the
// game server stand-in: error recovery, home, login bonus, story map, story skit, event quest,
// expedition, gacha, HC box, item shop, item use, gem history, presents, missions,
// provider messages.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using JalsatoGameLib;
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
        /// <summary>
        /// Each test starts from the state start-up leaves: master first, then the player, then the
        /// balance read. The balance read comes after the player load because its result is written
        /// into the player's HC.
        /// </summary>
        protected JobTest()
        {
            LoadMaster();
            LoadPlayer();
            GemUpdate();
        }

        /// <summary>The balance read that follows the player load at start-up and opens each shop: the SDK's gems become the player's HC; the finished update.</summary>
        protected static GemUpdate GemUpdate()
        {
            // A fresh GemUpdate per call: it is polled through Update until it reports exited. A
            // run that never exits or ends without success fails the test here rather than leaving
            // a stale balance.
            var update = new GemUpdate();
            // RunUntil drives the loop with this condition. Its false result, when the limit
            // passes before the update exits, fails the assertion.
            Assert.True(RunUntil(() => { update.Update(); return update.exited; }));
            Assert.True(update.success);
            return update;
        }

        /// <summary>The newest present, as the present box lists it.</summary>
        protected Player.Present NewestPresent()
        {
            // Null until the callback fires, so the wait below tells "no answer yet" apart from an
            // answer.
            IList<Player.Present> list = null;
            // Offset 0 and count 1 with NewestFirst ask for just the first entry of the present
            // box as the box orders it.
            Me.GetPresentList(Player.SortOrder.NewestFirst, 0, 1, (error, presents, total) => list = presents);
            Assert.True(RunUntil(() => list != null));
            // Single also checks that exactly one present came back; an empty box fails here.
            return list.Single();
        }

        /// <summary>
        /// Tests edit the master in place, such as adding episodes or assets and rewiring an
        /// episode's from. Restarting the MasterManager before the base teardown keeps those edits
        /// out of the next test.
        /// </summary>
        public override void Dispose()
        {
            M.MasterManager.Restart();
            base.Dispose();
        }

        protected void Set(string key, string json)
        {
            // Replaces a whole top-level entry of the server document, not a field of it. It is
            // taken under Server.Sync, as every read and write of Server.Document in these tests
            // is.
            lock (Server.Sync) Server.Document[key] = JsonNode.Parse(json);
        }

        protected int ServerInt(string key, string field)
        {
            // The int cast on the JsonNode fails the test if the key or field is missing or not a
            // number.
            lock (Server.Sync) return (int)Server.Document[key][field];
        }

        /// <summary>
        /// Static so the static helpers, such as Owned's callers and TicketAfterList, can read the
        /// current player too.
        /// </summary>
        protected static Player Me { get { return GameDataManager.Instance.player; } }

        /// <summary>
        /// Returns the quantity of the first entry whose master id matches, or 0 when the player
        /// holds none. For example, after buying 2 boost items on top of the 2 held, it reads 4.
        /// </summary>
        protected static int Owned(IItemCollection items, int masterItemId)
        {
            foreach (var item in items)
                if (item.masterItem.id == masterItemId) return item.quantity;
            return 0;
        }
    }

    /// <summary>Presents, missions, provider messages, login bonus: what home and its header open.</summary>
    public class JobInboxTests : JobTest
    {
        [Fact]
        public void PresentBox_ListsThePresents_AndReceivingAllCreditsThePlayer()
        {
            // Taken before receiving so the credit is checked as a difference, not as an absolute
            // balance.
            int sc = Me.sc.amount;
            int count = -1;
            // Only the list is awaited below. The count is asserted right after, so its answer has
            // to arrive no later than the list's.
            Singleton<PresentManager>.Instance.GetPresentCount((error, n) => count = n);
            IList<Player.Present> list = null;
            Me.GetPresentList(Player.SortOrder.NewestFirst, 0, 10, (error, presents, total) => list = presents);
            Assert.True(RunUntil(() => list != null));
            Assert.Equal(2, count);
            // Newest first puts present 502 ahead of 501.
            Assert.Equal(new[] { 502, 501 }, list.Select(p => p.id));

            List<Player.Present> received = null;
            // The whole listed set is received in one call; each returned present carries its own
            // error code, checked next.
            Me.ReceivePresent(list.ToList(), (error, r) => received = r);
            Assert.True(RunUntil(() => received != null));

            Assert.All(received, p => Assert.Equal(ErrorCode.Ok, p.receiveErrorCode));
            // Together the two presents credit 1000 SC and bring material 3000001 to 25.
            Assert.Equal(sc + 1000, Me.sc.amount);
            Assert.Equal(25, Me.materialCollection.TryGetByMasterItemId(3000001).quantity);
            // Each received present leaves one entry in the history list, so two receipts make two
            // entries.
            Assert.Equal(2, GameDataManager.Instance.presentHistoryList.GetList().Count);
            // Reset to -1 so the wait below sees the fresh answer and not the count of 2 from
            // before the receipt.
            count = -1;
            Singleton<PresentManager>.Instance.GetPresentCount((error, n) => count = n);
            Assert.True(RunUntil(() => count >= 0));
            Assert.Equal(0, count);
        }

        [Fact]
        public void Missions_CurrentListAndBadge_ThenCompletingAnAccomplishedOne_PutsItsRewardInThePresentBox()
        {
            // GetMissionAll is an enumerator. It is stepped inside RunUntil until it ends and both
            // the event and daily fetches report finished.
            var missions = Singleton<MissionManager>.Instance;
            var all = missions.GetMissionAll();
            Assert.True(RunUntil(() => !all.MoveNext() && missions.isFinishEvent && missions.isFinishDaily));
            // The shipped data has one normal mission, already accomplished, and the badge counts
            // it as the one claimable mission.
            Assert.Equal(Mission.Status.Accomplished, missions.GetMissionList(Mission.Type.Normal).Single().status);
            Assert.Equal(1, missions.currentMissionBadge.normalSum);

            ErrorCode? result = null;
            // 9000001 is that accomplished mission. The callback gets the server's error code,
            // left null until it answers.
            missions.CompleteMission(9000001, error => result = error);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.Ok, result);
            // Completing it clears the badge's normal count from 1 to 0.
            Assert.Equal(0, missions.currentMissionBadge.normalSum);
            // The server document's first mission moves to Completed. Both sides are compared as
            // ints because the document stores the status as a number.
            lock (Server.Sync) Assert.Equal((int)Mission.Status.Completed, (int)Server.Document["missions"][0]["status"]);
            var reward = M.Mission.Get(9000001);
            Assert.Equal(M.Mission.RewardType.Material, reward.rewardType); // so its rewardId names the item
            // The reward goes to the present box instead of straight to the player. It carries the
            // master row's reward type as its category, plus the row's id and quantity.
            var present = NewestPresent();
            // The reward type and the present category are different enums, so they are compared
            // through their int values.
            Assert.Equal((int)reward.rewardType, (int)present.category);
            Assert.Equal(reward.rewardId, present.masterId);
            Assert.Equal(reward.rewardQuantity, present.quantity);
        }

        [Fact]
        public void CompletingAMissionNotYetAccomplished_IsRefused()
        {
            ErrorCode? result = null;
            // 9000002 is only revealed, not accomplished, so the server answers with an error
            // instead of Ok.
            Singleton<MissionManager>.Instance.CompleteMission(9000002, error => result = error);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.MissionNotAccomplished, result);
            // The refused mission, second in the document, keeps its Revealed status.
            lock (Server.Sync) Assert.Equal((int)Mission.Status.Revealed, (int)Server.Document["missions"][1]["status"]);
        }

        [Fact]
        public void MissionHistory_AFetchAlreadyUnderway_AnswersTheMenuOnce_AndAFetchedListAnswersAtOnce()
        {
            const string path = "player/mission/completed/get";
            var missions = new MissionManager(); // nothing fetched yet, as after start-up
            // HomeScene's advance fetch, then MissionHistoryMenu's while that one is still under way.
            missions.UpdateCompletedMissionList();
            // Collects every answer the menu's callback gets, so a duplicate answer would show as
            // a second entry.
            var answers = new List<ErrorCode>();
            missions.UpdateCompletedMissionList(answers.Add);
            // Both calls send their own request; the wait ends once two requests are logged and
            // the manager marks the list fetched.
            Assert.True(RunUntil(() => Server.Requests.Count(r => r.Path == path) == 2 && missions.alreadyGetCompletedMissionList));
            // Extra steps give any late second answer time to arrive. The result is ignored
            // because the condition should stay false.
            RunUntil(() => answers.Count > 1, 300);
            // The first call has no callback, so one Ok means the menu was answered exactly once.
            Assert.Equal(new[] { ErrorCode.Ok }, answers);

            // With the list already fetched, the callback runs during the call itself, so no
            // RunUntil is needed before the check.
            missions.UpdateCompletedMissionList(answers.Add);
            Assert.Equal(new[] { ErrorCode.Ok, ErrorCode.Ok }, answers);
            // Still two requests: the answered-at-once call sends nothing.
            Assert.Equal(2, Server.Requests.Count(r => r.Path == path));
        }

        [Fact]
        public void ProviderMessages_CountShowsUnread_AndReadingMarksThemRead()
        {
            Player.ProviderMessageCount count = null;
            // The count answer is null until it arrives.
            Me.CountProviderMessage((error, c) => count = c);
            Assert.True(RunUntil(() => count != null));
            // The shipped server data has one message, not yet read.
            Assert.Equal(1, count.unread);

            IList<Player.ProviderMessage> read = null;
            // The read call returns the messages it reads.
            Me.ReadProviderMessage((error, messages) => read = messages);
            Assert.True(RunUntil(() => read != null));
            // Handed to the warning popup while still unread.
            Assert.Equal("Thank you for playing.", read.Single().message);
            // readAt is 0 in what is handed back, the state before this read marked it.
            Assert.Equal(0, read.Single().readAt);

            // Cleared so the wait sees the count asked after reading.
            count = null;
            Me.CountProviderMessage((error, c) => count = c);
            Assert.True(RunUntil(() => count != null));
            // The message is still counted after reading; only the unread number drops, from 1 to
            // 0.
            Assert.Equal(1, count.count);
            Assert.Equal(0, count.unread);
        }

        [Fact]
        public void LoginBonus_HandsTheDaysRewardsToTheHomePopup_AndGrantsThemAndTheTicketBonus()
        {
            // A day-3 ticket bonus of 170 for the ticket170 label, already issued, so the request
            // should credit its HC at once.
            Set("ticketBonuses", "[{\"amenityLabel\":\"ticket170\",\"day\":3,\"quantity\":170,\"issuingResult\":1}]");
            // HC before the request; every later check is relative to it.
            int hc = Me.hc.amount;

            // As HomeScene.CheckPopup asks for it, once a day.
            var bonus = GameDataManager.Instance.loginBonus;
            // One server time reading is used for every ShouldShow and SetLastRequestAt call, so
            // all the daily checks compare against the same instant.
            int now = ServerTime.now;
            Assert.True(bonus.ShouldShow(now));
            // Recording the request time before asking is what turns ShouldShow false afterwards,
            // as the last check of this block shows.
            bonus.SetLastRequestAt(now);
            var done = false;
            // The callback takes no result; the bonus data is read from the login bonus object
            // once it has run.
            bonus.RequestLoginBonus(() => done = true);
            Assert.True(RunUntil(() => done));

            // The day's rewards come in master order: HC, SC, then a material.
            Assert.Equal(new[] { "HC", "SC", "Material A" }, bonus.GetLoginBonusDataList().Select(b => b.name));
            Assert.Equal("Day 1", bonus.loginBonusWeek.description);
            Assert.Equal(3, bonus.GetTicketBonusDataList().Single().day);
            // The ticket bonus's 170 HC is in the player right after the request, before any
            // balance read.
            Assert.Equal(hc + 170, Me.hc.amount);
            // Same instant as before, now after the recorded request: no second showing that day.
            Assert.False(bonus.ShouldShow(now));
            // The next balance read holds the day's HC as well; the day's other rewards wait in the present box.
            GemUpdate();
            // Worked through: the starting HC, plus 170 from the ticket, plus the HC quantity of
            // login bonus row 1, which appears only once the balance is read again.
            Assert.Equal(hc + 170 + M.LoginBonus.Get(1).quantity, Me.hc.amount);
            // The reward of login bonus row 3, the material, is the newest present in the box.
            Assert.Equal(M.LoginBonus.Get(3).rewardId, NewestPresent().masterId);
        }
    }

    /// <summary>The home screen's work before its view, and the badges it asks for once the view is up.</summary>
    public class JobHomeTests : JobTest
    {
        /// <summary>
        /// Reads a private instance field of HomeScene by name. A wrong name makes GetField return
        /// null and GetValue throw; a wrong type fails the cast.
        /// </summary>
        static T Held<T>(HomeScene home, string field)
        {
            return (T)typeof(HomeScene).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(home);
        }

        [Fact]
        public void Home_AdvanceRequestsGiveTheHeadersCounts_AndTheBadges()
        {
            // The advance work runs on its own scene instance, with nothing drawn.
            var home = HomeScene.Create();
            // The four ready flags below are set as the advance requests are answered; all four
            // are awaited together.
            home.ExecuteInAdvance();
            Assert.True(RunUntil(() => Held<bool>(home, "providerBadgeReady") && Held<bool>(home, "hcBoxReady")
                && Held<bool>(home, "ticketReady") && Held<bool>(home, "gachaInfoReady")));

            // The header's warning count and the unread ones that become popups; the HC box sale, as the store lists its
            // ticket and the player holds none.
            Assert.Equal(1, Held<int>(home, "providerMessageCount"));
            // The unread count matches the total of 1, so the single message would also become a
            // popup.
            Assert.Equal(1, Held<int>(home, "providerUnreadMessageCount"));
            // The sale shows because the store lists the box's ticket and the next line finds the
            // player holding none.
            Assert.True(Held<bool>(home, "showHcBox"));
            Assert.Null(Me.GetTicket("ticket170"));
            // The advance step also starts the present history, the completed missions and the
            // gacha info fetches.
            Assert.True(Requested("player/present/history/list") && Requested("player/mission/completed/get") && Requested("gacha/info"));

            // The badges, as OnBeforeEnter asks for them past its views.
            bool missions = false;
            // -1 and null mark answers not yet received, so one wait covers all three badge
            // requests.
            int presents = -1;
            Player.FriendCount friends = null;
            Singleton<MissionManager>.Instance.GetMissionBadge(() => missions = true);
            Singleton<PresentManager>.Instance.GetPresentCount((error, count) => presents = count);
            Singleton<FriendManager>.Instance.GetFriendCount((error, count) => friends = count);
            Assert.True(RunUntil(() => missions && presents >= 0 && friends != null));
            // The one accomplished normal mission makes the badge total 1.
            Assert.Equal(1, Singleton<MissionManager>.Instance.currentMissionBadge.total);
            Assert.Equal(2, presents);
            // The shipped friend data has one approval.
            Assert.Equal(1, friends.approvals);
        }
    }

    /// <summary>The error recovery a player meets during a session.</summary>
    public class JobRecoveryTests : JobTest
    {
        [Fact]
        public void ARefusedCallIsResentOnce_ThenMaintenanceMidSessionStopsTheNextCallAtItsPopup()
        {
            // SC before the receipt, to check that the retried request credits only once.
            int sc = Me.sc.amount;
            // Only the next receive request is refused, with INVALID_DATA; the one after it goes
            // through.
            Server.FailNext("player/present/receive", (int)Jalsato.Service.Noraneco.ServerAPI.Error.INVALID_DATA);
            IList<Player.Present> list = null;
            // The presents are listed first so the receive gets real present objects.
            Me.GetPresentList(Player.SortOrder.NewestFirst, 0, 10, (error, presents, total) => list = presents);
            Assert.True(RunUntil(() => list != null));
            List<Player.Present> received = null;
            // The callback fires only after the retried request succeeds.
            Me.ReceivePresent(list.ToList(), (error, r) => received = r);
            Assert.True(RunUntil(() => received != null));

            // Resent once and credited once.
            Assert.Equal(new[] { 0, 1 }, RetryCounts("player/present/receive"));
            // +1000 and not +2000: the refused attempt credited nothing.
            Assert.Equal(sc + 1000, Me.sc.amount);

            // From here on every request meets maintenance.
            Server.Maintenance = true;
            var answered = false;
            // Set only if the caller is ever answered.
            Me.CountProviderMessage((error, count) => answered = true);

            // Not resent, and the caller is never answered. The maintenance popup, whose OK restarts, has no prefab; the
            // engine's fallback, its network error popup, then stops at its error catalogue (Resources Error/ErrorData).
            Assert.True(RunUntil(() => LoggedExceptions.Any(e => e.Contains("CommunicationEngine.OpenRetryPopup") && e.Contains("ErrorPopup.Show"))));
            // Sixty more steps give any resend or late answer time to appear. The result is
            // ignored because the condition is always false.
            RunUntil(() => false, 60);
            Assert.False(answered);
            // A single request to the count path: maintenance is not resent.
            Assert.Single(Server.Requests, r => r.Path == "provider/message/count");
        }
    }

    /// <summary>The gacha, the item shop and item use: the HC and item spends.</summary>
    public class JobGachaAndShopTests : JobTest
    {
        /// <summary>
        /// Master item id of the boost item the shop sells and the player holds 2 of at start.
        /// </summary>
        const int Boost = 4000001;

        /// <summary>The open gachas' specs as the gacha screen asks for them.</summary>
        void GachaInfo()
        {
            // Without this request, the gacha data, such as gachaData[7000001], has no specs for
            // the draw to use.
            var info = false;
            GameDataManager.Instance.gacha.RequestGachaInfo(() => info = true);
            Assert.True(RunUntil(() => info));
        }

        [Fact]
        public void GachaDraw_SpendsHc_AndAddsTheCharacterWithItsWeapon()
        {
            // Fetched before the pool is overwritten, so the draw uses the specs and the test's
            // pool.
            GachaInfo();
            // One character with its weapon as the only pool entry makes the draw's outcome known.
            lock (Server.Sync) Server.Document["gacha"][0]["pool"] = JsonNode.Parse("[{\"masterObjectId\":1000002,\"masterWeaponId\":2000002}]");
            // Counts before the draw; the draw should add one of each.
            int characters = Me.characterCollection.Count(), weapons = Me.weaponCollection.Count();

            List<GachaData.Result> result = null;
            // 7000001 is the single draw; its results come back through the callback.
            GameDataManager.Instance.gacha.RequestGachaLot(7000001, r => result = r);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(1000002, result.Single().masterObject.id);
            // The balance starts at 500, and the single draw costs 100, leaving 400. The server's
            // stored HC agrees.
            Assert.Equal(400, Me.hc.amount);
            Assert.Equal(400, ServerInt("player", "hc"));
            Assert.Equal(characters + 1, Me.characterCollection.Count());
            Assert.Equal(weapons + 1, Me.weaponCollection.Count());
            // The draw count for this gacha rises from 0 to 1.
            Assert.Equal(1, GameDataManager.Instance.gacha.gachaData[7000001].totalPlayCount);
            // A fresh balance read still gives 400, so the SDK's balance matches the spend as
            // well.
            GemUpdate();
            Assert.Equal(400, Me.hc.amount);
        }

        [Fact]
        public void TenDraw_GivesTenItems_AtItsFirstTimePrice()
        {
            // 1000 HC on the server, pulled into the player by the next balance read.
            lock (Server.Sync) Server.Document["player"]["hc"] = 1000;
            GemUpdate();
            // The info is fetched after the balance read, as the gacha screen does.
            GachaInfo();
            int characters = Me.characterCollection.Count(), weapons = Me.weaponCollection.Count();

            List<GachaData.Result> result = null;
            // 7000002 is the ten-draw.
            GameDataManager.Instance.gacha.RequestGachaLot(7000002, r => result = r);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(10, result.Count);
            // 1000 less the first-time price gives 100, so that price is 900.
            Assert.Equal(100, Me.hc.amount);
            // Only results with a character add to the character collection.
            Assert.Equal(characters + result.Count(r => r.masterObject != null), Me.characterCollection.Count());
            // A character result brings its weapon, and a weapon result adds one alone, so both
            // count toward weapons.
            Assert.Equal(weapons + result.Count(r => r.masterObject != null || r.masterWeapon != null), Me.weaponCollection.Count());
        }

        [Fact]
        public void GachaDraw_WithTooLittleHc_IsRefusedBeforeAnyRequest()
        {
            GachaInfo();
            // With 500 HC against the ten-draw's 900, the check throws during the call itself,
            // before anything is sent.
            var error = Assert.Throws<NoranecoException>(() => GameDataManager.Instance.gacha.RequestGachaLot(7000002, r => { }));

            Assert.StartsWith("HC insufficient", error.Message);
            // Still the starting 500: nothing was taken.
            Assert.Equal(500, Me.hc.amount);
            // Thirty steps would let a stray request reach the server before the check below. The
            // result is ignored.
            RunUntil(() => false, 30);
            Assert.False(Requested("gacha/lot"));
        }

        [Fact]
        public void ItemShopBuy_SpendsHc_AndAddsTheItems()
        {
            ErrorCode? result = null;
            // Two boost items; the callback also gets a present id, unused here.
            Me.BuyBoostItem(Boost, 2, (error, presentId) => result = error);
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.Ok, result);
            // 500 less 2 × 30 gives 440, so each item costs 30. The server records the same
            // balance.
            Assert.Equal(440, Me.hc.amount);
            Assert.Equal(440, ServerInt("player", "hc"));
            // 2 held at start plus the 2 bought.
            Assert.Equal(4, Owned(Me.itemCollection, Boost));
            // The balance read and the player reload both leave the numbers unchanged, so the
            // server holds the purchase too.
            GemUpdate();
            LoadPlayer();
            Assert.Equal(440, Me.hc.amount);
            Assert.Equal(4, Owned(Me.itemCollection, Boost));
        }

        [Fact]
        public void ItemShopBuy_BeyondTheHcBalance_IsRefusedBeforeAnyRequest()
        {
            ErrorCode? result = null;
            // 17 × 30 = 510 exceeds the 500 held. The refusal reaches the callback during the
            // call, so no wait comes first.
            Me.BuyBoostItem(Boost, 17, (error, presentId) => result = error);

            Assert.Equal(ErrorCode.ResourceInsufficient, result);
            Assert.Equal(500, Me.hc.amount);
            // A pause for any stray request; none should be logged.
            RunUntil(() => false, 30);
            Assert.False(Requested("player/boost/item/buy"));
        }

        [Fact]
        public void BoostItemUse_ConsumesOne_AndStartsTheBoost()
        {
            ErrorCode? result = null;
            int expireAt = 0;
            // The callback gives the error code and the boost's expiry time.
            Me.UseBoostItem(Boost, (error, expire) => { result = error; expireAt = expire; });
            Assert.True(RunUntil(() => result != null));

            Assert.Equal(ErrorCode.Ok, result);
            // One of the 2 held is used.
            Assert.Equal(1, Owned(Me.itemCollection, Boost));
            // The SC boost becomes 20, expiring at the time the callback reported.
            Assert.Equal(20, Me.GetBoost().sc);
            Assert.Equal(expireAt, Me.GetBoost().scExpireAt);
            // The boost lasts about an hour from now, with ten seconds of slack for the time the
            // test takes.
            Assert.InRange(expireAt - ServerTime.now, 3590, 3600);
            // The server's first item entry drops to 1 as well.
            lock (Server.Sync) Assert.Equal(1, (int)Server.Document["item"][0]["quantity"]);
            // After a reload the boost comes from the master row's scBoost, with the same expiry.
            LoadPlayer();
            Assert.Equal(M.BoostItem.Get(Boost).scBoost, Me.GetBoost().sc);
            Assert.Equal(expireAt, Me.GetBoost().scExpireAt);
        }
    }

    /// <summary>
    /// The HC box and gem history: the store's calls that Shop and GemHistory make between their views (whose first,
    /// the communication indicator, is art). The store stays unpaid unless the test lets its orders through.
    /// </summary>
    public class JobGemStoreTests : JobTest
    {
        /// <summary>
        /// Tests that let orders be paid must not leave the store paying for the next test, so it
        /// is reset to unpaid here.
        /// </summary>
        public override void Dispose()
        {
            Billing.CompletePurchasesForTest(false);
            base.Dispose();
        }

        /// <summary>The store's products of a type, as Shop counts them (1: the ticket shop's, 0: the gem shop's).</summary>
        static List<Product> Products(int type)
        {
            // The product list is read right after the query returns, so the callback has to run
            // during the call.
            ProductList list = null;
            GGLP.queryProductList(l => list = l, null);
            // Each product is read by index and kept only if its type matches the one asked for.
            return Enumerable.Range(0, list.getProductCount()).Select(list.getProduct).Where(p => p.getProductType() == type).ToList();
        }

        /// <summary>A purchase as Shop makes it once confirmed: the order, then its submit. The store's error code, 0 when paid.</summary>
        static int Buy(Product product)
        {
            // The order comes from the success callback; the last argument also sets it.
            Order order = null;
            int code = 0;
            // code stays 0 unless an error callback reports a code.
            GGLP.queryOrder(product, o => order = o, (c, e) => code = c, o => order = o);
            // The submit uses the order the query just produced. Its error callback overwrites
            // code, so a refused payment shows up here.
            GGLP.submit(order, () => { }, (c, e) => code = c);
            return code;
        }

        /// <summary>A ticket after the list is read again, as home and the after-purchase step read it.</summary>
        static Jalsato.Service.Noraneco.GameData.Ticket TicketAfterList(string amenityLabel)
        {
            // The list answer is asserted at once, so GetTicketList must answer during the call.
            ErrorCode? listed = null;
            Me.GetTicketList(e => listed = e);
            Assert.Equal(ErrorCode.Ok, listed);
            return Me.GetTicket(amenityLabel);
        }

        [Fact]
        public void HcBox_AnUnpaidBuyGivesNoTicket_APaidOneTheThirtyDayTicketFromToday()
        {
            // Type 1 is the ticket shop, and it lists exactly one product, the HC box.
            var box = Products(1).Single();

            // Unpaid, the store reports the purchase cancelled, and no ticket is given.
            Assert.Equal((int)ResponseCode.PurchaseCancelled, Buy(box));
            Assert.Null(TicketAfterList("ticket170"));

            // From here on orders are paid.
            Billing.CompletePurchasesForTest(true);
            Assert.Equal(0, Buy(box));
            // The ticket the home header asks for.
            var ticket = TicketAfterList("ticket170");
            // The box gives a 30-day ticket.
            Assert.Equal(30, ticket.validDays);
            // The header shows the box as its first day.
            Assert.Equal(1, ticket.GetDays(ServerTime.now));
            // The total is the ticket's full 30 days.
            Assert.Equal(30, ticket.GetTotal());
        }

        [Fact]
        public void GemHistory_PagesOverThePaidOrders_NewestFirst()
        {
            // Every order in this test is paid.
            Billing.CompletePurchasesForTest(true);
            var packs = Products(0);
            // Seven purchases cycling through the gem packs by index mod the pack count. With
            // three packs that is packs 0, 1, 2, 0, 1, 2, 0.
            var bought = Enumerable.Range(0, 7).Select(i => packs[i % packs.Count]).ToList();
            // Every purchase must return 0, the paid code.
            Assert.All(bought, p => Assert.Equal(0, Buy(p)));
            // GemHistory's first step: the balance, pushed into the player.
            var update = GemUpdate();
            // The player's HC is the charged part plus the free part of the SDK balance.
            Assert.Equal(update.getCharge() + update.getFree(), Me.hc.amount);

            // Its pages, five orders each.
            TransactionHistory first = null, second = null;
            // Offset 0 and offset 5, five orders each: seven orders give one full page and one
            // page of two.
            GGLP.queryTransactionHistory(h => first = h, null, 0, 5);
            GGLP.queryTransactionHistory(h => second = h, null, 5, 5);

            // Reversed so the list runs newest first, as the history does.
            bought.Reverse();
            // The first page's reasons are the names of the last five products bought.
            Assert.Equal(bought.Take(5).Select(p => p.getName()), first.getTransactions().Select(t => t.getReason()));
            // The first page has more after it.
            Assert.True(first.hasMore());
            // The second page holds the remaining two, matched by charge.
            Assert.Equal(bought.Skip(5).Select(p => p.getCharge()), second.getTransactions().Select(t => t.getCharge()));
            // The last page has nothing more.
            Assert.False(second.hasMore());
        }
    }

    /// <summary>The story map, story skit, event quest and expedition: the story data the maps read and the battles they start.</summary>
    public class JobQuestTests : JobTest
    {
        /// <summary>
        /// The event's part id and its first episode's id.
        /// </summary>
        const int EventPart = 30001, EventEpisode = 310001; // the shipped master's open event

        [Fact]
        public void StoryMap_LoadsTheServersProgress_IntoTheEpisodesTheMapShows()
        {
            // Only episode 110001 is cleared, with missions 1 and 3 done and mission 2 not.
            Set("story", "{\"parts\":[{\"masterStoryPartId\":10001,\"completed\":false,\"cleared\":false,\"chapters\":[{\"masterStoryChapterId\":11001,\"completed\":false,\"cleared\":false,"
                + "\"episodes\":[{\"masterStoryEpisodeId\":110001,\"cleared\":true,\"questMissionStatus\":[1,0,1],\"bosses\":[]}]}]}]}");
            // Loads the story into the data the maps read.
            LoadStory();

            var first = StoryUtility.Instance.GetEpisodeDataById(110001);
            // Cleared with a mission missing gives Clear, not Complete.
            Assert.Equal(StoryNodeState.Clear, first.currentState);
            // The mission states are kept in order as the server sent them.
            Assert.Equal(new[] { 1, 0, 1 }, first.missionStates);
            // The next episode opens; the one after it waits for that one.
            Assert.Equal(StoryNodeState.New, StoryUtility.Instance.GetEpisodeDataById(110002).currentState);
            Assert.Equal(StoryNodeState.Disable, StoryUtility.Instance.GetEpisodeDataById(110003).currentState);
            // The part data holds its master row, so the title reads from the shipped master.
            Assert.Equal("Part 1", StoryUtility.Instance.GetPartDataById(10001).masterStoryPart.partTitle);
        }

        [Fact]
        public void StoryProgressTable_ListsEachPartsEpisodes_InPlayOrder()
        {
            // The server's own story, with nothing cleared, is enough for the play-order table.
            LoadStory();

            // Part 1's chain: 110001, then 110002 (from 110001), then 110003 (from 110002, its end).
            Assert.Equal(new[] { 110001, 110002, 110003 }, Me.story.partEpisodeProgressTable[10001]);
        }

        [Fact]
        public void StoryProgressTable_APartWithTwoStagesThatFollowNoEpisode_KeepsTheLaterPartsEntries()
        {
            // The event gets a second stage of its own, after none, as its first one is.
            var episodes = M.StoryEpisode.instance;
            // The new episode is in the event's chapter 31001 and sets no from, so it starts the
            // part just as 310001 does.
            episodes.master.list.Add(new M.StoryEpisode.Element { id = 310002, masterStoryChapterId = 31001, type = 4, episodeTitle = "Event Stage 2", masterQuestId = 310001, end = 1 });
            // SetData rebuilds the master's lookups from the edited list, so the story load sees
            // the new episode.
            episodes.SetData(episodes.master);
            LoadStory();

            // With two starting episodes, the event part's entry holds only the added one.
            Assert.Equal(new[] { 310002 }, Me.story.partEpisodeProgressTable[EventPart]);
            // Part 40001 still has its own entry after the event part's.
            Assert.Equal(new[] { 410001 }, Me.story.partEpisodeProgressTable[40001]);
        }

        [Fact]
        public void LatestStoryEpisode_FollowsThePlayOrder_ToTheLastOneCleared()
        {
            // Part 3 goes on from part 1's end, so the story is one chain of four.
            var episodes = M.StoryEpisode.instance;
            // Part 3's first episode now follows part 1's end, 110003.
            episodes.master.list.First(e => e.id == 130001).from = 110003;
            // Rebuilds the master's lookups; the restart in Dispose undoes the edit after the
            // test.
            episodes.SetData(episodes.master);
            // Episodes 110001 and 110002 are cleared, with no missions done.
            Set("story", "{\"parts\":[{\"masterStoryPartId\":10001,\"completed\":false,\"cleared\":false,\"chapters\":[{\"masterStoryChapterId\":11001,\"completed\":false,\"cleared\":false,"
                + "\"episodes\":[{\"masterStoryEpisodeId\":110001,\"cleared\":true,\"questMissionStatus\":[0,0,0],\"bosses\":[]},{\"masterStoryEpisodeId\":110002,\"cleared\":true,\"questMissionStatus\":[0,0,0],\"bosses\":[]}]}]}]}");
            LoadStory();

            // Following the chain, 110002 is the last cleared one, even though the chain runs on
            // past it.
            Assert.Equal(110002, Me.story.GetLatestStoryEpisode().masterStoryEpisode.id);
            // Each id once, first to last, each one an episode that another follows.
            Assert.Equal(new[] { 110001, 110002, 110003 }, Me.story.storyEpisodeIdOrder);
        }

        [Fact]
        public void AClearedEpisodeWithEveryMissionGot_IsComplete()
        {
            // Cleared, with all three missions got.
            Set("story", "{\"parts\":[{\"masterStoryPartId\":10001,\"completed\":false,\"cleared\":false,\"chapters\":[{\"masterStoryChapterId\":11001,\"completed\":false,\"cleared\":false,"
                + "\"episodes\":[{\"masterStoryEpisodeId\":110001,\"cleared\":true,\"questMissionStatus\":[1,1,1],\"bosses\":[]}]}]}]}");
            LoadStory();

            // Every mission got turns Clear into Complete; compare [1,0,1] above, which gives
            // Clear.
            Assert.Equal(StoryNodeState.Complete, StoryUtility.Instance.GetEpisodeDataById(110001).currentState);
        }

        [Fact]
        public void StorySkit_TheEpisodesSkitLoadsFromTheCdn_WithItsBeforeBattleDialogue()
        {
            // The story must be loaded before a battle's info is built for one of its episodes.
            LoadStory();
            // As the story map starts episode 3's battle: its skit is fetched while the deck is chosen.
            var info = QuestMapScene.CreateBattleInfoOfSingleModeBattle(110003);
            // Episode 110003 has a skit. Its fetch starts when the info is built and is awaited
            // through isStoryCollectionReady.
            Assert.True(info.hasStoryCollection);
            Assert.True(RunUntil(() => info.isStoryCollectionReady));

            // What GoBattle reads to open the storyboard scene before the battle.
            var skit = info.GetStoryCollection();
            // The skit belongs to the episode asked for.
            Assert.Equal(110003, skit.masterStoryEpisodeId);
            // It has before-battle dialogue only, so GoBattle opens the storyboard scene before
            // the battle and not after.
            Assert.True(skit.ContainsDialogue(StoryCommands.DialogueType.BeforeBattle));
            Assert.False(skit.ContainsDialogue(StoryCommands.DialogueType.AfterBattle));
            // The first command of the first timeline step holds the opening line.
            Assert.Equal("They are coming. Get ready.", skit.startStory.timeline[0].commands[0].textArgument);
        }

        [Fact]
        public void StorySkit_ACharacterIntroducedBeforeItsLoad_QueuesItsTalkSprite()
        {
            // A story cast entry is added to the master, with id 9001 and asset name chr_a.
            var assets = M.Asset.instance;
            assets.master.list.Add(new M.Asset.Element { id = 9001, name = "Cast A", assetName = "chr_a", castType = (int)M.Asset.CastType.StoryCharacter });
            assets.SetData(assets.master);
            // Initialize comes before any introduction or command is added.
            var data = new StoryData();
            data.Initialize();
            // The introduction names the cast by its id as a string, before any command loads it.
            data.AddCharacterIntroduction("9001", 0, 30);
            // Loading the introduced character onto the left side is what queues its talk sprite.
            data.AddCommand(new StoryData.StoryDataCommand { commandType = StoryCommands.Action.LoadCharacterL, resourceId = "9001" });

            // Single also checks that exactly one talk sprite is queued.
            var talk = data.GetResourceList().Single(r => r.type == StoryResourceType.CharacterTalkSprite);
            // Both the bundle path and the key are built from the asset name chr_a.
            Assert.Equal("ui/charatalk/chr_a.unity3d", talk.assetBundleName);
            Assert.Equal("charaTalk_chr_a", talk.assetKey);
        }

        [Fact]
        public void EventQuestStart_SendsTheEventEpisodeWithTheCurrentDeck_AndGetsItsBattle()
        {
            // The event episode's data comes from the loaded story.
            LoadStory();
            var part = M.StoryPart.Get(EventPart);
            // The shipped event is open at the current server time.
            Assert.True(EventQuestController.IsOpen(part, ServerTime.now));

            // The battle info is built from the event's first episode, never played before.
            var info = EventQuestScene.CreateBattleInfoOfSingleModeBattle(EventEpisode);
            Assert.True(info.isFirstTime);
            Assert.True(info.IsPveBattle());
            string json = null;
            // The start request sends the episode and the helper, and the JSON answer comes back
            // through the callback.
            BattleLauncher.RequestPveStart(info.masterStoryEpisode.id, info.GetHelperPlayerId(), info.GetHelperPlayerObjectId(), j => json = j);
            Assert.True(RunUntil(() => json != null));
            // The answer is parsed into the info's server data.
            info.SetBattleServerData(json);

            // The battle's stage is the event episode.
            Assert.Equal(EventEpisode, info.serverData.stage.id);
            // The player's side is the current deck: characters 101, 102 and 103.
            Assert.Equal(new[] { 101, 102, 103 }, info.serverData.player.characters.Select(c => c.id));
            // The server recorded the event episode as the started battle.
            lock (Server.Sync) Assert.Equal(EventEpisode, (int)Server.Document["battle"]["masterStoryEpisodeId"]);
        }

        [Fact]
        public void AnEventPastItsCloseTime_IsNotOpen()
        {
            // The shipped event's part row supplies its close time.
            var part = M.StoryPart.Get(EventPart);
            // At exactly the close time, converted to Unix time, the event already counts as
            // closed.
            Assert.False(EventQuestController.IsOpen(part, ServerTime.UtcToUnixTime(part.closeAt)));
        }

        [Fact]
        public void Expedition_TeamThenDeckSet_AndGetReturnsThem()
        {
            // The expedition's parts are built from the loaded story.
            LoadStory();
            // One null-until-answered code per call; the calls run one after another.
            ErrorCode? team = null, deck = null, got = null;
            // As QuestMapScene.OnExpeditionMakeTeam: the team, then its first three as the deck.
            Me.SetExpeditionTeam(new List<int> { 101, 102, 103 }, new List<int> { 201, 202, 203 }, e => team = e);
            Assert.True(RunUntil(() => team != null));
            // The deck order is kept as sent: 103 before 101.
            Me.SetExpeditionDeckCharacters(new List<int> { 103, 101 }, e => deck = e);
            Assert.True(RunUntil(() => deck != null));
            // The get reads back what the two set calls stored.
            Me.GetExpedition((e, expedition) => got = e);
            Assert.True(RunUntil(() => got != null));

            Assert.Equal(ErrorCode.Ok, team);
            Assert.Equal(ErrorCode.Ok, deck);
            Assert.Equal(ErrorCode.Ok, got);
            // Setting the team makes the expedition active.
            Assert.True(Me.expedition.IsActive());
            Assert.Equal(new[] { 101, 102, 103 }, Me.expedition.teamCharacters.Select(c => c.id));
            Assert.Equal(new[] { 103, 101 }, Me.GetExpeditionDeckCharacters().Select(c => c.id));
            // The third team member carries the weapon set for it, 203, which is master weapon
            // 2000013.
            Assert.Equal(2000013, Me.expedition.teamCharacters[2].weapon.masterWeapon.id);
            // Each member has the hp the client works out for the same character from the master.
            var hp = new Dictionary<int, int>();
            // A map from character id to the hp the client works out from the master.
            for (var all = Me.characterCollection.GetEnumerator(); all.MoveNext();) hp[all.Current.id] = all.Current.hp;
            // Each member's hp is above 0, matches the map, and is at its maximum.
            Assert.All(Me.expedition.teamCharacters, c => Assert.True(c.hp > 0 && c.hp == hp[c.id] && c.hpMax == c.hp));

            // A won stage of the expedition's part shows cleared at the next get.
            var stage = M.StoryEpisode.GetAll().Values.First(e => e.type == (int)M.StoryEpisode.EpisodeType.Expedition);
            string start = null, finish = null;
            // The finish below follows a started expedition battle.
            BattleLauncher.RequestExpeditionStart(stage.id, j => start = j);
            Assert.True(RunUntil(() => start != null));
            // State 2 in the finish config reports the stage as won.
            BattleLauncher.RequestExpeditionFinish("{\"config\":{\"state\":2,\"storyEpisodeId\":" + stage.id + "}}", j => finish = j);
            Assert.True(RunUntil(() => finish != null));
            got = null;
            // Reset so the wait sees the new get.
            Me.GetExpedition((e, expedition) => got = e);
            Assert.True(RunUntil(() => got != null));
            // The stage's part is found through its chapter's master row.
            var part = Me.expedition.parts[M.StoryChapter.Get(stage.masterStoryChapterId).masterStoryPartId];
            Assert.Equal(StoryNodeState.Clear, part.chapters.SelectMany(c => c.episodes).Single(e => e.id == stage.id).currentState);
        }

        [Fact]
        public void DeckSelect_RefillsAFallenMembersSlot_WithTheStrongestLivingMemberNotInTheDeck()
        {
            // (id, hp, attack): 103 fell; the living rank 101, 102, 104, and the first two are in the deck already.
            var team = new[] { (101, 100, 40), (102, 100, 30), (103, 0, 20), (104, 100, 10) };
            // Each character's weapon id is its id plus 100, and there is one weapon per
            // character. For example, 101 gets weapon 201. The deck holds 101, 102 and the fallen
            // 103.
            Set("expedition", "{\"startedAt\":1,\"deckCharacterIds\":[101,102,103],\"characters\":["
                + string.Join(",", team.Select(c => $"{{\"id\":{c.Item1},\"masterObjectId\":1000001,\"hp\":{c.Item2},\"attack\":{c.Item3},\"weaponId\":{c.Item1 + 100}}}"))
                + "],\"weapons\":[" + string.Join(",", team.Select(c => $"{{\"id\":{c.Item1 + 100},\"masterWeaponId\":2000001}}")) + "]}");
            // The expedition is read from the server document set just above.
            ErrorCode? got = null;
            Me.GetExpedition((e, expedition) => got = e);
            // The wait requires Ok, not just an answer.
            Assert.True(RunUntil(() => got == ErrorCode.Ok));

            // As the quest map does before it opens the expedition deck.
            typeof(QuestMapScene).GetMethod("SwapDeckCharacters", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(QuestMapScene.Create(), null);

            // 104 is the only living member outside the deck, so it takes 103's slot, and 101 and
            // 102 keep theirs.
            Assert.Equal(new[] { 101, 102, 104 }, Me.GetExpeditionDeckCharacters().Select(c => c.id));
            // The server's stored deck changes too. The message shows the deck it held when the
            // wait gave up.
            Assert.True(RunUntil(() => ServerDeck() == "[101,102,104]"), ServerDeck());
        }

        [Fact]
        public void ExpeditionMap_ShowingTheNextStageAfterThePartsLastChapter_CallsBackOnce()
        {
            // The part's last chapter has no next one: the reveal at 0.83 s finds none, the finish falls due at 1.83 s.
            var map = new GameObject("expeditionMap3D").AddComponent<ExpeditionMap3DController>();
            // Counts how many times the callback runs.
            int calls = 0;
            // The first call has a callback, which must run once and only once.
            map.ShowNextStage(() => calls++);
            // Ninety frames carry the run past both timed steps.
            for (int i = 0; i < 90; i++) PlayerLoop.RunFrame();
            // Called once, neither missed nor repeated.
            Assert.Equal(1, calls);
            // A second call with no callback must run without any exception being logged.
            map.ShowNextStage(null);
            for (int i = 0; i < 90; i++) PlayerLoop.RunFrame();
            Assert.Empty(LoggedExceptions);
        }

        [Fact]
        public void ChapterClearEvents_WithTheirMapNotOpen_FinishAndGiveTheEscapeKeyBack()
        {
            // The scene manager is what the clear events read the escape key state from.
            var scenes = new GameObject("GameSceneManager").AddComponent<GameSceneManager>();
            // The events manager hosts the preload coroutines.
            var events = new GameObject("UIEventManager").AddComponent<UIEventManager>();
            var stage = M.StoryEpisode.GetAll().Values.First(e => e.type == (int)M.StoryEpisode.EpisodeType.Expedition);
            // Each clear event runs in turn, with a scene whose map is not open.
            foreach (var clear in new UIEvent[] { new ExpeditionChapterClearEvent((int)SceneType.TownSquare, stage.id), new StoryChapterClearEvent((int)SceneType.TownSquare, 11001) })
            {
                // One frame of preload turns the escape key off.
                events.StartCoroutine(clear.Preload());
                PlayerLoop.RunFrame();
                Assert.False(scenes.isEnableEscapeKey);

                // Running the event must finish it within 30 steps and turn the escape key back
                // on.
                clear.Execute();
                Assert.True(RunUntil(() => clear.IsFinish(), 30));
                Assert.True(scenes.isEnableEscapeKey);
            }
            // The rewards event's preload opens views that have no prefab here; its run alone.
            var rewards = new ExpeditionRewardsEvent((int)SceneType.TownSquare, stage.id, stage.masterStoryRewardId, new[] { 1 });
            rewards.Execute();
            // It finishes within 30 steps as well.
            Assert.True(RunUntil(() => rewards.IsFinish(), 30));
        }

        /// <summary>
        /// The stored deck as compact JSON, such as [101,102,104], for comparison and for the
        /// failure message.
        /// </summary>
        string ServerDeck()
        {
            lock (Server.Sync) return Server.Document["expedition"]["deckCharacterIds"].ToJsonString();
        }
    }
}
