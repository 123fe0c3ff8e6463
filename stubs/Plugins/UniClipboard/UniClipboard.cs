// Stand-in for the UniClipboard plug-in: the game only sets the text, which nothing here reads back, so it is not kept.
public static class UniClipboard
{
    public static void SetText(string str) { }
}
