// Stand-in for the platform SDK's response codes: the ones this stand-in answers with (callers test some by name, others by number).
namespace JalsatoGameLib
{
    public enum ResponseCode
    {
        NotInitialized = 9001,
        /// <summary>The store took no payment: the purchase was not completed.</summary>
        PurchaseCancelled = 9010,
        OrChkPurchaseErrOrderNotFound = 9011,
        /// <summary>The game server that keeps the free gems did not answer.</summary>
        BalanceUnavailable = 9012,
        MigrationCodeNotFound = 9020,
        MigrationPasswordMismatch = 9021,
        MigrationNotVerified = 9022,
    }
}
