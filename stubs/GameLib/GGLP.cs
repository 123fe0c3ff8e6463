// Stand-in for the platform SDK's facade (GGLP): sign-in with the player id from the settings, request signing, a store that takes no payment (free gems from the game server stand-in), account migration in this process.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using JalsatoGameLib;

public static class GGLP
{
    static string appId;
    static bool initialized;
    static int nextOrder;
    static readonly System.Random random = new System.Random();
    static readonly HttpClient http = new HttpClient();
    // Migration codes issued in this process: code -> issuing account id, and the password registered for it.
    static readonly Dictionary<string, string> migrationCodes = new Dictionary<string, string>();
    static readonly Dictionary<string, string> migrationPasswords = new Dictionary<string, string>();
    static string currentMigrationCode;

    static void Fail(Action<int, string> errorCallback, ResponseCode code)
    {
        if (errorCallback != null) errorCallback((int)code, code.ToString());
    }

    // ---- sign-in ----
    public static void initialize(string appId, string appKey, Dictionary<string, string> customerInfo)
    {
        GGLP.appId = appId;
        initialized = true;
    }

    public static void authorize(string customerId, Action callback, Action<int, string> errorCallback)
    {
        if (!initialized) { Fail(errorCallback, ResponseCode.NotInitialized); return; }
        callback();
    }

    public static void resetAuthorization() { }
    public static bool isDeviceChanged() { return false; }
    public static void updateUserToken(Action callback, Action<int, string> errorCallback) { callback(); }
    public static string getUUID() { return GameLibSettings.DeviceId; }

    public static void queryXuid(Action<Xuid> callback, Action<int, string> errorCallback)
    {
        callback(new Xuid(GameLibSettings.PlayerId, appId));
    }

    public static void queryXUserIdWithRetry(Action<Xuid> callback, Action<int, string> errorCallback, int retryCount)
    {
        queryXuid(callback, errorCallback);
    }

