using System.Collections.Generic;
using System.IO;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Ville;
using LANVETIA.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The bundle manager over the CDN folder the server stand-in serves.</summary>
    public class AssetBundleDownloadTests : ServerTest
    {
        const string Bundle = AssetLoader.SHADER_BUNDLE_NAME;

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

        [Fact]
        public void AFailedBundleWhoseRequestIsDropped_IsNotLeftForRetry()
        {
            var manager = new GameObject("Asset Bundle Manager").AddComponent<AssetBundleManager>();
            AssetBundleLoadRequest failed = null;
            manager.SetErrorCallback(r => failed = r);
            manager.StartCoroutine(manager.Initialize(Server.BaseUrl + "/cdn/1_0/android/AssetBundles", "AssetBundles", null, 20f, 3));
            Assert.True(RunUntil(() => manager.ready), manager.initError);

            // The connection is lost during the download, then the screen that asked for the bundle lets it go.
            Server.Stop();
            var request = new AssetLoadRequest<UnityEngine.Object>(Bundle, null);
            manager.AddRequest(request);
            Assert.True(RunUntil(() => failed != null));
            manager.RemoveRequest(request);

            // The bundle's request went with it, so Retry has nothing left to load again.
            Assert.False(manager.HasErrorRequest());
        }
    }

    /// <summary>The start-up's master load: AssetLoader over the CDN that meta/all names, then MasterManager.</summary>
    public class AssetMasterLoadTests : ServerTest
    {
        [Fact]
        public void MasterLoadFillsTheTablesFromTheShippedBundle()
        {
            LoadMaster();

            Assert.False(string.IsNullOrEmpty(MasterManager.hash));
            Assert.Equal("Weapon A", MasterWeapon.Get(2000001).name);
            Assert.Equal(2000001, MasterObject.Get(1000001).masterWeaponId);
            Assert.Equal(11001, MasterStoryEpisode.Get(110001).masterStoryChapterId);
        }
    }

    /// <summary>The full download over the shipped catalogue, up to the loading screen it opens (a prefab: art, not shipped).</summary>
    public class AssetFullDownloadTests : ServerTest
    {
        [Fact]
        public void FullDownloadListsTheUncachedCatalogueThenStopsAtItsMissingLoadingScreen()
        {
            var loader = LoadMaster();
            AssetInfoMaster.SharedInstance().Init();
            var all = AllAssetLoader.SharedInstance();
            bool? complete = null;
            all.onFinish = ok => complete = ok;

            all.CreateLoadingAssetBundleNameList();
            // The 15 catalogued bundles less the master (cached by the start-up load) and the sound (sound is on): 12 of 14 bytes
            // and a story skit of 339.
            Assert.Equal(13, all.GetLoadingCount());
            Assert.Equal(12UL * 14 + 339, all.GetLoadingSize());

            // Load opens the "loading" view first; its prefab is art, so Instantiate throws as Unity's does,
            // and the download never starts: nothing more is fetched and onFinish is never called.
            Assert.Throws<System.ArgumentException>(() => all.Load());
            RunUntil(() => complete.HasValue, 300);
            Assert.Null(complete);
            Assert.False(loader.IsAssetBundleCached(AssetLoader.SHADER_BUNDLE_NAME));
        }
    }

    /// <summary>The mesh and texture cache that the map models and the viewer share, by the names their loads give.</summary>
    public class AssetMeshCacheTests : EngineTest
    {
        [Fact]
        public void ClearingMeshSources_ReleasesTheTextureUnderTheArchivePathItWasLoadedBy()
        {
            var cache = FTMeshResourceCache.SharedInstance();
            // A group archive is loaded, and cached, under its rewritten path.
            var archive = "arc/" + ClientCapability.ArchiveType() + "/chara_001";
            cache.LoadTextures(archive + "/texture", "texture", archive, 0, (name, cacheName, path) => null, material => { });
            var sources = new Dictionary<string, List<FTMesh.MeshSource>> {
                { "chara_001", new List<FTMesh.MeshSource> { new FTMesh.MeshSource("Noraneco/group/chara_001", "mesh_001") } }
            };

            FTMesh.ClearTextureAndMesh(sources);
            Material left;
            bool cached = cache.TryGetCachedTexture(archive + "/texture", out left);
            cache.UnloadAll();
            cache.Destroy();
            Assert.False(cached);
        }
    }
}
