// Stand-in for the native helper plug-in: the iOS no-backup file flag has no meaning here, so it does nothing.
public static class NativeMisc
{
    public static void AddSkipBackupAttribute(string path) { }
}
