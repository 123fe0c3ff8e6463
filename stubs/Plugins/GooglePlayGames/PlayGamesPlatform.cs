// Stand-in for Google Play Games' PlayGamesPlatform: Activate makes it the active platform; no service is reached.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; private set; }
        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            return Instance;
        }
    }
}
