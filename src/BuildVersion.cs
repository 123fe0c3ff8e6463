/// <summary>
/// Holds compile-time build constants: version strings, bundle and product identity, the server
/// root and per-service app keys. GetCdnVersionPath keeps the first two dot-separated parts of
/// Number and joins them with an underscore.
/// </summary>
public static class BuildVersion
{
	public const string Number = "1.0.27354";
	public const string Id = "1.0.27354";

	public const string BundleIdentifier = "net.obtebex.lynx";
	public const string ProductName = "武器よさらば";

	public const string ServerRoot = "https://game-api.example/game_client/";

	public const string HockeyAppId = "YOUR_HOCKEYAPP_APP_ID";
	public const string HockeySecret = "YOUR_HOCKEYAPP_SECRET";

	public const string AtlasAppId = "YOUR_ATLAS_APP_ID";
	public const string AtlasAppSecret = "YOUR_ATLAS_APP_SECRET";	

	public const string GameLibAppIdRaw = "YOUR_GAMELIB_APP_ID_RAW";
	public const string GameLibAppId = "YOUR_GAMELIB_APP_ID";
	public const string GameLibAppSecret = "YOUR_GAMELIB_APP_SECRET";
	public const string GameLibKsrle = "YOUR_GAMELIB_KEY";

	public const string GameLibKeywordFilterAppId = "YOUR_KEYWORD_FILTER_APP_ID";
	public const string GameLibKeywordFilterAppSecret = "YOUR_KEYWORD_FILTER_APP_SECRET";
	public const string GameLibKeywordFilterKsrle = "YOUR_KEYWORD_FILTER_KEY";
	
	public const string PushwooshApplicationCode = "YOUR_PUSHWOOSH_APP_CODE";
	public const string PushwooshGcmProjectNumber = "YOUR_GCM_PROJECT_NUMBER";

	public static string GetCdnVersionPath()
	{
		// With Number "1.0.27354" the split gives "1", "0" and "27354", so the result is "1_0";
		// Number needs at least one dot, or reading part 1 throws.
		var versionParts = Number.Split( '.' );
		
		return versionParts[ 0 ] + "_" + versionParts[ 1 ];
	}
}
