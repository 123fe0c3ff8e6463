/*
 * Defines the two value types the login bonus state stores. TicketBonusData looks up a ticket
 * master by id, derives its quantity from that master and the day, and can step to the next day's
 * entry. LoginBonusData looks up a login bonus master by id, keeps the server's message, and picks
 * a display name and reward master from the reward category. Both constructors throw
 * NoranecoException when the master lookup fails, so one bad id makes the exception leave
 * LoadLoginBonus.
 */
using System;
using LitJson;
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Jalsato.Service.Noraneco.GameData
{
    public partial class LoginBonus
    {
        public class TicketBonusData
        {
            public TicketBonusData(string id, int day, int quantity)
            {
                this.day = day;
                this.quantity = quantity;

                // A null id leaves master null and keeps the quantity argument as the quantity.
                if (id != null)
                {
                    this.master = Master.Ticket.Get(id);
                    if (this.master == null)
                    {
                        // An id with no ticket master stops construction, and the exception
                        // propagates out of LoadLoginBonus.
                        throw new NoranecoException("TIcket Data is Not Found, id = " + id, false);
                    }
                    // The quantity argument is discarded here; the value comes from
                    // MasterExchange.GetHcNumTicketGemBox, using the day and the master's
                    // defaultHc.
                    this.quantity = MasterExchange.GetHcNumTicketGemBox(day, master.defaultHc);
                }
            }

            public Master.Ticket.Element master { get; private set;}

            public int quantity { get; private set; }

            // タイル表示順に並べるために、次の要素へのアクセススがほしいので連結リストをする
            public TicketBonusData next
            {
                get
                {
                    // Builds a fresh instance for the following day on every access and needs
                    // master to be set. With master.days of 7, day 6 yields a day-7 entry and day
                    // 7 yields null, which ends the chain.
                    int nextDay = day + 1;
                    if(nextDay > master.days)
                    {
                        return null;
                    }
                    // The 0 passed here is not kept, because a non-null id makes the constructor
                    // recompute the quantity for nextDay.
                    return new TicketBonusData(master.id, nextDay, 0);
                }
                
            }

            public int day { get; private set; }
        }

        /// <summary>
        /// ログインボーナスの詳細のクラスです。
        /// このクラスで、名前や画像パスなどの詳細情報を保持しています。
        /// </summary>
        public class LoginBonusData
        {
            /// <summary>
            /// コンストラクタ
            /// マスタデータからID番号を使って検索し、モデルを確立します。
            /// マスタデータにない場合は例外を投げます。
            /// </summary>
            /// <param name="id">ログインボーナスのモデルのマスタから検索するID</param>
            public LoginBonusData(int id, string description)
            {
                // The id is looked up in the login bonus master, and a failed lookup throws. As a
                // result, every instance has a non-null master, which the type and category
                // properties below rely on.
                this.master = Master.LoginBonus.Get(id);
                if (this.master == null)
                {
                    throw new NoranecoException("LoginBonus Data is Not Found, id = " + id, false);
                }
                this.description = description;

                // Stays Unknown when the category matches none of the checks below.
                name = "Unknown";

                if (this.master.category == Master.LoginBonus.Category.Sc)
                {
                    name = "SC";
                }
                if (this.master.category == Master.LoginBonus.Category.Hc)
                {
                    name = "HC";
                }

                // At most one of item, character and weapon is set, chosen by category, and the
                // rest stay null. Material and Item both use the item master; Sc and Hc set none
                // of them.
                if (this.master.category == Master.LoginBonus.Category.Material ||
                    this.master.category == Master.LoginBonus.Category.Item)
                {
                    this.item = Item.Get(this.master.rewardId);
                    name = MasterText.Localize(this.item.name);
                }

                if (this.master.category == Master.LoginBonus.Category.Character)
                {
                    this.character = Master.Object.Get(this.master.rewardId);
                    // The name comes from the asset name of the character's object id, not from a
                    // name field.
                    name = MasterText.Localize(MasterObject.GetAssetName(this.character.id));
                }

                if (this.master.category == Master.LoginBonus.Category.Weapon)
                {
                    this.weapon = Master.Weapon.Get(this.master.rewardId);
                    name = MasterText.Localize(this.weapon.name);
                }
            }

            /// <summary>
            /// マスタデータ
            /// </summary>
            public Jalsato.Service.Noraneco.Master.LoginBonus.Element master { get; private set; }

            ///<summary>
            /// 取得量
            /// </summary>
            public int quantity { get { return master.quantity; } }

            /// <summary>
            /// 報酬名。
            /// 報酬の種類毎に、報酬の名前を表示します。
            /// </summary>
            public string name { get; private set; }

            /// <summary>
            /// 報酬の説明
            /// </summary>
            public string description { get; private set; }

            /// <summary>
            /// 報酬がキャラクターの場合のマスタデータ
            /// </summary>
            public Master.Object.Element character { get; private set; }

            /// <summary>
            /// 報酬がアイテム/マテリアルの場合のマスタデータ
            /// </summary>
            public Item.Element item { get; private set; }

            /// <summary>
            /// 報酬が装備品の場合のマスタデータ
            /// </summary>
            public Master.Weapon.Element weapon { get; private set; }

            /// <summary>
            /// 報酬が初心者ボーナスの場合に返すBoolean値
            /// </summary>
            public bool isBeginner
            {
                // Type flags compare the master's type, so at most one of isBeginner through
                // isSpecial3 is true.
                get { return this.master.type == Jalsato.Service.Noraneco.Master.LoginBonus.Type.Beginner; }
            }

            /// <summary>
            /// 報酬が累計ログインボーナスの場合に返すBoolean値
            /// </summary>
            public bool isTotal
            {
                get { return this.master.type == Jalsato.Service.Noraneco.Master.LoginBonus.Type.Total; }
            }

            /// <summary>
            /// 報酬が週替わりログインボーナスの場合に返すBoolean値
            /// </summary>
            public bool isWeek
            {
                get { return this.master.type == Jalsato.Service.Noraneco.Master.LoginBonus.Type.Week; }
            }

            /// <summary>
            /// 報酬が特別ログインボーナス1の場合に返すBoolean値
            /// </summary>
            public bool isSpecial1
            {
                get { return this.master.type == Jalsato.Service.Noraneco.Master.LoginBonus.Type.Special1; }
            }
            /// <summary>
            /// 報酬が特別ログインボーナス2の場合に返すBoolean値
            /// </summary>
            public bool isSpecial2
            {
                get { return this.master.type == Jalsato.Service.Noraneco.Master.LoginBonus.Type.Special2; }
            }
            /// <summary>
            /// 報酬が特別ログインボーナス3の場合に返すBoolean値
            /// </summary>
            public bool isSpecial3
            {
                get { return this.master.type == Jalsato.Service.Noraneco.Master.LoginBonus.Type.Special3; }
            }

            /// <summary>
            /// 報酬がSCの場合に返すBoolean値
            /// </summary>
            public bool isSc
            {
                // Category flags mirror the constructor's branches: isItem or isMaterial means
                // item is set, isCharacter means character is set, and isWeapon means weapon is
                // set.
                get { return this.master.category == Master.LoginBonus.Category.Sc; }
            }
            /// <summary>
            /// 報酬がHCの場合に返すBoolean値
            /// </summary>
            public bool isHc
            {
                get { return this.master.category == Master.LoginBonus.Category.Hc; }
            }
            /// <summary>
            /// 報酬がアイテムの場合に返すBoolean値
            /// </summary>
            public bool isItem
            {
                get { return this.master.category == Master.LoginBonus.Category.Item; }
            }
            /// <summary>
            /// 報酬が装備品の場合に返すBoolean値
            /// </summary>
            public bool isWeapon
            {
                get { return this.master.category == Master.LoginBonus.Category.Weapon; }
            }
            /// <summary>
            /// 報酬がキャラクターの場合に返すBoolean値
            /// </summary>
            public bool isCharacter
            {
                get { return this.master.category == Master.LoginBonus.Category.Character; }
            }
            /// <summary>
            /// 報酬がマテリアルの場合に返すBoolean値
            /// </summary>
            public bool isMaterial
            {
                get { return this.master.category == Master.LoginBonus.Category.Material; }
            }
        }
    }
}
