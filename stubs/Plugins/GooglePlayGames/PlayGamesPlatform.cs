// Stand-in for Google Play Games' PlayGamesPlatform: src only imports the namespace (its Activate call is in an Android-only block), so it holds the class to exist.
namespace GooglePlayGames
{
    public class PlayGamesPlatform { }
}
