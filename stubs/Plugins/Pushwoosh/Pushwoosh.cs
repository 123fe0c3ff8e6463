// Stand-in for the Pushwoosh push-notification SDK: nothing is registered, so a tag set goes nowhere.
public class Pushwoosh
{
    public static readonly Pushwoosh Instance = new Pushwoosh();

    public void SetStringTag(string tagName, string tagValue) { }
}
