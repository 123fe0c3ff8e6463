// Stand-in for the Adjust SDK's AdjustConfig: the app token and environment an SDK start takes.
namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        public readonly string appToken;
        // An AdjustEnvironment value from the game's tree.
        public readonly System.Enum environment;

        public AdjustConfig(string appToken, System.Enum environment) { this.appToken = appToken; this.environment = environment; }
    }
}
