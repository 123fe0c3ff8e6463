using System;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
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
