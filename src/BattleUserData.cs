/*
 * Builds test battle users as JSON: ToJson creates numUsers records, each filled with the same
 * fixed stock-unit list and five identical union entries, and serializes them with LitJson's
 * JsonMapper, which names the output keys after the public snake_case fields.
 */
using System.Collections.Generic;
using LitJson;

namespace Jalsato.Service.Noraneco
{
    internal class BattleUserData
    {
        public ulong user_id;
        public List<StockUnit> unit;
        public List<UnionUnitInfo> union;

        public class StockUnit
        {
            public int field_object_id;
            public int level;
            public int quantity;

            public StockUnit(int fieldObjectId, int level, int quantity)
            {
                this.field_object_id = fieldObjectId;
                this.level = level;
                this.quantity = quantity;
            }
        }

        public class UnionUnitInfo
        {
            public int field_object_id;
            public int level;

            public UnionUnitInfo(int fieldObjectId, int level)
            {
                this.field_object_id = fieldObjectId;
                this.level = level;
            }
        }

        public BattleUserData(ulong userId)
        {
            // Both lists start empty rather than null, so every record serializes them as arrays.
            this.unit = new List<StockUnit>();
            this.union = new List<UnionUnitInfo>();

            this.user_id = userId;
        }

        /// <summary>
        /// User ids are successive multiples of userId: userId 100 with numUsers 3 gives 100, 200
        /// and 300. A numUsers of zero or less skips the loop and returns an empty array, and a
        /// userId of 0 makes every id 0.
        /// </summary>
        public static string ToJson(ulong userId, int numUsers)
        {
            var storages = new List<BattleUserData>();
            for (uint i = 0; i < numUsers; ++i)
            {
                // i + 1 is a uint multiplied by a ulong, so the product is a ulong and wraps on
                // overflow unless overflow checking is enabled.
                var battleUser = new BattleUserData((i + 1) * userId);

                battleUser.unit.Add(new StockUnit(500000, 1, 999));
                battleUser.unit.Add(new StockUnit(501000, 1, 999));
                battleUser.unit.Add(new StockUnit(502000, 1, 999));
                battleUser.unit.Add(new StockUnit(503000, 1, 999));
                battleUser.unit.Add(new StockUnit(504000, 1, 999));
                battleUser.unit.Add(new StockUnit(505000, 1, 999));
                battleUser.unit.Add(new StockUnit(506000, 1, 999));
                battleUser.unit.Add(new StockUnit(507000, 1, 999));
                battleUser.unit.Add(new StockUnit(605000, 1, 1));
                battleUser.unit.Add(new StockUnit(609000, 1, 1));
                battleUser.unit.Add(new StockUnit(604000, 1, 1));

                // All five union entries share one unit id and level, so the array holds five
                // equal objects.
                battleUser.union.Add(new UnionUnitInfo(500000, 1));
                battleUser.union.Add(new UnionUnitInfo(500000, 1));
                battleUser.union.Add(new UnionUnitInfo(500000, 1));
                battleUser.union.Add(new UnionUnitInfo(500000, 1));
                battleUser.union.Add(new UnionUnitInfo(500000, 1));

                storages.Add(battleUser);
            }
            return JsonMapper.ToJson(storages);
        }
    }
}
