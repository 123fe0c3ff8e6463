// Stand-in for the Pushwoosh push-notification SDK: keeps the tags set; nothing is registered.
using System.Collections.Generic;

public class Pushwoosh
{
    public static readonly Pushwoosh Instance = new Pushwoosh();
    public readonly Dictionary<string, string> tags = new Dictionary<string, string>();

    public void SetStringTag(string tagName, string tagValue) { tags[tagName] = tagValue; }
}
