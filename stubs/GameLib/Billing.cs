// Stand-in for the platform store's account state: the catalogue, the premium-currency balance (unpaid: zero), history, tickets, alert and age settings.
using System;
using System.Collections.Generic;

namespace JalsatoGameLib
{
    public static class Billing
    {
        /// <summary>What the store lists. Listing a product sells nothing: orders are only paid after CompletePurchasesForTest(true).</summary>
        public static readonly List<Product> Products = new List<Product>
        {
            Pack("hc_pack_100", 100, 0, 120),
            Pack("hc_pack_500", 500, 20, 600),
            Pack("hc_pack_1000", 1000, 100, 1200),
            new Product
            {
                productId = "hc_box.ticket170", name = "Gem box", description = "[BOX] Gem box with a 30-day ticket",
                price = 3000, formattedPrice = "¥3,000", productType = Constant.ProductType.TYPE_SM_TICKET,
                charge = 1700, free = 0, amenityLabel = "ticket170",
            },
        };

        static Product Pack(string id, int charge, int free, double price)
        {
            return new Product
            {
                productId = id, name = (charge + free) + " Gems", description = "[HC] " + charge + " paid + " + free + " free gems",
                price = price, formattedPrice = "¥" + price.ToString("#,0"), productType = Constant.ProductType.TYPE_SM_HC,
                charge = charge, free = free, amenityLabel = "gem" + (charge + free),
            };
        }

        public static int PaidBalance { get; private set; }
        public static int FreeBalance { get; private set; }
        /// <summary>False unless a test sets it: then submitted orders are paid.</summary>
        static bool purchasesComplete;
        public static readonly List<Transaction> Transactions = new List<Transaction>();
        public static readonly List<Ticket> Tickets = new List<Ticket>();
        public static readonly PurchaseAlertSetting AlertSetting = new PurchaseAlertSetting();
        /// <summary>The registered birthday ("yyyy-MM-dd"), null until registerAge.</summary>
        public static string Birthday;
        public static bool IsMinor;

        /// <summary>
        /// Test hook: lets submitted orders be paid (balance, history and tickets follow); false returns the account to
        /// unpaid, with none of them. Nothing in the game or the host calls it.
        /// </summary>
        public static void CompletePurchasesForTest(bool complete)
        {
            purchasesComplete = complete;
            if (complete) return;
            PaidBalance = FreeBalance = 0;
            Transactions.Clear();
            Tickets.Clear();
        }

        /// <summary>0: none registered; 1: under 16; 2: 16 to 19; 3: 20 or over.</summary>
        public static int AgeGroup()
        {
            if (Birthday == null) return 0;
            DateTime birth;
            if (!DateTime.TryParse(Birthday, out birth)) return IsMinor ? 2 : 3;
            var today = DateTime.UtcNow.Date;
            int age = today.Year - birth.Year;
            if (birth.Date > today.AddYears(-age)) age--;
            return age < 16 ? 1 : age < 20 ? 2 : 3;
        }

        /// <summary>Pays the order when a test allowed it; false (not paid) otherwise.</summary>
        internal static bool Pay(Order order)
        {
            if (!purchasesComplete || order == null || order.product == null) return false;
            var p = order.product;
            order.receipt = "receipt-" + order.purchaseId;
            order.signature = GGLP.sign(order.receipt);
            PaidBalance += p.charge;
            FreeBalance += p.free;
            var jst = DateTime.UtcNow.AddHours(9);
            Transactions.Insert(0, new Transaction { date = jst.ToString("yyyy/MM/dd HH:mm"), reason = p.name, charge = p.charge, free = p.free });
            if (p.productType == Constant.ProductType.TYPE_SM_TICKET)
                Tickets.Add(new Ticket
                {
                    AmenityLabel = p.amenityLabel, ValidDays = 30, AllowNextPurchase = 0,
                    TicketStartDatetime = jst.ToString("yyyy-MM-dd HH:mm:ss"), TicketEndDatetime = jst.AddDays(29).ToString("yyyy-MM-dd HH:mm:ss"),
                });
            return true;
        }
    }
}
