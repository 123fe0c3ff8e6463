// Stand-in for UnityEngine.Caching: downloaded bundles kept in a folder under Application.DataFolder, keyed by URL and hash.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Caching
    {
        /// <summary>The cache folder: DataFolder/UnityCache/&lt;SHA-1 of the URL&gt;/&lt;hash or "v" + version&gt;.</summary>
        internal static string Root { get { return Path.Combine(Application.DataFolder, "UnityCache"); } }

        internal static string PathFor(string url, string key)
        {
            byte[] h;
            using (var sha = SHA1.Create()) h = sha.ComputeHash(Encoding.UTF8.GetBytes(url ?? ""));
            return Path.Combine(Root, BitConverter.ToString(h).Replace("-", "").ToLowerInvariant(), key);
        }
        internal static string KeyOf(Hash128 hash) { return hash.ToString(); }

        /// <summary>The cache needs no start-up here, so it is always ready.</summary>
        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(PathFor(url, KeyOf(hash))); }

        /// <summary>Deletes every cached file.</summary>
        public static bool CleanCache()
        {
            try
            {
                if (Directory.Exists(Root)) Directory.Delete(Root, true);
                return true;
            }
            catch (IOException ex) { Debug.LogWarning("Caching.CleanCache: " + ex.Message); return false; }
            catch (UnauthorizedAccessException ex) { Debug.LogWarning("Caching.CleanCache: " + ex.Message); return false; }
        }
    }
}
