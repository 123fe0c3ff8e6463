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
    /// <summary>The player as GameDataManager.Load builds it from home/get.</summary>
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
    }
}
