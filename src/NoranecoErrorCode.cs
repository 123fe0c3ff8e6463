/*
 * Holds the numeric error codes, grouped by thousands. The thousands digit is the position in
 * ErrorType plus one: System is 1xxx, Data is 2xxx, Network is 3xxx, and so on up to SDK at 6xxx.
 * Each group ends with an x999 code for an unknown error of that kind.
 */
namespace Jalsato.Service.Noraneco {
  public static class NoranecoErrorCode {
    public const int SysNRE = 1001;
    public const int SysBattleCrash = 1100;
    public const int SysUnknown = 1999;

    public const int DatNoStoryEpisode = 2001;
    public const int DatNotFoundStageJson = 2002;
    public const int DatDataBadStageData = 2003;
    public const int DatNoStoryCollection = 2004;
    public const int DatTimeOutInit = 2005;
    public const int DatTimeOut = 2006;
    public const int DatErrorCommunication = 2007;
    public const int DatBrokenCache = 2008;
    /// <summary>
    /// DatDataMismatch and DatMasterUpdated begin a 2100 sub-range, apart from the 200x codes
    /// above.
    /// </summary>
    public const int DatDataMismatch = 2100;
    public const int DatMasterUpdated = 2101;
    public const int DatUnknown = 2999;

    public const int NetNoConnection = 3001;
    public const int NetNetworkError = 3002;
    public const int NetMessageUnreachable = 3003;
    public const int NetInternalError = 3004;
    public const int NetTimeOut = 3005;
    public const int NetAssetTimeOut = 3006;
    public const int NetUnknown = 3999;

    public const int GLPGetProductList = 4001;
    public const int GLPUnknown = 4999;

    public const int GLMUnknown = 5999;

    public const int SdkUnknown = 6999;
  }
}
