using System;
using System.Collections.Generic;
using UnityEngine;

namespace LANVETIA.AssetBundle
{
    /// <summary>
    /// Download of one bundle through the cache, keyed by its manifest hash and checked against its
    /// CRC. The manager starts it with Load, steps it with Update each frame, and restarts a failed
    /// one with Retry. It is done once its bundle and every dependency are loaded.
    /// </summary>
    public class AssetBundleLoadRequest : IDisposable
    {
        private WWW www;
        private UnityEngine.AssetBundle loadedAssetBundle;
        private List<AssetBundleLoadRequest> dependencies = new List<AssetBundleLoadRequest>();
        private float remainTimeoutSeconds;
        private float lastProgress;

        /// <summary>The full URL of the bundle, which is also its cache key.</summary>
        public string assetBundleName { get; private set; }
        /// <summary>The bundle name as the manifest lists it.</summary>
        public string baseAssetBundleName { get; private set; }
        public Hash128 hash { get; private set; }
        public long size { get; private set; }
        public uint crc { get; private set; }

        /// <summary>Number of extra requests that share this one; see the manager's remove logic.</summary>
        public int referencedCount;

        /// <summary>Null until the download fails; "timeout" when no progress was seen for the timeout.</summary>
        public string error { get; private set; }

        public AssetBundleLoadRequest(string assetBundleFullPath, string assetBundleName, Hash128 hash, long size, uint crc)
        {
            this.assetBundleName = assetBundleFullPath;
            this.baseAssetBundleName = assetBundleName;
            this.hash = hash;
            this.size = size;
            this.crc = crc;
        }

        public UnityEngine.AssetBundle assetBundle { get { return loadedAssetBundle; } }

        public bool isError { get { return !string.IsNullOrEmpty(error); } }

        public bool isDone
        {
            get
            {
                if (loadedAssetBundle == null)
                    return false;
                foreach (var dependency in dependencies)
                {
                    if (!dependency.isDone)
                        return false;
                }
                return true;
            }
        }

        public float progress
        {
            get
            {
                if (loadedAssetBundle != null)
                    return 1f;
                return www != null ? www.progress : 0f;
            }
        }

        public void SetDependencies(List<AssetBundleLoadRequest> dependencies)
        {
            this.dependencies = dependencies ?? new List<AssetBundleLoadRequest>();
        }

        public void Load()
        {
            if (loadedAssetBundle != null || www != null)
                return;
            error = null;
            remainTimeoutSeconds = AssetBundleManager.GetTimeoutSeconds();
            lastProgress = -1f;
            www = WWW.LoadFromCacheOrDownload(assetBundleName, hash, crc);
        }

        public void Update()
        {
            if (www == null)
                return;
            // As in the manager's initialization, the timeout counts time without progress.
            remainTimeoutSeconds -= Time.deltaTime;
            if (lastProgress != www.progress)
            {
                remainTimeoutSeconds = AssetBundleManager.GetTimeoutSeconds();
                lastProgress = www.progress;
            }
            if (www.isDone)
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    string errorCode;
                    if (!AssetBundleManager.TryGetErrorCodeByWWWResponse(www.responseHeaders, out errorCode))
                    {
                        errorCode = "invalid error code";
                    }
                    error = errorCode + ":" + www.error;
                }
                else
                {
                    loadedAssetBundle = www.assetBundle;
                    if (loadedAssetBundle == null)
                        error = "invalid asset bundle:" + assetBundleName;
                }
                www.Dispose();
                www = null;
            }
            else if (remainTimeoutSeconds < 0f)
            {
                error = "timeout";
                www.Dispose();
                www = null;
            }
        }

        public void Retry()
        {
            if (www != null)
            {
                www.Dispose();
                www = null;
            }
            Load();
        }

        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : UnityEngine.Object
        {
            return loadedAssetBundle.LoadAssetAsync<T>(assetName);
        }

        public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string assetName) where T : UnityEngine.Object
        {
            return loadedAssetBundle.LoadAssetWithSubAssetsAsync<T>(assetName);
        }

        /// <summary>Stops a running download and releases the bundle; objects already loaded from it stay.</summary>
        public void Dispose()
        {
            if (www != null)
            {
                www.Dispose();
                www = null;
            }
            if (loadedAssetBundle != null)
            {
                loadedAssetBundle.Unload(false);
                loadedAssetBundle = null;
            }
        }
    }
}
