// Stand-in for UnityEngine.WWW (Unity 5): fetches http(s) from loopback with HttpClient, or file:// URLs, on a background task; LoadFromCacheOrDownload keeps bundles in Caching's folder.
// Hosts other than loopback are refused with "Cannot resolve destination host", as an offline device reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });

        readonly string urlValue;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly string cachePath;
        readonly uint crc;
        volatile bool done;
        volatile float progressValue;
        string errorValue;
        byte[] data = new byte[0];
        Dictionary<string, string> headersValue = new Dictionary<string, string>();
        AssetBundle bundle;
        bool bundleMade;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            urlValue = url;
            Task.Run(() => Run(postData, headers));
        }
        WWW(string url, string cachePath, uint crc)
        {
            urlValue = url;
            this.cachePath = cachePath;
            this.crc = crc;
            Task.Run(() => Run(null, null));
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url, Caching.PathFor(url, Caching.KeyOf(hash)), crc); }

        public bool isDone { get { return done; } }
        public float progress { get { return progressValue; } }
        public override bool keepWaiting { get { return !done; } }
        /// <summary>Null on success; else Unity's text ("404 Not Found", "Couldn't open file ...", a CRC mismatch) or the exception's message.</summary>
        public string error { get { return done ? errorValue : null; } }
        /// <summary>Header names in upper case, plus "STATUS" (e.g. "HTTP/1.1 200 OK") for http responses.</summary>
        public Dictionary<string, string> responseHeaders { get { return done ? headersValue : new Dictionary<string, string>(); } }
        /// <summary>Images are art: there is none to decode.</summary>
        public Texture2D texture { get { return null; } }

        /// <summary>The downloaded bundle, made once; null while loading, after an error, or when the data is not a bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!done || errorValue != null) return null;
                if (!bundleMade)
                {
                    bundleMade = true;
                    bundle = AssetBundle.FromBytes(data, 0u, urlValue);
                }
                return bundle;
            }
        }

        public void Dispose() { if (!done) cancel.Cancel(); }

        async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (cachePath != null && File.Exists(cachePath))
                {
                    data = File.ReadAllBytes(cachePath);
                    CheckCached(false);
                    return;
                }
                await Fetch(postData, headers);
                if (cachePath != null && errorValue == null) CheckCached(true);
            }
            catch (OperationCanceledException) { errorValue = "aborted"; }
            catch (HttpRequestException ex) { errorValue = ex.InnerException != null ? ex.InnerException.Message : ex.Message; }
            catch (Exception ex) { errorValue = ex.Message; }
            finally
            {
                progressValue = 1f;
                done = true;
            }
        }

        /// <summary>A cached download must pass the CRC check (when crc is not 0) and be a bundle; a new one is then stored.</summary>
        void CheckCached(bool store)
        {
            if (crc != 0)
            {
                var actual = Crc32.Compute(data);
                if (actual != crc) { errorValue = AssetBundle.CrcMismatch(crc, actual, urlValue); return; }
            }
            if (!AssetBundle.IsBundleData(data)) { errorValue = AssetBundle.NotABundle(urlValue); return; }
            if (!store) return;
            Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
            var tmp = cachePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllBytes(tmp, data);
            File.Move(tmp, cachePath, true);
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            var uri = new Uri(urlValue);
            if (uri.IsFile)
            {
                var path = uri.LocalPath;
                if (!File.Exists(path)) { errorValue = "Couldn't open file " + path; return; }
                data = await File.ReadAllBytesAsync(path, cancel.Token);
                return;
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) { errorValue = "Unsupported protocol"; return; }
            if (!uri.IsLoopback) { errorValue = "Cannot resolve destination host"; return; }

            using (var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
            {
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    var hs = new Dictionary<string, string>();
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    hs["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    headersValue = hs;
                    var total = response.Content.Headers.ContentLength;
                    var ms = new MemoryStream();
                    using (var stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        var buf = new byte[81920];
                        int n;
                        while ((n = await stream.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                        {
                            ms.Write(buf, 0, n);
                            if (total > 0) progressValue = Math.Min(0.99f, (float)ms.Length / total.Value);
                        }
                    }
                    data = ms.ToArray();
                    if ((int)response.StatusCode >= 400) errorValue = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }
    }
}
