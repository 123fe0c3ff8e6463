// Stand-in for the Adjust SDK's AdjustConfig: an SDK start's app token and environment; only the environment is kept (nothing reads the token).
namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        // An AdjustEnvironment value from the game's tree.
        public readonly System.Enum environment;

        public AdjustConfig(string appToken, System.Enum environment) { this.environment = environment; }
    }
}
