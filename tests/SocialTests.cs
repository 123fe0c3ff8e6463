// Social jobs: guilds, guild chat, guild battle, rankings, guild shop, friends and the profile, through the
// data calls the screens make (GameData.Player, GuildDataManager, FriendManager, BattleLauncher) to the server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using LitJson;
using Xunit;
using Guild = Jalsato.Service.Noraneco.GameData.Guild;
using GuildJoinRequest = Jalsato.Service.Noraneco.GameData.GuildJoinRequest;
using Role = Jalsato.Service.Noraneco.GameData.Guild.Member.Role;

namespace Tests
{
    /// <summary>The player loaded as start-up loads it, with the player id the start-up gives the game.</summary>
    public abstract class SocialTest : CommTest
    {
        /// <summary>
        /// The player id the whole fixture uses. DocPlayer compares against it to read the server's
        /// own "player" object instead of searching the "players" array.
        /// </summary>
        protected const int MyId = 1;

        /// <summary>
        /// Master data is loaded first, then the player. After that the same id is handed to both
        /// the game and the communication engine, so that requests built from
        /// NoranecoMain.Instance.UserId (as in JoinOpenGuild) name the player that DocPlayer(MyId,
        /// ...) reads back.
        /// </summary>
        protected SocialTest()
        {
            LoadMaster();
            LoadPlayer();
            NoranecoMain.Instance.UserId = MyId;
            CommunicationEngine.GetInstance().SetPlayerId(MyId);
        }

        /// <summary>
        /// Clears GuildDataManager before the base teardown. This way request lists and badge
        /// counts filled by one test are not read by a later test through the same Singleton
        /// instance.
        /// </summary>
        public override void Dispose()
        {
            Singleton<GuildDataManager>.Instance.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Read anew on every use, so it always returns whatever player object GameDataManager
        /// holds after LoadPlayer.
        /// </summary>
        protected static Player Me => GameDataManager.Instance.player;

        /// <summary>Starts a call and runs frames until its callback has answered.</summary>
        protected static T Await<T>(Action<Action<T>> call)
        {
            // The callback stores the answer and then sets done, while RunUntil pumps frames until
            // done turns true. If no answer comes, the assert fails with "no answer" instead of
            // returning default(T). For example, Await<ErrorCode>(cb => Me.CreateGuild(guild, cb))
            // returns the code CreateGuild hands to cb.
            var done = false;
            var result = default(T);
            // result is written before done, so once RunUntil sees done, result already holds the
            // answer.
            call(r => { result = r; done = true; });
            Assert.True(RunUntil(() => done), "no answer");
            return result;
        }

        protected T Doc<T>(Func<JsonObject, T> read)
        {
            lock (Server.Sync) return read(Server.Document);
        }

        /// <summary>
        /// The player's own record lives under "player", and every other player is looked up in
        /// "players" by playerId. First throws if the id is absent. DocPlayer(4, "guildId")
        /// therefore reads the guildId of the "players" entry whose playerId is 4.
        /// </summary>
        protected int DocPlayer(int playerId, string key) => Doc(d => (playerId == MyId ? d["player"]
            : d["players"].AsArray().First(p => (int)p["playerId"] == playerId))[key].GetValue<int>());

        /// <summary>Joins the open guild (801) as the recommend list's join button does, then reloads the guild as the guild screen does.</summary>
        protected void JoinOpenGuild()
        {
            // The answer's guild id is 801 here because the open guild admits at once. The closed
            // guild answers 0 and leaves a pending request instead.
            var request = new GuildJoinRequest();
            request.SetGuildId(801);
            request.SetPlayerId(NoranecoMain.Instance.UserId);
            var (error, guildId) = Await<(ErrorCode, int)>(cb => Me.RequestJoinGuild(request, (e, id) => cb((e, id))));
            Assert.Equal(ErrorCode.Ok, error);
            Assert.Equal(801, guildId);
            // The join answer alone does not fill Me.guild. This reload does, and later steps such
            // as Me.guild.id, IsMemberOfGuild and GetInGuildRanking depend on it.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.GetPlayerGuildDetail(MyId, (e, g) => cb(e))));
        }

        protected void CreateGuild(string name)
        {
            // Manual join approval lets tests seed join requests against this guild. The name must
            // fit the master's length limit: "Night Owls" has 10 characters and passes, while a
            // 13-character name is refused.
            var guild = new Guild();
            guild.SetName(name);
            guild.SetPlayStyle(1);
            guild.SetComment("Welcome.");
            guild.SetJoinApproval(Guild.JoinApproval.Manual);
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.CreateGuild(guild, cb)));
        }

