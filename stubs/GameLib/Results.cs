// Stand-in for the platform SDK's result objects (products, orders, balance, history, alerts, age, migration, tickets, account id).
using System.Collections.Generic;

namespace JalsatoGameLib
{
    public class Product
    {
        public string productId, name, description, formattedPrice, currencyCode = "JPY", startDatetime = "", endDatetime = "", thumbnail = "", amenityLabel = "";
        public double price;
        public int productType, campaignType, charge, free;

        public string getProductId() { return productId; }
        public string getName() { return name; }
        public string getDescription() { return description; }
        public double getPrice() { return price; }
        public string getFormattedPrice() { return formattedPrice; }
        public string getCurrencyCode() { return currencyCode; }
        public int getProductType() { return productType; }
        public int getCampaignType() { return campaignType; }
        public string getStartDatetime() { return startDatetime; }
        public string getEndDatetime() { return endDatetime; }
        public int getCharge() { return charge; }
        public int getFree() { return free; }
        public int getTotal() { return charge + free; }
        public string getThumbnail() { return thumbnail; }
        public string getAmenityLabel() { return amenityLabel; }
        public override string ToString() { return "Product(" + productId + ")"; }
    }

    public class ProductList
    {
        readonly List<Product> products;
        public ProductList(IEnumerable<Product> products) { this.products = new List<Product>(products); }
        public int getProductCount() { return products.Count; }
        public Product getProduct(int index) { return index >= 0 && index < products.Count ? products[index] : null; }
    }

    public class Order
    {
        public readonly Product product;
        public readonly string purchaseId;
        /// <summary>The store's receipt and its signature; null until the order is paid.</summary>
        public string receipt, signature;

        public Order(Product product, string purchaseId) { this.product = product; this.purchaseId = purchaseId; }
        public string getPurchaseId() { return purchaseId; }
        public string getReceipt() { return receipt; }
        public string getSignature() { return signature; }
    }

    public class Balance
    {
        public readonly int charge, free;
        public Balance(int charge, int free) { this.charge = charge; this.free = free; }
        /// <summary>The paid part.</summary>
        public int getCharge() { return charge; }
        public int getFree() { return free; }
        public int getTotal() { return charge + free; }
    }

    public class Transaction
    {
        public string date, reason;
        public int charge, free;
        public string getDate() { return date; }
        public string getReason() { return reason; }
        public int getCharge() { return charge; }
        public int getFree() { return free; }
    }

    public class TransactionHistory
    {
        readonly Transaction[] transactions;
        readonly bool more;
        public TransactionHistory(Transaction[] transactions, bool more) { this.transactions = transactions; this.more = more; }
        public Transaction[] getTransactions() { return transactions; }
        public bool hasMore() { return more; }
    }

    public class PurchaseAlert
    {
        public bool DisplayAlert;
    }

    public class PurchaseAlertSetting
    {
        /// <summary>Whether the player asked to be warned before each purchase.</summary>
        public bool AlertPurchase;
    }

    public class AgeVerification
    {
        readonly int group;
        public AgeVerification(int group) { this.group = group; }
        /// <summary>0: no birthday registered; 1: under 16; 2: 16 to 19; 3: 20 or over.</summary>
        public int getGroup() { return group; }
    }

    public class MigrationCodeVerifyResult
    {
        /// <summary>The account id that issued the code.</summary>
        public string sourceXUID;
        /// <summary>That account's balance.</summary>
        public Balance balance;
        internal string code;
    }

    public class Ticket
    {
        public string AmenityLabel;
        public string TicketStartDatetime;
        public string TicketEndDatetime;
        public int AllowNextPurchase;
        public int ValidDays;
    }

    public class Xuid
    {
        readonly string xuid, xAppId;
        public Xuid(string xuid, string xAppId) { this.xuid = xuid; this.xAppId = xAppId; }
        public string getXuid() { return xuid; }
        public string getXAppId() { return xAppId; }
    }
}
