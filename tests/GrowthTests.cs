// Growth jobs: the data calls the deck, upgrade and weapon screens make, through CommunicationEngine to the server stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Xunit;
using MObject = Jalsato.Service.Noraneco.Master.Object;
using Player = Jalsato.Service.Noraneco.GameData.Player;

namespace Tests
{
    /// <summary>The shipped master loaded as start-up loads it; each test then loads the seed player from home/get.</summary>
    public abstract class GrowthTest : CommTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test in the derived classes starts
        /// with the shipped master loaded before its own body runs.
        /// </summary>
        protected GrowthTest()
        {
            LoadMaster();
        }

        /// <summary>
        /// Tests here change master rows in place (a parameter's value, an event list, asset and
        /// icon names), and MasterManager.Restart runs on every teardown as the counterpart of the
        /// constructor's LoadMaster, ahead of the base class's own teardown.
        /// </summary>
        public override void Dispose()
        {
            MasterManager.Restart();
            base.Dispose();
        }

        // ---- the player as the screens reach it ----

        protected static Player Player => GameDataManager.Instance.player;

        /// <summary>
        /// Walks the client's current collection, so it must come after LoadPlayer; Single throws
        /// when no character or more than one has the id, which fails the test at the lookup.
        /// </summary>
        protected static IMyCharacter Character(int id)
        {
            return All(Player.characterCollection.GetEnumerator()).Single(c => c.id == id);
        }

        /// <summary>
        /// SingleOrDefault gives null for an id the client no longer holds, which is how the
        /// compose and sale tests see that a weapon was used up or sold.
        /// </summary>
        protected static IWeapon Weapon(int id)
        {
            return All(Player.weaponCollection.GetEnumerator()).SingleOrDefault(w => w.id == id);
        }

        /// <summary>
        /// The quantity the client holds now, after whatever the last answer or load applied, for
        /// comparison with the seed's starting amounts.
        /// </summary>
        protected static int Material(int masterItemId)
        {
            return Player.materialCollection.TryGetByMasterItemId(masterItemId).quantity;
        }

        /// <summary>
        /// Turns a bare enumerator into a lazy sequence so LINQ can run over it; each enumerator is
        /// used up once, so every caller passes a fresh GetEnumerator.
        /// </summary>
        static IEnumerable<T> All<T>(IEnumerator<T> e)
        {
            while (e.MoveNext())
                yield return e.Current;
        }

        /// <summary>Sets fields of a seed entry before the player is loaded: id 0 names the "player" object, else the entry of the array.</summary>
        protected void Seed(string collection, int id, params (string key, int value)[] fields)
        {
            lock (Server.Sync)
            {
                // Id 0 takes the collection node itself as the object, as for "player"; otherwise
                // Single picks the one array entry with that id and throws on none or duplicates.
                // For example, Seed("player", 0, ("sc", 400)) sets the player's sc to 400.
                var entry = id == 0 ? Server.Document[collection].AsObject()
                    : Server.Document[collection].AsArray().OfType<JsonObject>().Single(o => (int)o["id"] == id);
                // Each key overwrites or adds that field; the client only sees the change on its
                // next home/get, so seeding must come before LoadPlayer.
                foreach (var (key, value) in fields)
                    entry[key] = value;
            }
        }

        /// <summary>Runs frames until the stand-in has handled a request to the path, and returns its body.</summary>
        protected JsonNode Handled(string path)
        {
            Assert.True(RunUntil(() => Server.Requests.Any(r => r.Path == path)), path + " was not sent");
            // Last, so a path sent more than once yields the newest body.
            return Server.Requests.Last(r => r.Path == path).Body;
        }

        /// <summary>
        /// The clone is taken inside the lock so the caller reads a detached copy after the lock is
        /// released; Single throws if the id is absent.
        /// </summary>
        protected JsonObject Doc(string collection, int id)
        {
            lock (Server.Sync)
                return (JsonObject)Server.Document[collection].AsArray().OfType<JsonObject>().Single(o => (int)o["id"] == id).DeepClone();
        }

