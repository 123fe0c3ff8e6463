using System;
using Jalsato.Service.Noraneco;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Object = Jalsato.Service.Noraneco.Master.Object;
using Weapon = Jalsato.Service.Noraneco.Master.Weapon;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Master tables: loaded as the master manager loads them, looked up by the callers' Master.X.Get.</summary>
    public class DataMasterTests : EngineTest
    {
        private readonly MasterWeapon wrapper = new MasterWeapon();

        public override void Dispose()
        {
            wrapper.Destroy();
            base.Dispose();
        }

        [Fact]
        public void WeaponLookupFindsTheRowByIdAndMissesAnUnknownId()
        {
            var table = ScriptableObject.CreateInstance<Weapon>();
            table.list.Add(new Weapon.Element { id = 2000001, category = (int)Weapon.Category.Hammer, name = "Hammer" });
            table.list.Add(new Weapon.Element { id = 2000002, category = (int)Weapon.Category.Knuckle, name = "Knuckle" });
            wrapper.SetData(table);

            Assert.Equal("Hammer", Weapon.Get(2000001).name);
            Assert.Equal(Weapon.Category.Knuckle, MasterWeapon.GetGategory(2000002));
            Assert.Equal(2, Weapon.GetAll().Count);

            Assert.Null(Weapon.Get(2999999));
            Assert.Equal(Weapon.Category.None, MasterWeapon.GetGategory(2999999));
        }
    }

    /// <summary>The skill caps that MasterExchange keeps follow the master loaded again after MasterManager.Restart.</summary>
    public class DataMasterRestartTests : EngineTest
    {
        private readonly MasterExchange wrapper = new MasterExchange();

        public override void Dispose()
        {
            MasterManager.Restart();
            wrapper.Destroy();
            base.Dispose();
        }

        [Fact]
        public void SkillCapsFollowTheMasterLoadedAfterARestart()
        {
            new GameObject("MasterManager").AddComponent<MasterManager>();
            var types = new[] { Exchange.Type.CharacterActiveSkillLevelToRequiredExp, Exchange.Type.CharacterPassiveSkillLevelToRequiredExp, Exchange.Type.WeaponSkillLevelToRequiredExp };
            foreach (var cap in new[] { 5, 8 })
            {
                MasterManager.Restart();
                // The exchange table as MasterManager.Load registers it, with this master's caps.
                var table = ScriptableObject.CreateInstance<Exchange>();
                foreach (var type in types)
                    table.list.Add(new Exchange.Element { id = (int)type, type = type, fromValue = cap });
                wrapper.SetData(table);

                Assert.Equal(cap, MasterExchange.GetCharacterActiveSkillLevelMax());
                Assert.Equal(cap, MasterExchange.GetCharacterPassiveSkillLevelMax());
                Assert.Equal(cap, MasterExchange.GetWeaponSkillLevelMax());
            }
        }
    }

    /// <summary>The player as GameDataManager.Load builds it from home/get, and the weapon sale rule on it.</summary>
    public class DataPlayerLoadTests : EngineTest
    {
        // A short home/get answer: character 11 holds weapon 21, weapon 22 is free; deck 1 is [11].
        private const string Home = @"{
            ""player"": { ""name"": ""Tester"", ""rank"": 7, ""exp"": 30, ""deckId"": 1, ""sc"": 1200, ""gc"": 30, ""hc"": 45, ""basicTutorial"": 1000, ""advancedTutorial"": 0 },
            ""characters"": [ { ""id"": 11, ""masterObjectId"": 1000001, ""weaponId"": 21, ""attackLevel"": 1, ""defenseLevel"": 1, ""hpLevel"": 1, ""spChargeLevel"": 1, ""criticalLevel"": 1, ""activeSkillLevel"": 1, ""passiveSkillLevel"": 1 } ],
            ""characterDeck"": [ { ""id"": 1, ""characterIds"": [ 11, 0, 0 ] } ],
            ""weapon"": [ { ""id"": 21, ""masterWeaponId"": 2000001, ""level"": 1, ""exp"": 0, ""skillLevel"": 1, ""skillExp"": 0 },
                          { ""id"": 22, ""masterWeaponId"": 2000002, ""level"": 2, ""exp"": 0, ""skillLevel"": 1, ""skillExp"": 0 } ],
            ""material"": [], ""item"": [], ""guild"": {}, ""boost"": {}, ""announcement"": { ""isShow"": false }, ""missions"": [], ""missionBadge"": {}
        }";

        private readonly List<Jalsato.Master.IMasterWrapper> masters = new List<Jalsato.Master.IMasterWrapper>();

        /// <summary>Registers a master table as MasterManager does on load; an empty one where the code reads a table without rows here.</summary>
        private T Table<T>(Jalsato.Master.IMasterWrapper wrapper) where T : ScriptableObject
        {
            var table = ScriptableObject.CreateInstance<T>();
            masters.Add(wrapper);
            return table;
        }

        public DataPlayerLoadTests()
        {
            var weapons = Table<Weapon>(new MasterWeapon());
            weapons.list.Add(new Weapon.Element { id = 2000001, category = (int)Weapon.Category.Hammer, name = "Hammer", maxLevel = 50, attackMin = 100, attackMax = 500, sellSc = 10 });
            weapons.list.Add(new Weapon.Element { id = 2000002, category = (int)Weapon.Category.Knuckle, name = "Knuckle", maxLevel = 50, attackMin = 80, attackMax = 400, sellSc = 10 });
            var objects = Table<Object>(new MasterObject());
            objects.list.Add(new Object.Element { id = 1000001, name = "Character A", weaponCategory = (int)Weapon.Category.Hammer, masterWeaponId = 2000001 });
            var tables = new ScriptableObject[] { weapons, objects, Table<Exchange>(new MasterExchange()) };
            for (int i = 0; i < tables.Length; i++) masters[i].SetData(tables[i]);
        }

        public override void Dispose()
        {
            masters.ForEach(m => m.Destroy());
            base.Dispose();
        }

        static List<T> All<T>(IEnumerator<T> e)
        {
            var list = new List<T>();
            while (e.MoveNext()) list.Add(e.Current);
            return list;
        }

        [Fact]
        public void LoadBuildsThePlayerFromHomeGet()
        {
            GameDataManager.Load(Home);

            var player = GameDataManager.Instance.player;
            Assert.Equal("Tester", player.name);
            Assert.Equal(7, player.rank);
            Assert.Equal(1200, player.sc.amount);
            Assert.Equal(30, player.gc.amount);
            Assert.Equal(45, player.hc.amount);
            var character = Assert.Single(All(player.characterCollection.GetEnumerator()));
            Assert.Equal("Character A", character.masterObject.name);
            Assert.Equal(21, character.weapon.id);
            var deck = player.characterDeckCollection.GetCurrentDeck();
            Assert.Equal(1, deck.id);
            Assert.Same(character, deck.GetCharacter(0));
            var weapons = All(player.weaponCollection.GetEnumerator());
            Assert.Equal(new[] { 21, 22 }, weapons.ConvertAll(w => w.id));
            Assert.Equal("Knuckle", weapons[1].masterWeapon.name);
            Assert.Equal(2, weapons[1].level);
        }

        [Fact]
        public void CanSellAllowsAFreeWeaponAndRefusesAnEquippedOne()
        {
            GameDataManager.Load(Home);
            var collection = GameDataManager.Instance.player.weaponCollection;
            var weapons = All(collection.GetEnumerator());
            IWeapon equipped = weapons.Find(w => w.id == 21), free = weapons.Find(w => w.id == 22);

            Assert.Equal(ErrorCode.Ok, collection.CanSell(new[] { free }));
            Assert.Equal(ErrorCode.Equipping, collection.CanSell(new[] { free, equipped }));
        }
    }

    /// <summary>The server clock and its conversions between unix time, UTC and JST.</summary>
    public class DataServerTimeTests
    {
        // 2017-07-14 02:40:00 UTC = 11:40:00 JST.
        private const int Fixed = 1500000000;

        [Fact]
        public void SetTimeMovesTheClockToTheServersTime()
        {
            ServerTime.SetTime(Fixed);
            Assert.InRange(ServerTime.now, Fixed, Fixed + 2);
        }

        [Fact]
        public void ConversionsBetweenUnixUtcAndJstAgree()
        {
            Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0), ServerTime.ToUtcDateTime(Fixed));
            Assert.Equal(new DateTime(2017, 7, 14, 11, 40, 0), ServerTime.ToJstDateTime(Fixed));
            Assert.Equal("2017/07/14 11:40", ServerTime.ToJstString(Fixed, "yyyy/MM/dd HH:mm"));
            Assert.Equal(Fixed, ServerTime.UtcToUnixTime("2017-07-14 02:40:00"));
            Assert.Equal(Fixed, ServerTime.JstToUnixTime("2017-07-14 11:40:00"));
            Assert.Equal(new DateTime(2017, 7, 14, 11, 40, 0), ServerTime.UtcToJstDateTime("2017-07-14 02:40:00"));
        }
    }
}
