// Stand-in for the UniClipboard plug-in: a process-local clipboard holding the last text set.
public static class UniClipboard
{
    static string text = "";
    public static void SetText(string str) { text = str; }
    public static string GetText() { return text; }
}