        /// <summary>
        /// Server-side value of a player field, read under the lock, for comparison with what the
        /// client shows.
        /// </summary>
        protected int DocPlayer(string key)
        {
            lock (Server.Sync)
                return (int)Server.Document["player"][key];
        }
    }

    /// <summary>The pre-battle helper list and deck switch, deck formation and its default-slot rule.</summary>
    public class GrowthDeckTests : GrowthTest
    {
        [Fact]
        public void HelperList_ThenNextDeck_GivesTheHelpers_AndSwitchesTheServersDeck()
        {
            LoadPlayer();
            // Helpers stays null until the callback runs, and RunUntil waits on exactly that.
            List<Helper> helpers = null;
            // Unknown as the starting value keeps a callback that never ran from passing as Ok.
            var result = ErrorCode.Unknown;
            Player.GetHelperList((error, list) => { result = error; helpers = list; });
            Assert.True(RunUntil(() => helpers != null));
            Assert.Equal(ErrorCode.Ok, result);
            // The seed's helpers come back in player-id order 2, 3, 4, and only the first is a
            // friend.
            Assert.Equal(new[] { 2, 3, 4 }, helpers.Select(h => h.playerId));
            Assert.True(helpers[0].isFriend);
            Assert.False(helpers[1].isFriend);
            Assert.Equal("Open Guild", helpers[0].guild.name);
            Assert.Equal(1000002, helpers[0].character.masterObjectId);
            Assert.Equal(2000002, helpers[0].character.weapon.masterWeaponId);

            // BattleDeckSelectController.SetNextDeck.
            var decks = Player.characterDeckCollection;
            // From deck index 0 the next index is 1, the deck with id 2 on both sides; past the
            // last deck it wraps to 0.
            int index = decks.index + 1;
            if (index >= decks.Count()) index = 0;
            // The switch is made locally, then committed; the request checked below only has to
            // arrive after the commit.
            Assert.Equal(ErrorCode.Ok, decks.SwitchCurrentDeck(index));
            decks.CommitChangeDeck();

            // The request carries the deck id, not the index: index 1 is sent as 2.
            Assert.Equal(2, (int)Handled("player/character/deck/switch")["deckId"]);
            Assert.Equal(2, DocPlayer("deckId"));
            Assert.Equal(2, decks.GetCurrentDeck().id);
        }

        [Fact]
        public void DeckSetThenPreviousDeck_FillsTheThirdDeck_AndMakesItCurrent()
        {
            LoadPlayer();
            var decks = Player.characterDeckCollection;
            // Index 2 is the third deck, whose id is 3 as asserted below.
            var third = decks.GetDeck(2);
            // CharacterDeckScene's confirm: CanSetCharacter, then SetCharacter.
            foreach (var (slot, id) in new[] { (0, 103), (1, 101) })
            {
                // Each slot is checked before it is set, as the confirm does; slot 2 is never set
                // and stays 0 in the stored list.
                Assert.Equal(ErrorCode.Ok, third.CanSetCharacter(slot, Character(id)));
                third.SetCharacter(slot, Character(id));
            }
            // CharaDeckController.SetPreviousDeck from the first deck wraps to the last.
            int index = decks.index - 1;
            // From index 0, one back becomes Count - 1; with the three decks here that is index 2,
            // deck id 3.
            if (index < 0) index = decks.Count() - 1;
            decks.SwitchCurrentDeck(index);
            decks.CommitChangeDeck();

            // Only the switch is awaited; the stored character list of the third deck is then read
            // straight from the document.
            Handled("player/character/deck/switch");
            Assert.Equal(3, DocPlayer("deckId"));
            lock (Server.Sync)
                Assert.Equal("[103,101,0]", Server.Document["characterDeck"][2]["characterIds"].ToJsonString());
            Assert.Equal(3, decks.GetCurrentDeck().id);
            Assert.Equal(13, decks.GetCurrentDeck().GetCost());
        }

        [Fact]
        public void TheDefaultSlotCannotBeEmptied_AndNothingIsSent()
        {
            LoadPlayer();
            var deck = Player.characterDeckCollection.GetCurrentDeck();
            // Slot 0 is the default slot and null means empty, so the check refuses with
            // InvalidOperation.
            Assert.Equal(ErrorCode.InvalidOperation, deck.CanSetCharacter(0, null));
            // SetCharacter does not return the refusal code; it throws.
            Assert.Throws<NoranecoException>(() => deck.SetCharacter(0, null));

            RunUntil(() => false, 30);
            Assert.DoesNotContain(Server.Requests, r => r.Path == "player/character/deck/set");
            // Slot 0 still holds character 101.
            Assert.Equal(101, deck.GetCharacter(0).id);
        }
    }

    /// <summary>Equipment change, level-up, skills, evolution, limit break, and a level-up short of sc.</summary>
    public class GrowthCharacterTests : GrowthTest
    {
        [Fact]
        public void Equip_GivesTheCharacterTheFreeWeapon_AndFreesItsOldOne()
        {
            LoadPlayer();
            var chara = Character(101);
            // 204 is unequipped in the seed; 201 is the weapon 101 starts with.
            var free = Weapon(204);
            Assert.Equal(ErrorCode.Ok, chara.CanEquip(free));
            chara.Equip(free);

            Handled("player/character/equip");
            // The server stores the new weapon on the character entry.
            Assert.Equal(204, (int)Doc("characters", 101)["weaponId"]);
            Assert.Equal(204, chara.weapon.id);
            // The old weapon is left with no owner rather than kept by 101.
            Assert.Null(Weapon(201).GetOwner());
        }

        [Fact]
        public void LevelUp_SpendsScAndMaterials_AndTheServerKeepsTheNewLevelsAndBalance()
        {
            LoadPlayer();
            var chara = Character(101);
            // Attack 1 -> 3: sc 200 + 300, material A 2 + 2.
            Assert.Equal(500, chara.GetRequiredScToLevelUp(3, 1, 1, 1, 1));
            Assert.Equal(ErrorCode.Ok, chara.CanLevelUp(3, 1, 1, 1, 1));
            chara.LevelUp(3, 1, 1, 1, 1);

            // The request body holds the balance before and after: 10000 - 500 = 9500.
            var body = Handled("player/character/level/up");
            Assert.Equal(10000, (int)body["scBefore"]);
            Assert.Equal(9500, (int)body["scAfter"]);
            Assert.Equal(9500, Player.sc.amount);
            Assert.Equal(9500, DocPlayer("sc"));
            // Material A goes from the seed's 20 to 16 after the 2 + 2 spent.
            Assert.Equal(16, Material(3000001));
            Assert.Equal(3, (int)Doc("characters", 101)["attackLevel"]);
            // Character level is the sum of the five parameter levels: 3 + 1 + 1 + 1 + 1 = 7.
            Assert.Equal(7, chara.level);
        }

        [Fact]
        public void LevelUpWithoutEnoughSc_IsRefused_AndNothingIsSent()
        {
            // 400 sc is short of the 500 the level-up needs.
            Seed("player", 0, ("sc", 400));
            LoadPlayer();
            var chara = Character(101);
            Assert.Equal(ErrorCode.ScShortage, chara.CanLevelUp(3, 1, 1, 1, 1));
            Assert.Throws<NoranecoException>(() => chara.LevelUp(3, 1, 1, 1, 1));

            RunUntil(() => false, 30);
            Assert.DoesNotContain(Server.Requests, r => r.Path == "player/character/level/up");
            // Nothing changed: sc, attack level and material A keep their seed values.
            Assert.Equal(400, Player.sc.amount);
            Assert.Equal(1, chara.attackLevel);
            Assert.Equal(20, Material(3000001));
        }

        [Fact]
        public void ActiveAndPassiveSkillUpgrade_SpendSkillMaterial_AndRaiseBothLevels()
        {
            LoadPlayer();
            var chara = Character(102);
            // The screens upgrade one level at a time: active 1 -> 2 costs 2, passive 1 -> 2 costs 3.
            Assert.Equal(ErrorCode.Ok, chara.CanEnhanceActiveSkill(chara.activeSkillLevel + 1));
            chara.EnhanceActiveSkill(chara.activeSkillLevel + 1);
            Assert.Equal(ErrorCode.Ok, chara.CanEnhancePassiveSkill(chara.passiveSkillLevel + 1));
            chara.EnhancePassiveSkill(chara.passiveSkillLevel + 1);

            Handled("player/character/enhance/active/skill");
            Handled("player/character/enhance/passive/skill");
            var doc = Doc("characters", 102);
            Assert.Equal(2, (int)doc["activeSkillLevel"]);
            Assert.Equal(2, (int)doc["passiveSkillLevel"]);
            Assert.Equal(2, chara.activeSkillLevel);
            Assert.Equal(2, chara.passiveSkillLevel);
            // The 2 + 3 spent on the two upgrades leave 5 of material B.
            Assert.Equal(5, Material(3000002));
        }

        [Fact]
        public void Evolve_AtMaxLevel_TurnsTheCharacterIntoItsNextForm_OnBothSides()
        {
            // Five parameters at 10 give level 50, the level where evolution is allowed.
            Seed("characters", 101, ("attackLevel", 10), ("defenseLevel", 10), ("hpLevel", 10), ("spChargeLevel", 10), ("criticalLevel", 10));
            LoadPlayer();
            var chara = Character(101);
            Assert.Equal(50, chara.level);
            Assert.Equal(ErrorCode.Ok, chara.CanEvolve());
            chara.Evolve();

            var body = Handled("player/character/evolve");
            Assert.Equal(10000, (int)body["scBefore"]);
            // Evolution costs 1000 sc: 10000 - 1000.
            Assert.Equal(9000, (int)body["scAfter"]);
            Assert.Equal(1000011, (int)Doc("characters", 101)["masterObjectId"]);
            Assert.Equal(9000, DocPlayer("sc"));
            Assert.Equal(1000011, chara.masterObject.id);
            // The next form starts with each parameter back at 1, so the summed level is 5.
            Assert.Equal(5, chara.level);
            // Material A goes from 20 to 15.
            Assert.Equal(15, Material(3000001));
        }

        [Fact]
        public void LimitBreak_UnlocksTheParameter_AndRaisesItsCap()
        {
            LoadPlayer();
            var chara = Character(103);
            // Limit break is per parameter and paid with one item, here material B for attack.
            Assert.Equal(ErrorCode.Ok, chara.CanAwake(Player.CharacterParameter.Attack, 3000002));
            chara.Awake(Player.CharacterParameter.Attack, 3000002);

            var body = Handled("player/character/limit/break");
            Assert.Equal(3000002, (int)body["masterItemId"]);
            // The server keeps the unlock as a 1 flag on the character entry.
            Assert.Equal(1, (int)Doc("characters", 103)["attackAwakeningUnlocked"]);
            Assert.Equal(15, chara.self.GetAttackLevelMax());
            Assert.Equal(7, Material(3000002));
            // A second limit break of the same parameter is refused once it is unlocked.
            Assert.Equal(ErrorCode.ExceedLimit, chara.CanAwake(Player.CharacterParameter.Attack, 3000002));
        }
    }

    /// <summary>Weapon compose, evolution and sale, and a sale refused for an equipped weapon.</summary>
    public class GrowthWeaponTests : GrowthTest
    {
        [Fact]
        public void Compose_UsesUpTheMaterialWeapon_AndTakesTheServersExpAndLevel()
        {
            LoadPlayer();
            var weapon = Weapon(201);
            var materials = new[] { Weapon(204) };
            // Unknown and None mark "no callback yet"; RunUntil waits for the error to change.
            ErrorCode result = ErrorCode.Unknown;
            Player.DegreeOfSuccess degree = Player.DegreeOfSuccess.None;
            // CharacterDeckScene.UpgradeWeapon.
            Assert.Equal(ErrorCode.Ok, weapon.my.CanCompose(materials));
            weapon.my.Compose(materials, (e, d) => { result = e; degree = d; });

            Assert.True(RunUntil(() => result != ErrorCode.Unknown));
            Assert.Equal(ErrorCode.Ok, result);
            Assert.Equal(Player.DegreeOfSuccess.NormalSuccess, degree);
            // 50 exp reaches level 3 (20, 40); one weapon of the same line gives skill level 2; sc 50 * 1.
            Assert.Equal((50, 3, 2), (weapon.exp, weapon.level, weapon.skillLevel));
            var doc = Doc("weapon", 201);
            Assert.Equal((50, 3, 2), ((int)doc["exp"], (int)doc["level"], (int)doc["skillLevel"]));
            // The material weapon is gone from the client's collection, and below from the
            // server's array too.
            Assert.Null(Weapon(204));
            lock (Server.Sync)
                Assert.DoesNotContain(Server.Document["weapon"].AsArray(), w => (int)w["id"] == 204);
            // 10000 - 50 sc, the compose fee from the trace above.
            Assert.Equal(9950, Player.sc.amount);
            Assert.Equal(9950, DocPlayer("sc"));
        }

        [Fact]
        public void ComposePreview_ReadsTheMastersDecimals_AsStored_OnADeviceWithADecimalComma()
        {
            LoadPlayer();
            // The master stores decimals with a point: an exp boost event of 20.5 % and an sc factor of 0.5.
            var events = MasterEventParameter.instance;
            // The open and close times span the present, so the event counts as running; its value
            // is stored as the string "20.5".
            events.master.list.Add(new EventParameter.Element { id = 1, key = "weapon_compose_exp_boost", value = "20.5", type = "float", openAt = "2000-01-01 00:00:00", closeAt = "2037-12-31 00:00:00" });
            // The event master is re-read after the list is changed, so the new row takes effect.
            events.SetData(events.master);
            MasterParameter.Get("weapon_compose_sc_exp_factor").value = "0.5";
            var weapon = Weapon(201);
            var materials = new[] { Weapon(204) };
            var culture = CultureInfo.CurrentCulture;
            // The de-DE culture writes decimals with a comma, so the master's point-decimal
            // strings are checked under a culture that does not use a point.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 50 exp of material * 1.205 = 60.25, shown rounded up; sc 50 * 0.5.
                Assert.Equal(61, weapon.my.GetDevotedExpToCompose(materials));
                Assert.Equal(25, weapon.my.GetScToCompose(materials));
            }
            finally
            {
                // Restored in finally so later code on this thread keeps its culture even when an
                // assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Evolve_AtMaxLevel_GivesTheNextForm_AtLevelOne()
        {
            // Level 50 is the weapon's maximum here, the condition for evolution.
            Seed("weapon", 204, ("level", 50), ("exp", 1000));
            LoadPlayer();
            var weapon = Weapon(204);
            // CharacterDeckScene.EvolveWeapon.
            Assert.Equal(ErrorCode.Ok, weapon.my.CanEvolve());
            weapon.my.Evolve();

            var body = Handled("player/weapon/evolve");
            // Weapon evolution costs 500 sc: 10000 - 500.
            Assert.Equal(9500, (int)body["scAfter"]);
            var doc = Doc("weapon", 204);
            // 2000011 is the next form, which starts at level 1.
            Assert.Equal((2000011, 1), ((int)doc["masterWeaponId"], (int)doc["level"]));
            Assert.Equal((2000011, 1), (weapon.masterWeaponId, weapon.level));
            Assert.Equal(9500, DocPlayer("sc"));
            // Material A goes from 20 to 15.
            Assert.Equal(15, Material(3000001));
        }

        [Fact]
        public void EvolveScreen_BuildsTheSwapModel_FromTheNextForm()
        {
            LoadPlayer();
            // The two forms' models, named as the art's bundles would name them.
            MasterWeapon.Get(2000001).assetName = "lsw_001";
            MasterWeapon.Get(2000011).assetName = "lsw_011";
            // The tree holds no such bundles: the loader's warning names the bundle each model asks for.
            new GameObject("Main Root").AddComponent<global::Debug>();
            // One frame so the new component's start-up runs before the warnings are watched.
            PlayerLoop.RunFrame();
            var requested = new List<string>();
            // Collects every warning message; the stack text is ignored.
            Action<string, string> onWarning = (message, stack) => requested.Add(message);
            global::Debug.onWarningLog += onWarning;
            try
            {
                // WeaponUpgradeMaterialSelectController.InitEvolveMode: the weapon's own model, then the evolved one.
                var screen = new GameObject("weaponUpgradeMaterialSelect").AddComponent<WeaponUpgradeMaterialSelectController>();
                // The fields the screen's prefab would link, each given a bare object.
                screen.modelRoot = new GameObject("modelRoot");
                screen.materialWidget = new GameObject("material").AddComponent<WeaponUpgradeMaterialWidget>();
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                UIWeapon model = null;
                screen.SetupWeaponModel(ref model, Weapon(204));
                Set(screen, "uiWeapon", model);
                Set(screen, "upgradeWeapon", Weapon(204));
                // The frame lets the weapon's own model make its load request and warn; the list
                // is then cleared so only the evolved model's request is left.
                PlayerLoop.RunFrame();
                requested.Clear();
                // The private step under test, called by reflection as the evolve mode would call
                // it.
                typeof(WeaponUpgradeMaterialSelectController).GetMethod("SetupEvolvedWeaponModel", flags).Invoke(screen, null);
                PlayerLoop.RunFrame();
            }
            finally
            {
                // Unsubscribed in finally so later tests' warnings are not collected here.
                global::Debug.onWarningLog -= onWarning;
            }

            // The evolved form's bundle path is the one asked for.
            Assert.Contains("no asset bundle info for " + Jalsato.Service.Noraneco.Map.WeaponModel.GetAssetBundlePath("lsw_011"), requested);
            // The cleared list shows the own model was not loaded a second time.
            Assert.DoesNotContain(requested, m => m.Contains("lsw_001"));
        }

        [Fact]
        public void Sell_RemovesTheWeapons_AndPaysTheirPrice()
        {
            LoadPlayer();
            // WeaponSaleListController.SellWeapon.
            var weapons = Player.weaponCollection;
            var sale = new[] { Weapon(204), Weapon(205) };
            Assert.Equal(ErrorCode.Ok, weapons.CanSell(sale));
            // Both weapons together sell for 200.
            Assert.Equal(200, weapons.GetSellingPrice(sale));
            weapons.Sell(sale);

            var body = Handled("player/weapon/sell");
            // The balance rises from 10000 to 10200.
            Assert.Equal((10000, 10200), ((int)body["scBefore"], (int)body["scAfter"]));
            Assert.Equal(10200, DocPlayer("sc"));
            Assert.Equal(10200, Player.sc.amount);
            Assert.Null(Weapon(204));
            lock (Server.Sync)
                Assert.Equal(new[] { 201, 202, 203 }, Server.Document["weapon"].AsArray().Select(w => (int)w["id"]));
        }

        [Fact]
        public void WeaponLists_WithFireTurnedOff_ListNoFireWeapon()
        {
            LoadPlayer();
            // The icons' pictures wait for their bundles through the scene manager's loading event.
            new GameObject("GameSceneManager").AddComponent<GameSceneManager>();
            // The evolve rows show their material's icon, named here as the art names it.
            MasterItem.Get(3000001).icon = "itm_001";
            // The refinement panels' filter with fire switched off; 201 and 204 are fire, 202 and 205 water, 203 thunder.
            var filter = WeaponFilter.All & ~WeaponFilter.Fire;
            var sale = GrowthDetailTests.Widget<WeaponSaleListWidget>();
            sale.listItem = GrowthDetailTests.Widget<UIWeaponMultiSelectListNode>().gameObject;
            Pool(sale.weaponIconList);
            sale.Init(WeaponSortType.Level, SortOrder.Ascending, filter, null);
            var upgrade = GrowthDetailTests.Widget<WeaponUpgradeListWidget>();
            upgrade.listItem = GrowthDetailTests.Widget<UIWeaponUpgradeListNode>().gameObject;
            upgrade.deckListeItem = new GameObject("deckItem");
            Pool(upgrade.weaponUpgradeList);
            upgrade.Init(WeaponSortType.Level, SortOrder.Ascending, filter, false, null, null);
            var evolve = GrowthDetailTests.Widget<WeaponEvolveListWidget>();
            evolve.evolveListItem = GrowthDetailTests.Widget<UIWeaponEvolveListNode>().gameObject;
            Pool(evolve.weaponEvolveList);
            evolve.Init(WeaponSortType.Level, SortOrder.Ascending, filter, null, null);

            // The sale list holds the unequipped weapons, the upgrade list all, the evolve list those with a next form (fire only).
            Assert.Equal(new[] { 205 }, Listed(sale.weaponIconList).Select(w => w.id));
            // Sorted by id here, so the check does not depend on the list's level order.
            Assert.Equal(new[] { 202, 203, 205 }, Listed(upgrade.weaponUpgradeList).Select(w => w.id).OrderBy(id => id));
            // Only fire weapons have a next form, and fire is filtered out, so nothing is listed.
            Assert.Empty(Listed(evolve.weaponEvolveList));
        }

        /// <summary>A one-cell-wide view for the list to fill, as the list prefabs lay it out.</summary>
        static void Pool<TData, TNode, TSort>(UIInfinityList<TData, TNode, TSort> list) where TNode : MonoBehaviour
        {
            // A 100 by 100 view with 100 by 100 cells and no padding fits exactly one cell across.
            list.scrollView = new GameObject("scroll", typeof(RectTransform)).AddComponent<Jalsato.Service.Common.UIScrollView>();
            ((RectTransform)list.scrollView.transform).sizeDelta = new Vector2(100, 100);
            list.listContainer = new GameObject("content", typeof(RectTransform)).GetComponent<RectTransform>();
            list.padding = new RectOffset();
            list.cellSize = new Vector2(100, 100);
        }

        /// <summary>The rows the list was given.</summary>
        static TData[] Listed<TData, TNode, TSort>(UIInfinityList<TData, TNode, TSort> list) where TNode : MonoBehaviour
        {
            // The list keeps its rows in the private field "source", read by reflection and cast
            // to the row type's array.
            return (TData[])typeof(UIInfinityList<TData, TNode, TSort>).GetField("source", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
        }

        [Fact]
        public void AnEquippedWeapon_IsRefusedByCanSell_AndNothingIsSent()
        {
            LoadPlayer();
            var weapons = Player.weaponCollection;
            // 201 is equipped by character 101, so the whole sale is refused even though 205 is
            // free.
            var sale = new[] { Weapon(205), Weapon(201) };
            Assert.Equal(ErrorCode.Equipping, weapons.CanSell(sale));
            Assert.Throws<NoranecoException>(() => weapons.Sell(sale));

            RunUntil(() => false, 30);
            Assert.DoesNotContain(Server.Requests, r => r.Path == "player/weapon/sell");
            Assert.NotNull(Weapon(201));
            Assert.NotNull(Weapon(205));
            // Neither weapon was removed and the balance stays at the seed's 10000.
            Assert.Equal(10000, Player.sc.amount);
        }
    }

    /// <summary>The numbers the detail windows show: the status breakdown at the given levels, the weapon skill's exp left.</summary>
    public class GrowthDetailTests : GrowthTest
    {
        /// <summary>The widget with a bare part in each field that its prefab links (a widget part gets its own).</summary>
        internal static T Widget<T>() where T : Component
        {
            // A RectTransform is added first, as UI widgets carry one.
            var widget = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
            Link(widget);
            return widget;
        }

        static void Link(Component owner)
        {
            // GetFields with no flags returns public fields only, the ones a prefab links.
            foreach (var field in owner.GetType().GetFields())
            {
                // Array fields get an empty array of their element type, so code that loops over
                // them finds nothing instead of null.
                if (field.FieldType.IsArray) field.SetValue(owner, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                if (!typeof(Component).IsAssignableFrom(field.FieldType)) continue;
                var go = new GameObject(field.Name, typeof(RectTransform));
                // GetComponent comes first because a RectTransform field is already on the object
                // made with one; any other component type is added.
                var part = go.GetComponent(field.FieldType) ?? go.AddComponent(field.FieldType);
                field.SetValue(owner, part);
                // A part that is itself a Widget gets its own fields linked the same way.
                if (part is Jalsato.Service.Common.Widget) Link(part);
            }
        }

        [Fact]
        public void CharaStatusDetail_ShowsTheStatsAtTheCharactersAndWeaponsLevels()
        {
            var widget = Widget<ModalWindowSCharaStatusDetailWidget>();
            // Character A and its weapon at their caps reach the top of their curves.
            var chara = MObject.Get(1000001);
            var weapon = MasterWeapon.Get(chara.masterWeaponId);
            // Both are passed at their maximum levels: the character enhancement's cap and the
            // weapon's maxLevel.
            widget.Init(chara, chara.GetCharacterEnhancement().GetLevelMax(), weapon.id, weapon.maxLevel);

            // The HP value is shown with N0 grouping in the current culture; the weapon's attack
            // is plain ToString.
            Assert.Equal(chara.hpMax.ToString("N0"), widget.charaParameterHpValue.text);
            Assert.Equal(weapon.attackMax.ToString(), widget.weaponParameterAttackValue.text);
        }

        [Fact]
        public void WeaponDetail_ShowsTheSkillExpLeftToTheNextSkillLevel()
        {
            // Skill level 3 takes 3 exp in all, level 4 takes 6.
            foreach (var (level, exp, left) in new[] { (2, 2, 1), (3, 4, 2) })
            {
                // At skill level 2 with 2 exp, 3 are needed for level 3, leaving 1; at level 3
                // with 4 exp, 6 are needed for level 4, leaving 2.
                Seed("weapon", 201, ("skillLevel", level), ("skillExp", exp));
                // Reloaded each round because the seed change only reaches the client through
                // home/get.
                LoadPlayer();
                var widget = Widget<WeaponDetailWeaponStatusWidget>();
                var weapon = Weapon(201);
                widget.Init(weapon.masterWeapon.id, weapon.level, weapon.skillLevel, 0, 0, 0, weapon);

                // The label is the colored "あと " prefix followed by the number left.
                Assert.Equal(UIUtility.AddColorTag("あと ", UIUtility.UIColor_LightBlue) + left, widget.weaponSkillGradeUpNum.text);
            }
        }

        [Fact]
        public void StatusPanel_FilledFromMasterData_ShowsThePassedWeaponAtItsLevel()
        {
            LoadPlayer();
            // The pictures wait for their bundles through the scene manager's loading event.
            new GameObject("GameSceneManager").AddComponent<GameSceneManager>();
            // Character A with its large sword first, then the panel is refilled with B's master data and a double sword at level 7.
            var chara = Character(101);
            var unit = Widget<UICharaStatusUnit>();
            // First filled from the player's own character and its large sword.
            unit.Init(0, chara, chara.weapon);
            // Refilled from master data alone: B with weapon 2000002 at level 7.
            unit.InitOnlyCharacterIcon(0, 10, MObject.Get(1000002), 7, MasterWeapon.Get(2000002));
            var slot = Widget<CommonLordStatusWidget>();
            slot.InitOnlyCharacterIcon(0, 10, MObject.Get(1000002), 7, MasterWeapon.Get(2000002));

            foreach (var icon in new[] { unit.weaponIcon, slot.weaponIcon })
            {
                // Both panels show the passed weapon's category and level, not the first fill's
                // large sword.
                Assert.Equal(Jalsato.Service.Noraneco.Master.Weapon.Category.DoubleSword, icon.weaponCategory);
                Assert.Equal("Lv.7", icon.numLabel.text);
            }
        }
    }
}
