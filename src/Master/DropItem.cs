/*
 * Declares the drop table master. Each row lists up to four item drops, each with an item id, a
 * minimum and maximum quantity and a drop rate. It also lists up to four weapon drops, each with
 * an id, a rate, an object id and a rarity, plus one consumable kind and its rate. No method here
 * walks the slots, so their pairing comes only from the shared number in the field names. Rows are
 * keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Single-argument MasterBase form. The ConsumeItemType and RarityType enums below are not used
    /// as field types in this row.
    /// </summary>
    public class DropItem : MasterBase<DropItem.Element>
    {
        /// <summary>
        /// 回復タイプ
        /// </summary>
        public enum ConsumeItemType
        {
            /// <summary>
            /// HPを回復
            /// </summary>
            Hp = 1,

            /// <summary>
            /// SPを回復
            /// </summary>
            Sp = 2,

            /// <summary>
            /// ミッションに関わる時間を延長
            /// </summary>
            Time = 3,
        }

        /// <summary>
        /// アイテムレア度
        /// </summary>
        public enum RarityType
        {
            /// <summary>
            /// コモンレア
            /// </summary>
            Common = 0,

            /// <summary>
            /// レアレア
            /// </summary>
            Rare = 1,
        }

        /// <summary>
        /// Fields with the same number belong together. masterItemIdN goes with quantityMinN,
        /// quantityMaxN and rateN. masterWeaponIdN goes with weaponRateN, weaponMasterObjectIdN and
        /// weaponRarityN. consumeItem and the weaponRarity fields are plain Int32, so comparing
        /// them with the enums above needs a cast.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** マスターアイテムID */
            public Int32 masterItemId1;
            /** 最少取得量 */
            public Int32 quantityMin1;
            /** 最大取得因 */
            public Int32 quantityMax1;
            /** アイテムドロップ率 */
            public Single rate1;
            /** マスターアイテムID */
            public Int32 masterItemId2;
            /** 最少取得量 */
            public Int32 quantityMin2;
            /** 最大取得因 */
            public Int32 quantityMax2;
            /** アイテムドロップ率 */
            public Single rate2;
            /** マスターアイテムID */
            public Int32 masterItemId3;
            /** 最少取得量 */
            public Int32 quantityMin3;
            /** 最大取得因 */
            public Int32 quantityMax3;
            /** アイテムドロップ率 */
            public Single rate3;
            /** マスターアイテムID */
            public Int32 masterItemId4;
            /** 最少取得量 */
            public Int32 quantityMin4;
            /** 最大取得因 */
            public Int32 quantityMax4;
            /** アイテムドロップ率 */
            public Single rate4;
            /** マスター兵種ID */
            public Int32 masterWeaponId1;
            /** 兵種ドロップ率 */
            public Single weaponRate1;
            /** 兵種オブジェクトマスターID */
            public Int32 weaponMasterObjectId1;
            /** レア度 */
            public Int32 weaponRarity1;
            /** マスター兵種ID */
            public Int32 masterWeaponId2;
            /** 兵種ドロップ率 */
            public Single weaponRate2;
            /** 兵種オブジェクトマスターID */
            public Int32 weaponMasterObjectId2;
            /** レア度 */
            public Int32 weaponRarity2;
            /** マスター兵種ID */
            public Int32 masterWeaponId3;
            /** 兵種ドロップ率 */
            public Single weaponRate3;
            /** 兵種オブジェクトマスターID */
            public Int32 weaponMasterObjectId3;
            /** レア度 */
            public Int32 weaponRarity3;
            /** マスター兵種ID */
            public Int32 masterWeaponId4;
            /** 兵種ドロップ率 */
            public Single weaponRate4;
            /** 兵種オブジェクトマスターID */
            public Int32 weaponMasterObjectId4;
            /** レア度 */
            public Int32 weaponRarity4;
            /** 回復アイテムの種類 */
            public Int32 consumeItem;
            /** 回復アイテムのドロップ率 */
            public Single consumeItemRate;

            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
