using System.IO;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using LANVETIA.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The bundle manager over the CDN folder the server stand-in serves.</summary>
    public class AssetBundleDownloadTests : ServerTest
    {
        const string Bundle = "dependencies/shader.unity3d";

        [Fact]
        public void ChangedBundleFailsItsCrcCheckAndRetryLoadsItOnceRestored()
        {
            // A private copy of the CDN folder, so that one of its bundles can be changed.
            var cdn = Path.Combine(Application.DataFolder, "cdn");
            foreach (var file in Directory.GetFiles(Server.CdnFolder, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(cdn, Path.GetRelativePath(Server.CdnFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Server.CdnFolder = cdn;

            var manager = new GameObject("Asset Bundle Manager").AddComponent<AssetBundleManager>();
            AssetBundleLoadRequest failed = null;
            manager.SetErrorCallback(r => failed = r);
            manager.StartCoroutine(manager.Initialize(Server.BaseUrl + "/cdn/1_0/android/AssetBundles", "AssetBundles", null, 20f, 3));
            Assert.True(RunUntil(() => manager.ready), manager.initError);

            var bundleFile = Path.Combine(cdn, "1_0", "android", "AssetBundles", Bundle);
            var original = File.ReadAllBytes(bundleFile);
            File.AppendAllText(bundleFile, " ");
            var request = new AssetLoadRequest<UnityEngine.Object>(Bundle, null);
            manager.AddRequest(request);

            Assert.True(RunUntil(() => failed != null));
            Assert.Equal(Bundle, failed.baseAssetBundleName);
            Assert.Contains("CRC", failed.error);
            Assert.True(manager.HasErrorRequest());
            Assert.False(request.ready);
            Assert.False(manager.IsAssetBundleCached(Bundle));

            File.WriteAllBytes(bundleFile, original);
            manager.Retry();
            Assert.True(RunUntil(() => request.ready));
            Assert.False(manager.HasErrorRequest());
            Assert.True(manager.IsAssetBundleCached(Bundle));
        }
    }
}
