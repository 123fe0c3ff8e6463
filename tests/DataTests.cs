using System;
using Jalsato.Service.Noraneco;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player as GameDataManager.Load builds it from home/get, over the shipped master.</summary>
    public class DataPlayerLoadTests : ServerTest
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

        /// <summary>
        /// The shipped master gives the names read back below (1000001 is "Character A").
        /// </summary>
        public DataPlayerLoadTests()
        {
            LoadMaster();
        }

        public override void Dispose()
        {
            // Unloads this test's master so that later tests load their own.
            MasterManager.Restart();
            base.Dispose();
        }

        /// <summary>
        /// Drains the enumerator once into a list, so the result can be counted and indexed.
        /// </summary>
        static List<T> All<T>(IEnumerator<T> e)
        {
            var list = new List<T>();
            while (e.MoveNext()) list.Add(e.Current);
            return list;
        }

        [Fact]
        public void LoadBuildsThePlayerFromHomeGet()
        {
            // Home is the whole home/get answer.
            GameDataManager.Load(Home);

            var player = GameDataManager.Instance.player;
            Assert.Equal("Tester", player.name);
            Assert.Equal(7, player.rank);
            Assert.Equal(1200, player.sc.amount);
            Assert.Equal(30, player.gc.amount);
            Assert.Equal(45, player.hc.amount);
            // Home lists one character, so Single also checks that nothing was added.
            var character = Assert.Single(All(player.characterCollection.GetEnumerator()));
            Assert.Equal("Character A", character.masterObject.name);
            Assert.Equal(21, character.weapon.id);
            var deck = player.characterDeckCollection.GetCurrentDeck();
            Assert.Equal(1, deck.id);
            // The deck holds the same object as the collection, not a copy.
            Assert.Same(character, deck.GetCharacter(0));
            var weapons = All(player.weaponCollection.GetEnumerator());
            // Weapons keep the order home/get gives them, free ones included.
            Assert.Equal(new[] { 21, 22 }, weapons.ConvertAll(w => w.id));
            Assert.Equal("Weapon B", weapons[1].masterWeapon.name);
            Assert.Equal(2, weapons[1].level);
        }
    }
}