    /// <summary>HMAC-SHA1 of the text keyed with the device id, as lower-case hex.</summary>
    public static string sign(string text)
    {
        using (var h = new HMACSHA1(Encoding.UTF8.GetBytes(GameLibSettings.DeviceId)))
        {
            var sb = new StringBuilder();
            foreach (var b in h.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }

    // ---- store ----
    public static void queryProductList(Action<ProductList> callback, Action<int, string> errorCallback)
    {
        callback(new ProductList(Billing.Products));
    }

    /// <summary>One gem ledger: the free gems are the game server's (its sdk/balance at GameLibSettings.Server) plus those of paid packs.</summary>
    public static void queryBalance(Action<Balance> callback, Action<int, string> errorCallback, int retryCount)
    {
        int free;
        try
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, GameLibSettings.Server + "sdk/balance") { Content = new StringContent("{}") })
            using (var response = http.Send(request))
            using (var body = JsonDocument.Parse(response.Content.ReadAsStream()))
                free = body.RootElement.GetProperty("free").GetInt32();
        }
        catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is JsonException || e is KeyNotFoundException || e is UriFormatException)
        {
            Fail(errorCallback, ResponseCode.BalanceUnavailable);
            return;
        }
        callback(new Balance(Billing.PaidBalance, Billing.FreeBalance + free));
    }

    /// <summary>Opens an order for the product; it stays unpaid until submit.</summary>
    public static void queryOrder(Product product, Action<Order> callback, Action<int, string> errorCallback, Action<Order> alertCallback)
    {
        if (product == null) { Fail(errorCallback, ResponseCode.OrChkPurchaseErrOrderNotFound); return; }
        callback(new Order(product, "order-" + (++nextOrder)));
    }

    /// <summary>No payment is taken here: the purchase answers cancelled unless a test called Billing.CompletePurchasesForTest(true).</summary>
    public static void submit(Order order, Action callback, Action<int, string> errorCallback)
    {
        if (Billing.Pay(order)) callback();
        else Fail(errorCallback, ResponseCode.PurchaseCancelled);
    }

    /// <summary>No paid order is ever left unfinished here.</summary>
    public static void confirmPurchaseTransaction(Action<bool> callback, Action<int, string> errorCallback) { callback(false); }
    public static void restoreOrder(Action callback, Action<int, string> errorCallback) { callback(); }
    public static void queryUnfinishedOrder(Action<Order> callback, Action<int, string> errorCallback)
    {
        Fail(errorCallback, ResponseCode.OrChkPurchaseErrOrderNotFound);
    }

    public static void queryTransactionHistory(Action<TransactionHistory> callback, Action<int, string> errorCallback, int offset, int limit)
    {
        var all = Billing.Transactions;
        int start = Math.Min(Math.Max(offset, 0), all.Count);
        int count = Math.Min(Math.Max(limit, 0), all.Count - start);
        callback(new TransactionHistory(all.GetRange(start, count).ToArray(), start + count < all.Count));
    }

    public static void queryPurchaseAlertSetting(Action<PurchaseAlertSetting> callback, Action<int, string> errorCallback)
    {
        callback(new PurchaseAlertSetting { AlertPurchase = Billing.AlertSetting.AlertPurchase });
    }

    /// <summary>The alert shows before a purchase when the player turned purchase alerts on.</summary>
    public static void queryPurchaseAlert(Product product, Action<PurchaseAlert> callback, Action<int, string> errorCallback)
    {
        callback(new PurchaseAlert { DisplayAlert = Billing.AlertSetting.AlertPurchase });
    }

    // ---- age ----
    public static void registerAge(bool isMinor, string birthDate, Action callback, Action<int, string> errorCallback)
    {
        Billing.IsMinor = isMinor;
        Billing.Birthday = birthDate;
        callback();
    }

    public static void verifyAge(Action<AgeVerification> callback, Action<int, string> errorCallback)
    {
        callback(new AgeVerification(Billing.AgeGroup()));
    }

    // ---- account migration ----
    /// <summary>Issues a new 12-digit code for this account and keeps it for this process.</summary>
    public static void requestMigrationCode(int type, Action<string> callback, Action<int, string> errorCallback)
    {
        var sb = new StringBuilder();
        lock (random) for (int i = 0; i < 12; i++) sb.Append(random.Next(10));
        currentMigrationCode = sb.ToString();
        migrationCodes[currentMigrationCode] = GameLibSettings.PlayerId;
        callback(currentMigrationCode);
    }

    /// <summary>Registers the password for the code issued last.</summary>
    public static void registerMigrationPassword(string password, Action callback, Action<int, string> errorCallback)
    {
        if (currentMigrationCode == null) { Fail(errorCallback, ResponseCode.MigrationCodeNotFound); return; }
        migrationPasswords[currentMigrationCode] = password;
        callback();
    }

    /// <summary>Succeeds only for a code issued in this process with the password registered for it.</summary>
    public static void verifyMigrationCode(string code, string password, Action<MigrationCodeVerifyResult> callback, Action<int, string> errorCallback)
    {
        string source, registered;
        if (code == null || !migrationCodes.TryGetValue(code, out source)) { Fail(errorCallback, ResponseCode.MigrationCodeNotFound); return; }
        if (!migrationPasswords.TryGetValue(code, out registered) || registered != password) { Fail(errorCallback, ResponseCode.MigrationPasswordMismatch); return; }
        callback(new MigrationCodeVerifyResult { sourceXUID = source, balance = new Balance(Billing.PaidBalance, Billing.FreeBalance), code = code });
    }

    /// <summary>Moves this device to the verified account; the code is used up.</summary>
    public static void requestMigration(MigrationCodeVerifyResult result, Action callback, Action<int, string> errorCallback)
    {
        if (result == null || result.code == null || !migrationCodes.ContainsKey(result.code)) { Fail(errorCallback, ResponseCode.MigrationNotVerified); return; }
        migrationCodes.Remove(result.code);
        migrationPasswords.Remove(result.code);
        GameLibSettings.PlayerId = result.sourceXUID;
        callback();
    }
}