        /// <summary>Puts another player into the player's guild on the server, as a join the owner approved earlier.</summary>
        protected void SeatInMyGuild(int playerId)
        {
            // Writes straight into the server document under the lock, with no request sent. It
            // reads Me.guild.id, so it must run after CreateGuild. The client's Me.guild.members
            // is not updated until GetPlayerGuildDetail reloads it.
            lock (Server.Sync)
            {
                var other = Server.Document["players"].AsArray().First(p => (int)p["playerId"] == playerId);
                other["guildId"] = Me.guild.id;
                other["guildRole"] = (int)Role.Member;
            }
        }
    }

    /// <summary>Guild join or browse, management, chat, rankings and the guild shop.</summary>
    public class SocialGuildTests : SocialTest
    {
        /// <summary>
        /// Follows both routes to a guild, the recommend list and the name search, and checks that
        /// the closed guild leaves the request pending.
        /// </summary>
        [Fact]
        public void RecommendSearchAndJoinRequest_LeavesAPendingRequestForTheClosedGuild()
        {
            // The recommend list is expected in the order 801, 802, and the owner of 801 is named
            // "Friend".
            var (_, recommended) = Await<(ErrorCode, IList<Guild>)>(cb => Me.RecommendGuilds((e, l) => cb((e, l))));
            Assert.Equal(new[] { 801, 802 }, recommended.Select(g => g.id));
            Assert.Equal("Friend", recommended[0].GetOwner().name);

            var criteria = new Guild();
            criteria.SetName("Closed");
            // A search by name alone: "Closed" matches exactly one guild, and that guild asks for
            // manual approval.
            var (searchError, found, _) = Await<(ErrorCode, IList<Guild>, int)>(cb => Me.SearchGuilds(criteria, false, 0, (e, l, c) => cb((e, l, c))));
            Assert.Equal(ErrorCode.Ok, searchError);
            var closed = Assert.Single(found);
            Assert.Equal(Guild.JoinApproval.Manual, closed.joinApproval);

            var request = new GuildJoinRequest();
            request.SetGuildId(closed.id);
            request.SetPlayerId(NoranecoMain.Instance.UserId);
            var (error, guildId) = Await<(ErrorCode, int)>(cb => Me.RequestJoinGuild(request, (e, id) => cb((e, id))));
            Assert.Equal(ErrorCode.Ok, error);
            Assert.Equal(0, guildId); // waiting for the owner's approval

            // GetJoinRequestListFrom fills requestFromList with the player's own outgoing
            // requests. The single entry names 802, the guild found by the search, while the
            // player's guildId on the server stays 0.
            var manager = Singleton<GuildDataManager>.Instance;
            Await<ErrorCode>(cb => manager.GetJoinRequestListFrom(false, (e, l) => cb(e)));
            Assert.Equal(802, Assert.Single(manager.requestFromList).guildId);
            Assert.Equal(0, DocPlayer(MyId, "guildId"));
        }

        [Fact]
        public void CreateGuild_MakesThePlayerItsOwner()
        {
            // -1 is a sentinel that no guild id takes, so the test fails if onGuildChange never
            // fires.
            int changedTo = -1;
            Me.onGuildChange += (id, role) => changedTo = id;

            CreateGuild("Night Owls");

            // Both the client copy and the server's player record must agree on the new guild and
            // the Owner role.
            Assert.NotEqual(0, Me.guild.id);
            Assert.Equal(Me.guild.id, changedTo);
            Assert.Equal("Night Owls", Me.guild.name);
            Assert.True(Me.IsOwnerOfGuild());
            Assert.Equal(Me.guild.id, DocPlayer(MyId, "guildId"));
            Assert.Equal((int)Role.Owner, DocPlayer(MyId, "guildRole"));
        }

        [Fact]
        public void CreateGuild_NameOverTheMastersLimit_IsRefusedBeforeItIsSent()
        {
            var guild = new Guild();
            guild.SetName("Thirteen Owls"); // one over the shipped limit of 12

            Assert.Equal(ErrorCode.InvalidGuildName, Await<ErrorCode>(cb => Me.CreateGuild(guild, cb)));

            // The refusal happens on the client: no guild/create request reaches the server, and
            // the player stays guildless.
            Assert.DoesNotContain(Server.Requests, r => r.Path == "guild/create");
            Assert.False(Me.IsMemberOfGuild());
        }

        [Fact]
        public void EditGuild_StoresTheNewProfile()
        {
            // EditGuild needs a guild the player owns, so one is created first.
            CreateGuild("Night Owls");
            var edit = new Guild();
            edit.SetName("Early Birds");
            edit.SetComment("Mornings only.");
            edit.SetPlayStyle(2);
            edit.SetJoinApproval(Guild.JoinApproval.Auto);

            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.EditGuild(edit, cb)));

            Assert.Equal("Early Birds", Me.guild.name);
            Assert.Equal(Guild.JoinApproval.Auto, Me.guild.joinApproval);
            // The stored guild is found by the client's guild id, which checks that the edit
            // reached the record the client points at.
            var stored = Doc(d => d["guilds"].AsArray().First(g => (int)g["id"] == Me.guild.id).DeepClone());
            Assert.Equal("Early Birds", (string)stored["name"]);
            Assert.Equal("Mornings only.", (string)stored["comment"]);
        }

        [Fact]
        public void ApproveAndReject_TheJoinRequestsToThePlayersGuild()
        {
            CreateGuild("Night Owls");
            // Two requests are seeded for players 4 and 3, in that createdAt order. The list load
            // is expected to return them in the same order.
            lock (Server.Sync)
            {
                var requests = Server.Document["guildJoinRequests"].AsArray();
                requests.Add(new JsonObject { ["id"] = 901, ["guildId"] = Me.guild.id, ["playerId"] = 4, ["createdAt"] = 1500000000 });
                requests.Add(new JsonObject { ["id"] = 902, ["guildId"] = Me.guild.id, ["playerId"] = 3, ["createdAt"] = 1500000001 });
            }
            var manager = Singleton<GuildDataManager>.Instance;
            // -1 is a sentinel for "never fired". onUpdateBadge then reports the count of requests
            // left: 2 after the load, 1 after approving, 0 after rejecting.
            int badge = -1;
            manager.onUpdateBadge += n => badge = n;

            Await<ErrorCode>(cb => manager.GetJoinRequestListTo(false, (e, l) => cb(e)));
            Assert.Equal(new[] { 4, 3 }, manager.requestToList.Select(r => r.playerId));
            Assert.Equal(2, badge);

            var newcomer = manager.requestToList[0];
            var stranger = manager.requestToList[1];
            // Approving moves player 4 into this guild. Rejecting leaves player 3 in guild 802.
            // Both requests leave the client list and the server document.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => manager.ApproveJoinGuild(newcomer, cb)));
            Assert.Equal(1, badge);
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => manager.RejectJoinGuild(stranger, cb)));
            Assert.Equal(0, badge);

            Assert.Empty(manager.requestToList);
            Assert.Equal(Me.guild.id, DocPlayer(4, "guildId"));
            Assert.Equal(802, DocPlayer(3, "guildId"));
            Assert.Empty(Doc(d => d["guildJoinRequests"].AsArray().ToArray()));
        }

        [Fact]
        public void AppointOwner_HandsTheGuildOverAndMakesThePlayerAMember()
        {
            CreateGuild("Night Owls");
            SeatInMyGuild(4);
            // The nullable starts empty, so a missing onGuildRoleChange call fails the test.
            // Handing over ownership demotes the player, and the event reports Member.
            Role? roleNow = null;
            Me.onGuildRoleChange += role => roleNow = role;

            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.AppointGuildMemberRole(4, Role.Owner, cb)));

            Assert.Equal(Role.Member, roleNow);
            Assert.Equal((int)Role.Owner, DocPlayer(4, "guildRole"));
            Assert.Equal((int)Role.Member, DocPlayer(MyId, "guildRole"));
        }

        [Fact]
        public void Expel_TakesTheMemberOutOfTheGuild()
        {
            CreateGuild("Night Owls");
            SeatInMyGuild(4);

            // The expel changes only the server. Me.guild.members keeps the old list until
            // GetPlayerGuildDetail reloads it, after which only MyId remains.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.ExpelGuildMember(4, cb)));

            Assert.Equal(0, DocPlayer(4, "guildId"));
            Await<ErrorCode>(cb => Me.GetPlayerGuildDetail(MyId, (e, g) => cb(e)));
            Assert.Equal(new[] { MyId }, Me.guild.members.Select(m => m.playerId));
        }

        [Fact]
        public void Leave_ClearsThePlayersGuild()
        {
            JoinOpenGuild();
            Assert.True(Me.IsMemberOfGuild());

            // After leaving, both the client's membership test and the server's guildId show no
            // guild.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.LeaveGuild(cb)));

            Assert.False(Me.IsMemberOfGuild());
            Assert.Equal(0, DocPlayer(MyId, "guildId"));
        }

        [Fact]
        public void ExpelWithoutTheOwnerRole_IsRefusedAndChangesNothing()
        {
            // The player joins 801 as a plain member, not its owner, so the expel of player 2 must
            // be refused.
            JoinOpenGuild();
            Assert.False(Me.IsOwnerOfGuild());

            // NoPermission leaves player 2 in guild 801. A single guild/expel request is recorded,
            // meaning the error is not retried.
            Assert.Equal(ErrorCode.NoPermission, Await<ErrorCode>(cb => Me.ExpelGuildMember(2, cb)));

            Assert.Equal(801, DocPlayer(2, "guildId"));
            Assert.Single(Server.Requests, r => r.Path == "guild/expel"); // an expected answer: no retry
        }

        [Fact]
        public void ChatPost_ThenGet_ShowsTheJoinLineAndTheMessage()
        {
            JoinOpenGuild();

            // A Text post followed by a load of the window from 0 to the server's current time.
            // The log holds the system join line from JoinOpenGuild first, then the posted message
            // with the player's id and name.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.PostGuildChat(GuildChat.MessageType.Text, "Hello, guild!", cb)));
            var (error, log) = Await<(ErrorCode, List<GuildChat>)>(cb => Me.LoadGuildChat(0, ServerTime.now, (e, l) => cb((e, l))));

            Assert.Equal(ErrorCode.Ok, error);
            Assert.Equal(new[] { GuildChat.Category.Systemlog, GuildChat.Category.Conversation }, log.Select(c => c.category));
            Assert.Equal("Hello, guild!", log[1].message);
            Assert.Equal(MyId, log[1].playerId);
            Assert.Equal("Player", log[1].name);
        }

        [Fact]
        public void ChatPolling_AfterAFailedLoad_AsksForTheFailedWindowAgain()
        {
            JoinOpenGuild();
            // Init(null, null) prepares the manager for polling without callbacks. FailNext makes
            // only the next guild/chat/get answer NOT_JOINED_GUILD, which the client reports as
            // NotGuildMember.
            var chat = Singleton<GuildChatManager>.Instance;
            chat.Init(null, null);
            Server.FailNext("guild/chat/get", (int)Jalsato.Service.Noraneco.ServerAPI.Error.NOT_JOINED_GUILD);

            Assert.Equal(ErrorCode.NotGuildMember, Await<ErrorCode>(cb => chat.Get(cb)));
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => chat.Get(cb)));

            // Both loads send fromTime 0. The failed load does not move the window forward, so the
            // retry asks for the same span.
            var loads = Server.Requests.Where(r => r.Path == "guild/chat/get").Select(r => (double)r.Body["fromTime"]).ToArray();
            Assert.Equal(new[] { 0.0, 0.0 }, loads);
        }

        [Fact]
        public void Rankings_TopInGuildAndWeeklyResult()
        {
            JoinOpenGuild();

            // The top ranking lists 801 at rank 1 and 802 at rank 2.
            var (topError, top) = Await<(ErrorCode, IList<Guild>)>(cb => Me.GetGuildBattleRankingTop((e, l) => cb((e, l))));
            Assert.Equal(ErrorCode.Ok, topError);
            Assert.Equal(new[] { 801, 802 }, top.Select(g => g.id));
            Assert.Equal(new[] { 1, 2 }, top.Select(g => g.guildBattleRanking));

            // The in-guild ranking of 801 orders members by guild battle score, with player 2
            // ahead of the player.
            var (inError, guild, members) = Await<(ErrorCode, Guild, IList<Guild.Member>)>(cb =>
                Me.GetInGuildRanking(Me.guild.id, 0, (e, g, l) => cb((e, g, l))));
            Assert.Equal(ErrorCode.Ok, inError);
            Assert.Equal("Open Guild", guild.name);
            Assert.Equal(new[] { 2, MyId }, members.Select(m => m.playerId)); // by guild battle score

            // The weekly result names the player's guild at rank 1 and points to a reward row in
            // the master data.
            var (resultError, result) = Await<(ErrorCode, GuildBattleResult)>(cb => Me.GetGuildBattleResult((e, r) => cb((e, r))));
            Assert.Equal(ErrorCode.Ok, resultError);
            Assert.Equal("Open Guild", result.guildName);
            Assert.Equal(1, result.guildRanking);

            // The result popup on Home: its reward row, the rank band of the reward's term, shown once per window.
            var reward = MasterGuildBattleReward.Get(result.masterGuildBattleRewardId);
            // That reward row pays 300 Gc and 50 Hc.
            Assert.Equal((GuildBattleReward.Category.Gc, 300, GuildBattleReward.Category.Hc, 50),
                (reward.category1, reward.quantity1, reward.category2, reward.quantity2));
            Assert.Equal((int)GuildRankIcon.Grade.Top1, MasterGuildRankIcon.GetByTermIdAndRanking(reward.masterGuildBattleTermId, result.guildRanking).gradeId);
            // Receiving the reward flips CanRecevieGuildReward from true to false for the same
            // result, so the popup does not come back.
            Assert.True(UIGuildUtility.CanRecevieGuildReward(result));
            UIGuildUtility.RecieveGuildReward();
            Assert.False(UIGuildUtility.CanRecevieGuildReward(result));

            // The ranking list's icons by last week's term, and the reward list of this week's term.
            Await<ErrorCode>(cb => Me.GetGuildBattleInfo((e, b) => cb(e)));
            var lastWeek = Me.guildBattle.lastWeekGuildBattleTermId;
            Assert.Equal(new[] { (int)GuildRankIcon.Grade.Top1, (int)GuildRankIcon.Grade.Grade1 },
                top.Select(g => MasterGuildRankIcon.GetByTermIdAndRanking(lastWeek, g.guildBattleRanking).gradeId));
            // This week's term has reward rows starting at ranks 1 and 2.
            Assert.Equal(new[] { 1, 2 }, MasterGuildBattleReward.GetByTermId(Me.guildBattle.masterGuildBattleTermId).Select(r => r.startRank));
        }

        [Fact]
        public void GuildShopBuy_SpendsGuildCoinsAndMarksTheItemBought()
        {
            JoinOpenGuild();

            // The shop lists items 11 and 12.
            var (infoError, shop) = Await<(ErrorCode, Player.PlayerGuildShop)>(cb => Me.GetGuildShopInfo((e, s) => cb((e, s))));
            Assert.Equal(ErrorCode.Ok, infoError);
            Assert.Equal(new[] { 11, 12 }, shop.GetShopItems().Select(i => i.id));

            // Indices start at 1: index 1 is item 11, which costs 30. The player's 100 Gc drops to
            // 70, index 1 can no longer be bought, and index 2 still can. The server records index
            // 1 as bought.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.BuyGuildShopItemByIndex(1, cb)));

            Assert.Equal(70, Me.gc.amount); // item 11 costs 30 of the player's 100
            Assert.False(shop.CanBuyByIndex(1));
            Assert.True(shop.CanBuyByIndex(2));
            Assert.Equal(70, DocPlayer(MyId, "gc"));
            Assert.Equal(new[] { 1 }, Doc(d => d["guildShop"]["boughtItemIndices"].AsArray().Select(i => (int)i).ToArray()));
        }
    }

    /// <summary>The battle info the guild battle home reads, then the start and finish the battle makes.</summary>
    public class SocialGuildBattleTests : SocialTest
    {
        [Fact]
        public void GuildBattle_GetStartFinish()
        {
            // The battle info is only found for a player in a guild, so the test joins 801 first.
            JoinOpenGuild();

            // The answer is the same object the player keeps in Me.guildBattle, not a copy.
            var (error, info) = Await<(ErrorCode, GuildBattle)>(cb => Me.GetGuildBattleInfo((e, b) => cb((e, b))));
            Assert.Equal(ErrorCode.Ok, error);
            Assert.Same(info, Me.guildBattle);
            Assert.Equal(801, info.guildId);

            // The guild battle home finds the map's part by the term's episode id, as it finds the episode.
            LoadStory();
            var story = StoryUtility.Instance;
            var part = story.GetPartDataById(info.masterStoryEpisodeId);
            Assert.Equal("Guild Battle", part.masterStoryPart.partTitle);
            Assert.Same(story.GetEpisodeDataById(info.masterStoryEpisodeId).chapter.part, part);

            // The battle info as the guild battle home builds it for the term's episode: its quest is a duel.
            var battle = new BattleInfo { masterStoryEpisode = MasterStoryEpisode.Get(info.masterStoryEpisodeId) };
            battle.SetModes(BattleInfo.BattleMode.GuildBattle, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
            battle.SetQuestId(MasterStoryEpisode.GetMasterQuestId(info.masterStoryEpisodeId));
            // The difficulty set here is sent as questLevel, which is why the start request
            // carries 2.
            battle.guildBattleDifficulty = 2;
            Assert.True(battle.IsGuildBattle());

            // The battle preparation sends the guild battle start and keeps its answer.
            new BattleLauncher { battleInfo = battle }.PrepareBattleAsync().MoveNext();
            Assert.True(RunUntil(() => battle.serverJson != null));
            Assert.Equal(2, (int)Assert.Single(Server.Requests, r => r.Path == "guild/battle/start").Body["questLevel"]);
            var start = JsonMapper.ToObject(battle.serverJson);
            Assert.Equal(info.masterStoryEpisodeId, (int)start["stage"]["id"]);
            // The start answer carries the term's episode as its stage and the three characters of
            // the current deck.
            Assert.Equal(3, start["player"]["characters"].Count); // the current deck

            // The finish body reports state 2. The answer echoes that state together with the
            // guild's new score of 120 and rank of 1. The server marks the battle finished but
            // adds no story progress.
            var json = Await<string>(cb => BattleLauncher.RequestGuildBattleFinish("{\"config\":{\"state\":2}}", cb));
            var result = JsonMapper.ToObject<BattleScene.ServerResult>(json); // as BattleScene reads it
            Assert.Equal(0, result.error);
            Assert.Equal(2, result.result.state);
            Assert.Equal(120, result.result.guildScoreAfter);
            Assert.Equal(1, result.result.guildRankingAfter);
            Assert.True(Doc(d => (bool)d["battle"]["finished"]));
            Assert.Empty(Doc(d => d["story"]["parts"].AsArray())); // a guild battle marks no story progress
        }

        [Fact]
        public void GuildBattleInfo_WithoutAGuild_IsNotFoundAndClearsTheInfo()
        {
            // No guild was joined, so the server answers NotFound. Both the callback's value and
            // Me.guildBattle are null afterwards.
            var (error, info) = Await<(ErrorCode, GuildBattle)>(cb => Me.GetGuildBattleInfo((e, b) => cb((e, b))));

            Assert.Equal(ErrorCode.NotFound, error);
            Assert.Null(info);
            Assert.Null(Me.guildBattle);
        }
    }

    /// <summary>The friend screen's lists through FriendManager, and the friend actions it sends.</summary>
    public class SocialFriendTests : SocialTest
    {
        /// <summary>
        /// All tests reach the same FriendManager through this accessor.
        /// </summary>
        private static FriendManager Friends => Singleton<FriendManager>.Instance;

        [Fact]
        public void ListAndSearch_FillTheFriendScreensLists()
        {
            // RequestGetFriendList's callback takes no arguments, so it is wrapped to hand Await a
            // bool.
            Await<bool>(cb => Friends.RequestGetFriendList(() => cb(true)));
            var friend = Assert.Single(Friends.GetFriendList());
            Assert.Equal("Friend", friend.name);
            Assert.Equal(801, friend.guild.id);
            Assert.True(Friends.IsFriend(2));

            // Numeric text such as "3" finds a player by id. Other text such as "Newcom" is sent
            // as a name search, with targetPlayerId 0.
            var byId = Await<List<Friend>>(cb => Friends.RequestGetSearchList("3", cb));
            Assert.Equal("Stranger", Assert.Single(byId).name);
            var byName = Await<List<Friend>>(cb => Friends.RequestGetSearchList("Newcom", cb));
            Assert.Equal(4, Assert.Single(byName).playerId);
            Assert.Equal(0, (int)Server.Requests.Last(r => r.Path == "friend/search").Body["targetPlayerId"]);
        }

        [Fact]
        public void Request_ShowsInTheApplyingList()
        {
            // After the request to player 3, both the applying list and the server's
            // friendRequests hold only player 3. The list's cap is 20.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.RequestFriend(3, cb)));

            var applying = Await<List<Friend>>(cb => Friends.RequestGetApplyingList(cb));
            Assert.Equal(3, Assert.Single(applying).playerId);
            Assert.Equal(new[] { 3 }, Doc(d => d["friendRequests"].AsArray().Select(f => (int)f["playerId"]).ToArray()));
            // The applying list shows "1/20".
            Assert.Equal(20, Friends.GetFriendRequestCountMax());
        }

        [Fact]
        public void Approve_MakesTheRequesterAFriend()
        {
            // The approval list holds one request, from player 4, and the badge counts it. The
            // list's cap is 30.
            var approvals = Await<List<Friend>>(cb => Friends.RequestGetApprovalList(cb));
            Assert.Equal(4, Assert.Single(approvals).playerId);
            Assert.Equal(1, Friends.approvalBadgeNum);
            // The approval list shows "1/30".
            Assert.Equal(30, Friends.GetFriendApproveCountMax());

            // Approving alone does not clear the badge or the friend list. Both are refreshed by
            // the count and list reloads that follow.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.ApproveFriendRequest(4, cb)));
            Await<ErrorCode>(cb => Friends.GetFriendCount((e, c) => cb(e)));
            Await<bool>(cb => Friends.RequestGetFriendList(() => cb(true)));

            Assert.Equal(0, Friends.approvalBadgeNum);
            Assert.True(Friends.IsFriend(4));
            Assert.Empty(Doc(d => d["friendApprovals"].AsArray().ToArray()));
        }

        [Fact]
        public void Break_EndsTheFriendship()
        {
            // Breaking with player 2, the only friend, empties both the client list after reload
            // and the server's friends array.
            Assert.Equal(ErrorCode.Ok, Await<ErrorCode>(cb => Me.BreakFriend(2, cb)));

            Await<bool>(cb => Friends.RequestGetFriendList(() => cb(true)));
            Assert.Empty(Friends.GetFriendList());
            Assert.Empty(Doc(d => d["friends"].AsArray().ToArray()));
        }

        [Fact]
        public void RequestToAFriend_IsRefusedAsDuplicated()
        {
            // Player 2 is already a friend, so the request answers FriendDuplicated and adds
            // nothing. A single friend/request is recorded, meaning the error is not retried.
            Assert.Equal(ErrorCode.FriendDuplicated, Await<ErrorCode>(cb => Me.RequestFriend(2, cb)));

            Assert.Empty(Doc(d => d["friendRequests"].AsArray().ToArray()));
            Assert.Single(Server.Requests, r => r.Path == "friend/request"); // an expected answer: no retry
        }
    }

    /// <summary>The profile's name and comment inputs, and the profile another screen opens.</summary>
    public class SocialProfileTests : SocialTest
    {
        [Fact]
        public void NameAndComment_AreStoredAndShownInTheProfile()
        {
            // null until onNameChange fires, so a missing event fails the test.
            string shownName = null;
            Me.onNameChange += n => shownName = n;

            Assert.True(Await<bool>(cb => Me.SetName("Renamed", cb)));
            Assert.True(Await<bool>(cb => Me.SetComment("Out for lunch.", cb)));

            Assert.Equal("Renamed", Me.name);
            Assert.Equal("Renamed", shownName);
            Assert.Equal("Out for lunch.", Me.comment);
            // GetPlayerInfo reads the profile back from the server, so both the name and the
            // comment must have been stored there, not only on the client.
            var (error, info) = Await<(ErrorCode, PlayerInfo)>(cb => Me.GetPlayerInfo(MyId, (e, i) => cb((e, i))));
            Assert.Equal(ErrorCode.Ok, error);
            Assert.Equal("Renamed", info.name);
            Assert.Equal("Out for lunch.", info.comment);
        }

        [Fact]
        public void BannedName_IsRefusedByModerationBeforeItIsSent()
        {
            // ValidateWord answers false together with a non-empty message for a banned word, and
            // true for an ordinary name.
            var (ok, message) = Await<(bool, string)>(cb => Moderation.Instance.ValidateWord("shithead", (s, m) => cb((s, m))));

            Assert.False(ok);
            Assert.False(string.IsNullOrEmpty(message)); // the text the name input shows instead of saving
            var (cleanOk, _) = Await<(bool, string)>(cb => Moderation.Instance.ValidateWord("Renamed", (s, m) => cb((s, m))));
            Assert.True(cleanOk);
        }
    }

    /// <summary>The guild scene's character detail, as a member plate (UIGuildMemberItem) opens and closes it.</summary>
    public class SocialGuildSceneTests : EngineTest
    {
        [Fact]
        public void ClosingTheDetail_ShowsGuildChatOnlyWhereItWasShown()
        {
            // The detail camera's stage: the UI container, the scene manager's temporary background, the loader.
            new UnityEngine.GameObject("UIContainer");
            // The detail needs these objects in the scene. The scene manager gets its temporary
            // background with a panel, a capture object, a canvas and an animator, and the scene
            // gets its home and profile controllers, each placed by field name.
            var scenes = new UnityEngine.GameObject("GameSceneManager").AddComponent<GameSceneManager>();
            var background = Widget<TemporaryBackgroundController>("temporaryBackground");
            background.panel = new UnityEngine.GameObject("panel");
            background.panel.AddComponent<UnityEngine.UI.Image>();
            background.capture = new UnityEngine.GameObject("capture");
            background.canvas = background.gameObject.AddComponent<UnityEngine.Canvas>();
            background.animator = background.gameObject.AddComponent<UnityEngine.Animator>();
            Set(scenes, "temporaryBackground", background);
            new UnityEngine.GameObject("AssetLoader").AddComponent<AssetLoader>();
            var chat = Widget<GuildChatController>("guildChat");
            // The manager is given this chat widget, so the scene's show and hide calls act on it.
            Set(Singleton<GuildChatManager>.Instance, "guildChat", chat);
            var scene = GuildScene.Create();
            var home = Widget<GuildHomeController>("guildHome");
            var profile = Widget<GuildProfileController>("guildProfile");
            Set(scene, "guildHomeController", home);
            Set(scene, "guildProfileController", profile);

            // A non-member at home, a member on a visited guild's profile, a member at home.
            foreach (var (member, view, shown) in new (bool, NoranecoViewController, bool)[] { (false, home, false), (true, profile, false), (true, home, true) })
            {
                Set(scene, "isGuildMember", member);
                Set(scene, "currentView", view);
                chat.gameObject.SetActive(shown);
                scene.OnOpenDetail();
                Assert.False(chat.gameObject.activeSelf);
                scene.OnCloseDetail();
                Assert.Equal(shown, chat.gameObject.activeSelf);
            }
            // The shared manager is cleared of the widget made here, so later tests do not find
            // it.
            Set(Singleton<GuildChatManager>.Instance, "guildChat", null);
        }
    }
}
