using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LANVETIA.AssetBundle
{
    public class AssetBundleManager : MonoBehaviour
    {
        #region AB同時ダウンロード制限

        /// <summary>
        /// The size limit is compared against estimated sizes taken from the info file, not against
        /// measured transfers.
        /// </summary>
        private static long loadRequestMaxSize = 10 * 1024 * 1024; // 10MB
        private static int loadRequestMaxCount = 35; //最大ダウンロード件数
        private long downLoadingAssetbundleRequestSize;

        public static long GetLoadRequestMaxSize()
        {
            return loadRequestMaxSize;
        }

        public static void SetLoadRequestMaxSize(long size)
        {
            loadRequestMaxSize = size;
        }

        public static int GetLoadRequestMaxCount()
        {
            return loadRequestMaxCount;
        }

        public static void SetLoadRequestMaxCount(int count)
        {
            loadRequestMaxCount = count;
        }
        //AB同時ダウンロード制限 ここまで

        #endregion

        #region AB共通

        #region タイムアウト処理

        //ダウンロードタイムアウトに対するリトライ回数
        private static float timeoutSeconds = 20f;
        private static int timeoutRetryLimit = 3;

        public static float GetTimeoutSeconds()
        {
            return timeoutSeconds;
        }

        public static void SetTimeoutSeconds(float sec)
        {
            timeoutSeconds = sec;
        }

        public static int GetTimeoutRetryLimit()
        {
            return timeoutRetryLimit;
        }

        public static void SetTimeoutRetryLimit(int limit)
        {
            timeoutRetryLimit = limit;
        }

        #endregion

        #region その他の定数.errorコード

        // 自動生成しないasset bundle
        private static readonly List<string> noCrcBundles = new List<string> { "assetbundlesinfo.unity3d" };
        #endregion

        #region バリアント

        private string[] variants;
        #endregion

        #endregion

        #region バンドルInitialize周り

        private WWW initWWW = null;//Asset Bundle 初始化下载
        private AssetBundleRequest initAsyncLoadRequest = null;//Asset Bundle 初始化LoadAsset的异步请求
        private IEnumerator initAssetBundleLoader = null;//初始化的加载协程

        #endregion

        #region リクエスト管理

        private Dictionary<string, AssetBundleLoadRequest> assetBundleLoadRequestMap = new Dictionary<string, AssetBundleLoadRequest>();
        private List<AssetBundleLoadRequest> waitingAssetBundleLoadRequests = new List<AssetBundleLoadRequest>();
        private HashSet<AssetBundleLoadRequest> loadingAssetBundleLoadRequests = new HashSet<AssetBundleLoadRequest>();
        private HashSet<AssetBundleLoadRequest> downLoadingAssetBundleLoadRequests = new HashSet<AssetBundleLoadRequest>();
        private HashSet<IAssetLoadRequest> assetLoadRequestSet = new HashSet<IAssetLoadRequest>();
        private Dictionary<string, AssetBundleInfoCollection.Info> assetBundleInfoMap = new Dictionary<string, AssetBundleInfoCollection.Info>();
        private Dictionary<string, int> cachedBundleInfos = new Dictionary<string, int>();
        private HashSet<AssetBundleLoadRequest> errorBundleRequests = new HashSet<AssetBundleLoadRequest>();

        #endregion

        public AssetBundleManager()
        {
        }

        public bool ready { get; private set; } //初始化是否成功

        public bool disableCrc //设置是否进行crc检测
        {
            get;
            set;
        }

        public string baseUrl { get; private set; } //AB获取根目录

        public AssetBundleManifest manifest { get; private set; } //AB包信息

        public float initProgress { get; private set; } //初始化进度
        public AssetBundleInfoCollection assetBundleInfoCollection {
            get;
            private set;
        } //目标包信息

        public string initError { get; private set; } //初始化报错信息

        //设置错误回调
        private Action<AssetBundleLoadRequest> OnError = null;

        public void SetErrorCallback(Action<AssetBundleLoadRequest> callback)
        {
            OnError = callback;
        }

        /// <summary>
        /// Must complete with ready true before AddRequest accepts anything. The timeout settings
        /// passed here overwrite the static ones for every manager.
        /// </summary>
        public IEnumerator Initialize(string baseUrl, string manifestFile, string[] variants, float timeoutSec, int timeoutRetryLimit)
        {
            initProgress = 0;
            initError = null;
            this.baseUrl = baseUrl;
            // Every bundle URL is built by appending a name to baseUrl, so it must end with a
            // slash.
            if (!this.baseUrl.EndsWith("/"))
            {
                this.baseUrl = this.baseUrl + "/";
            }
            this.variants = variants;

            SetTimeoutSeconds(timeoutSec);
            SetTimeoutRetryLimit(timeoutRetryLimit);

            //等待缓存初始化完成
            while (!Caching.ready)
                yield return null;

            // 加载AssetBundle，里面的AssetBundleManifest包含各个AssetBundle的依赖信息
            initAssetBundleLoader = LoadAssetBundles(manifestFile);
            yield return StartCoroutine(initAssetBundleLoader);
            initAssetBundleLoader = null;

            // initError set by a step stops the sequence, and ready stays false.
            if (!string.IsNullOrEmpty(initError))
                yield break;
            initAssetBundleLoader = LoadAssetBundlesInfo(manifestFile, @"Info");
            yield return StartCoroutine(initAssetBundleLoader);
            initAssetBundleLoader = null;

            if (!string.IsNullOrEmpty(initError))
                yield break;
            // A missing info collection is not fatal. Sizes and CRCs then all read as 0, so no
            // size limit holds back any download and no CRC check is done.
            if (assetBundleInfoCollection == null)
            {
                Debug.LogWarning("no asset bundle info file");
            }
            else
            {
                foreach (AssetBundleInfoCollection.Info bundleInfo in assetBundleInfoCollection.assetBundles)
                {
                    assetBundleInfoMap[bundleInfo.assetBundleName] = bundleInfo;
                }
            }
            initProgress = 1;
            ready = true;
        }

        private IEnumerator LoadAssetBundles(string manifestFile)
        {
            string manifestUrl = baseUrl + manifestFile;
            initWWW = null;
            initAsyncLoadRequest = null;
            string errorMessage = null;
            bool isSuccess = false;

            {
                int remainRetryCount = GetTimeoutRetryLimit();
                // The loop runs while the count is at or above zero, so a limit of 3 allows 4
                // attempts in total.
                while (remainRetryCount >= 0)
                {
                    initWWW = new WWW(manifestUrl);
                    float remainTimeoutSeconds = GetTimeoutSeconds();
                    float wwwProgress = -1f;
                    bool isLoop = true;
                    while (isLoop)
                    {
                        // The timeout counts time with no progress change, not total time. Any
                        // change in progress resets it, so a slow but moving download never times
                        // out.
                        remainTimeoutSeconds -= Time.deltaTime;
                        if (wwwProgress != initWWW.progress)
                        {
                            remainTimeoutSeconds = GetTimeoutSeconds();
                        }
                        wwwProgress = initWWW.progress;
                        // Initialization is split into thirds: manifest 0 to 0.33, info manifest
                        // 0.33 to 0.66, info bundle 0.66 to 0.99.
                        initProgress = wwwProgress / 3f;
                        if (initWWW.isDone == true)
                        {
                            if (!string.IsNullOrEmpty(initWWW.error))
                            {
                                string errorCode;
                                if (!TryGetErrorCodeByWWWResponse(initWWW.responseHeaders, out errorCode))
                                {
                                    errorCode = "invalid error code";
                                }
                                errorMessage = errorCode + ":" + initWWW.error;
                            }
                            else
                            {
                                errorMessage = null;
                                isSuccess = true;
                            }
                            isLoop = false;
                        }
                        else if (remainTimeoutSeconds < 0f)
                        {
                            errorMessage = "timeout";
                            isLoop = false;
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                    if (isSuccess == true)
                        break;
                    initWWW.Dispose();
                    initWWW = null;
                    // Waits one frame before the next attempt. The disposed WWW is not reused.
                    yield return null;
                    --remainRetryCount;
                }
            }
            if (isSuccess == false)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    initError = errorMessage + ":" + manifestUrl;
                }
                else
                {
                    initError = "invalid error code:" + manifestUrl;
                }
                yield break;
            }
            string manifestAssetName = "AssetBundleManifest";
            // The bundle is unloaded below with false, so the loaded manifest object stays usable
            // after its bundle is released.
            initAsyncLoadRequest = initWWW.assetBundle.LoadAssetAsync<AssetBundleManifest>(manifestAssetName);

            while (initAsyncLoadRequest.isDone == false)
            {
                yield return null;
            }
            manifest = initAsyncLoadRequest.asset as AssetBundleManifest;
            initAsyncLoadRequest = null;

            initWWW.assetBundle.Unload(false);
            initWWW.Dispose();
            initWWW = null;
            initProgress = 0.33f;
        }

        #region InfoFile	

        public static string GetTarget()
        {
            return "android";
        }

        #endregion

        private IEnumerator LoadAssetBundlesInfo(string manifestFile, string suffix)
        {
            string baseUrl = this.baseUrl.Substring(0, this.baseUrl.Length - 1) + suffix + "/";
            string infoManifestUrl = baseUrl + manifestFile + suffix;
            initWWW = null;
            initAsyncLoadRequest = null;
            string errorMessage = null;
            bool isSuccess = false;
            {
                int remainRetryCount = GetTimeoutRetryLimit();
                while (remainRetryCount >= 0)
                {
                    initWWW = new WWW(infoManifestUrl);
                    float remainTimeoutSeconds = GetTimeoutSeconds();
                    float wwwProgress = -1f;
                    bool isLoop = true;
                    while (isLoop)
                    {
                        remainTimeoutSeconds -= Time.deltaTime;
                        if (wwwProgress != initWWW.progress)
                        {
                            remainTimeoutSeconds = GetTimeoutSeconds();
                        }
                        wwwProgress = initWWW.progress;
                        initProgress = wwwProgress / 3f + 0.33f;
                        if (initWWW.isDone == true)
                        {
                            if (!string.IsNullOrEmpty(initWWW.error))
                            {
                                string errorCode;
                                if (!TryGetErrorCodeByWWWResponse(initWWW.responseHeaders, out errorCode))
                                {
                                    errorCode = "invalid error code";
                                }
                                errorMessage = errorCode + ":" + initWWW.error;
                            }
                            else
                            {
                                errorMessage = null;
                                isSuccess = true;
                            }
                            isLoop = false;
                        }
                        else if (remainTimeoutSeconds < 0f)
                        {
                            errorMessage = "timeout";
                            isLoop = false;
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                    if (isSuccess == true)
                        break;
                    initWWW.Dispose();
                    initWWW = null;
                    yield return null;
                    --remainRetryCount;
                }
            }
            if (isSuccess == false)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    initError = errorMessage + ":" + infoManifestUrl;
                }
                else
                {
                    initError = "invalid error code:" + infoManifestUrl;
                }
                yield break;
            }
            initProgress = 0.66f;
            string manifestAssetName = "AssetBundleManifest";
            initAsyncLoadRequest = initWWW.assetBundle.LoadAssetAsync<AssetBundleManifest>(manifestAssetName);
            while (initAsyncLoadRequest.isDone == false)
            {
                yield return null;
            }
            AssetBundleManifest infoManifest = initAsyncLoadRequest.asset as AssetBundleManifest;
            initAsyncLoadRequest = null;

            initWWW.assetBundle.Unload(false);
            initWWW.Dispose();
            initWWW = null;
            string infoUrl = baseUrl + @"assetbundlesinfo.unity3d";
            errorMessage = null;
            isSuccess = false;
            {
                int remainRetryCount = GetTimeoutRetryLimit();
                while (remainRetryCount >= 0)
                {
                    // Loaded through the cache and keyed by the hash from the info manifest, so it
                    // is fetched again only when that hash changes. This needs Caching.ready,
                    // which Initialize waits for.
                    initWWW = WWW.LoadFromCacheOrDownload(infoUrl, infoManifest.GetAssetBundleHash("assetbundlesinfo.unity3d"), 0u);
                    float remainTimeoutSeconds = GetTimeoutSeconds();
                    float wwwProgress = -1f;
                    bool isLoop = true;
                    while (isLoop)
                    {
                        remainTimeoutSeconds -= Time.deltaTime;
                        if (wwwProgress != initWWW.progress)
                        {
                            remainTimeoutSeconds = GetTimeoutSeconds();
                        }
                        wwwProgress = initWWW.progress;
                        initProgress = wwwProgress / 3f + 0.66f;
                        if (initWWW.isDone == true)
                        {
                            if (!string.IsNullOrEmpty(initWWW.error))
                            {
                                string errorCode;
                                if (!TryGetErrorCodeByWWWResponse(initWWW.responseHeaders, out errorCode))
                                {
                                    errorCode = "invalid error code";
                                }
                                errorMessage = errorCode + ":" + initWWW.error;
                            }
                            else
                            {
                                errorMessage = null;
                                isSuccess = true;
                            }
                            isLoop = false;
                        }
                        else if (remainTimeoutSeconds < 0f)
                        {
                            errorMessage = "timeout";
                            isLoop = false;
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                    if (isSuccess == true)
                        break;
                    initWWW.Dispose();
                    initWWW = null;
                    yield return null;
                    --remainRetryCount;
                }
            }
            if (isSuccess == false)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    initError = errorMessage + ":" + infoUrl;
                }
                else
                {
                    initError = "invalid error code:" + infoUrl;
                }
                yield break;
            }
            // The asset name inside the info bundle is built from the platform target, for example
            // "android_info".
            string targetInfoName = GetTarget() + @"_info";
            initAsyncLoadRequest = initWWW.assetBundle.LoadAssetAsync<AssetBundleInfoCollection>(targetInfoName);
            while (initAsyncLoadRequest.isDone == false)
            {
                yield return null;
            }
            assetBundleInfoCollection = initAsyncLoadRequest.asset as AssetBundleInfoCollection;
            initAsyncLoadRequest = null;
            initWWW.assetBundle.Unload(false);
            initWWW.Dispose();
            initWWW = null;
            initProgress = 0.99f;
        }

        #region バリアント関連処理

        private string RemapVariantName(string assetBundleName)
        {
            string[] bundlesWithVariant = manifest.GetAllAssetBundlesWithVariant();

            // If the asset bundle doesn't have variant, simply return.
            if (Array.IndexOf(bundlesWithVariant, assetBundleName) < 0)
            {
                return assetBundleName;
            }

            // Names are split as "base.variant", and only the first two parts are compared.
            string[] split = assetBundleName.Split('.');

            int bestFit = int.MaxValue;
            int bestFitIndex = -1;
            // Loop all the assetBundles with variant to find the best fit variant assetBundle.
            for (int i = 0; i < bundlesWithVariant.Length; i++)
            {
                string[] curSplit = bundlesWithVariant[i].Split('.');
                if (curSplit[0] != split[0])
                    continue;

                int found = Array.IndexOf(variants, curSplit[1]);
                // A lower index in variants wins. For example, with variants {"hd","sd"} and both
                // "ui.hd" and "ui.sd" present, "ui.hd" is chosen.
                if (found != -1 && found < bestFit)
                {
                    bestFit = found;
                    bestFitIndex = i;
                }
            }

            if (bestFitIndex != -1)
            {
                return bundlesWithVariant[bestFitIndex];
            }
            else
            {
                // If none of the configured variants exists, the name is kept as requested.
                return assetBundleName;
            }
        }

        #endregion

        #region バンドルLoad/Retry

        // Update is called once per frame
        public void Update()
        {
            // Order matters: queued requests start first, in-flight bundles then advance, and
            // asset requests then see bundle state from this same frame.
            UpdateAssetBundleLoadRequestQueue();
            UpdateAssetBundleLoadRequest();
            UpdateAssetLoadRequest();
        }

        /// <summary>
        /// AB包下载队列的逻辑
        /// </summary>
        private void UpdateAssetBundleLoadRequestQueue()
        {
            int waitingCount = waitingAssetBundleLoadRequests.Count;
            if (waitingCount <= 0)
                return;
            bool hasLimitedByMaxSize = false;
            bool hasLimitedByMaxCount = false;
            List<AssetBundleLoadRequest> beLoadedAssetBundleRequests = null;
            for (int i = 0; i < waitingCount; i++)
            {
                AssetBundleLoadRequest assetBundleRequest = waitingAssetBundleLoadRequests[i];

                // Loading and downloading requests share the one count limit, so cached bundles
                // also use up slots.
                int downLoadingCount = downLoadingAssetBundleLoadRequests.Count + loadingAssetBundleLoadRequests.Count;
                // When nothing is in flight the request starts whatever its size, so a bundle
                // larger than loadRequestMaxSize can still start on its own instead of waiting
                // forever.
                if (downLoadingCount > 0)
                {
                    // The count is read again on each pass because every request started below
                    // adds to one of the two sets.
                    if (downLoadingCount >= loadRequestMaxCount)
                        break;
                    // This is the same cache check AddLoadingRequest makes, so the size budget
                    // here matches the set the request ends up in.
                    bool isCached = IsAssetBundleCachedByFullPath(assetBundleRequest.assetBundleName, assetBundleRequest.hash);

                    // Only the first uncached request after something is in flight is tested
                    // against the size budget here. If it does not fit, the later branches still
                    // let cached requests through but skip every uncached one.
                    if (!hasLimitedByMaxSize)
                    {
                        if (!isCached)
                        {
                            hasLimitedByMaxSize = true;
                            // The sum counts only uncached bundles in flight. For example, 8MB
                            // downloading plus a 3MB request is more than the 10MB default, so the
                            // request is skipped this frame and stays queued.
                            if (downLoadingAssetbundleRequestSize + assetBundleRequest.size > loadRequestMaxSize)
                            {
                                hasLimitedByMaxCount = true;
                                continue;
                            }
                        }
                    }
                    else if (!hasLimitedByMaxCount)
                    {
                        // This branch runs only when the first uncached request fitted the budget.
                        // Each further uncached request is tested against the running total, and
                        // the first one that does not fit stops uncached starts for the rest of
                        // this frame.
                        if (!isCached && downLoadingAssetbundleRequestSize + assetBundleRequest.size > loadRequestMaxSize)
                        {
                            hasLimitedByMaxCount = true;
                            continue;
                        }
                    }
                    else if (!isCached)
                    {
                        continue;
                    }
                }
                // The list is built only when something starts, so frames where nothing can start
                // allocate nothing.
                if (beLoadedAssetBundleRequests == null)
                    beLoadedAssetBundleRequests = new List<AssetBundleLoadRequest>();
                beLoadedAssetBundleRequests.Add(assetBundleRequest);
                assetBundleRequest.Load();     //开始请求
                AddLoadingRequest(assetBundleRequest);
            }
            // Started requests are removed after the loop because removing them inside it would
            // shift the indexes the loop walks.
            if (beLoadedAssetBundleRequests != null)
            {
                for (int i = beLoadedAssetBundleRequests.Count - 1; i >= 0; i--)
                {
                    waitingAssetBundleLoadRequests.Remove(beLoadedAssetBundleRequests[i]);
                }
                beLoadedAssetBundleRequests = null;
            }
        }

        /// <summary>
        /// AB包请求
        /// </summary>
        private void UpdateAssetBundleLoadRequest()
        {
            if (loadingAssetBundleLoadRequests.Count <= 0 && downLoadingAssetBundleLoadRequests.Count <= 0)
                return;

            // Finished requests are collected first and removed after both loops, since removing
            // from a HashSet while iterating it throws.
            List<AssetBundleLoadRequest> doneAssetBundleRequests = new List<AssetBundleLoadRequest>();
            foreach (AssetBundleLoadRequest assetBundleRequest in downLoadingAssetBundleLoadRequests)
            {
                assetBundleRequest.Update();
                if (assetBundleRequest.isDone)
                {
                    doneAssetBundleRequests.Add(assetBundleRequest);
                }
                else if (assetBundleRequest.isError)
                {
                    // A failed request leaves the in-flight sets like a finished one, freeing its
                    // slot and size. It stays in the map and in errorBundleRequests until Retry.
                    errorBundleRequests.Add(assetBundleRequest);
                    if (OnError != null)
                        OnError(assetBundleRequest);
                    doneAssetBundleRequests.Add(assetBundleRequest);
                }
            }
            foreach (AssetBundleLoadRequest assetBundleRequest in loadingAssetBundleLoadRequests)
            {
                assetBundleRequest.Update();
                if (assetBundleRequest.isDone)
                {
                    doneAssetBundleRequests.Add(assetBundleRequest);
                }
                else if (assetBundleRequest.isError)
                {
                    errorBundleRequests.Add(assetBundleRequest);
                    if (OnError != null)
                        OnError(assetBundleRequest);
                    doneAssetBundleRequests.Add(assetBundleRequest);
                }
            }
            foreach (AssetBundleLoadRequest assetBundleRequest in doneAssetBundleRequests)
            {
                RemoveLoadingRequest(assetBundleRequest);
            }
        }

        /// <summary>
        /// 资源加载请求，完成后移除
        /// </summary>
        private void UpdateAssetLoadRequest()
        {
            if (assetLoadRequestSet.Count <= 0)
                return;
            List<IAssetLoadRequest> tempRequest = new List<IAssetLoadRequest>();
            foreach (IAssetLoadRequest str in assetLoadRequestSet)
            {
                str.Update();
                if (str.ready)
                    tempRequest.Add(str);
            }
            foreach (IAssetLoadRequest request in tempRequest)
            {
                RemoveRequest(request);
            }
        }

        //是否存在失败的bundle
        public bool HasErrorRequest()
        {
            return errorBundleRequests.Count > 0;
        }

        public bool HasWaitingAyncLoadRequest()
        {
            // Returns false while an async load is still pending, either the init load or any
            // asset request in WaitAsyncLoad, and true once none is.
            if (initAsyncLoadRequest != null && initAsyncLoadRequest.isDone == false)
                return false;

            foreach (IAssetLoadRequest request in assetLoadRequestSet)
            {
                if (request.state == AssetLoadRequestState.WaitAsyncLoad)
                    return false;
            }
            return true;
        }

        //清除初始化和下载请求
        public void Reset()
        {
            if (initAssetBundleLoader != null)
            {
                StopCoroutine(initAssetBundleLoader);
                initAssetBundleLoader = null;
            }
            if (initWWW != null)
            {
                // The bundle is read only after a successful finish, since there is nothing to
                // unload from a failed or running download.
                if (initWWW.isDone == true && string.IsNullOrEmpty(initWWW.error) && initWWW.assetBundle != null)
                {
                    initWWW.assetBundle.Unload(false);
                }
                initWWW.Dispose();
                initWWW = null;
            }
            initAsyncLoadRequest = null;
            //AssetBundle 缓存清除
            RemoveAllRequest();
        }

        /// <summary>
        /// 重新加载失败的ab
        /// </summary>
        public void Retry()
        {
            // Retried requests go straight to AddLoadingRequest and skip the waiting queue, so
            // they are not held back by the count or size limits.
            foreach (AssetBundleLoadRequest assetBundleRequest in errorBundleRequests)
            {
                if (loadingAssetBundleLoadRequests.Contains(assetBundleRequest) ||
                    downLoadingAssetBundleLoadRequests.Contains(assetBundleRequest))
                    continue;
                assetBundleRequest.Retry();
                AddLoadingRequest(assetBundleRequest);
            }
            // The set is cleared even for requests skipped above because they were still in
            // flight.
            errorBundleRequests.Clear();
        }
        #endregion

        #region AssetBundleLoadRequestをLoadingAssetBundleLoadRequestsに追加

        /// <summary>
        /// Requests made before initialization are dropped with a warning, not queued.
        /// </summary>
        public void AddRequest(IAssetLoadRequest request)
        {
            if (!this.ready)
            {
                Debug.LogWarning("AssetBundleManager was not initialized");
                return;
            }
            AddRequestInternal(request);
        }


        private void AddRequestInternal(IAssetLoadRequest request)
        {
            // The asset request is tracked before its bundle chain is queued, so progress and
            // removal see it at once.
            assetLoadRequestSet.Add(request);
            AssetBundleLoadRequest assetBundle = AddRequestInternalWithDependencies(request.assetBundleName);
            request.SetRequest(assetBundle);
        }

        /// <summary>
        /// GetAllDependencies returns the full chain, and each dependency is expanded again here. A
        /// bundle reached by several paths therefore gets one reference per path.
        /// RemoveRequestInternalWithDependencies walks the same tree, so the counts balance only
        /// while the manifest stays the same between add and remove.
        /// </summary>
        private AssetBundleLoadRequest AddRequestInternalWithDependencies(string assetBundleName)
        {
            string[] dependencies = manifest.GetAllDependencies(assetBundleName);
            List<AssetBundleLoadRequest> dependencyAssetBundles = new List<AssetBundleLoadRequest>();
            if (dependencies.Length > 0)
            {
                for (int i = dependencies.Length - 1; i >= 0; i--)
                {
                    dependencyAssetBundles.Add(AddRequestInternalWithDependencies(dependencies[i]));
                }
            }
            AssetBundleLoadRequest assetBundle = AddRequestInternal(assetBundleName);
            assetBundle.SetDependencies(dependencyAssetBundles);
            return assetBundle;
        }

        private AssetBundleLoadRequest AddRequestInternal(string assetBundleName)
        {
            // Adds and removes both remap the name, so they hit the same map key as long as the
            // variants list is the same.
            assetBundleName = RemapVariantName(assetBundleName);
            AssetBundleLoadRequest assetBundleLoadRequest;
            if (assetBundleLoadRequestMap.TryGetValue(assetBundleName, out assetBundleLoadRequest) == true)
            {
                // An existing request is shared. Only a newly created one goes on the waiting
                // queue, so a bundle is never queued twice.
                assetBundleLoadRequest.referencedCount++;
            }
            else
            {
                string assetBundleFullPath = baseUrl + assetBundleName;
                Hash128 hash = manifest.GetAssetBundleHash(assetBundleName);
                long size = GetSize(assetBundleName);
                uint crc = GetCrc(assetBundleName);
                // A crc of 0 tells Unity to skip the CRC check. GetCrc also returns 0 for bundles
                // with no info entry.
                if (disableCrc)
                    crc = 0;
                assetBundleLoadRequest = new AssetBundleLoadRequest(assetBundleFullPath, assetBundleName, hash, size, crc);
                assetBundleLoadRequestMap[assetBundleName] = assetBundleLoadRequest;
                waitingAssetBundleLoadRequests.Add(assetBundleLoadRequest);
                //下载列表

            }
            return assetBundleLoadRequest;
        }

        private uint GetCrc(string assetBundleName)
        {
            AssetBundleInfoCollection.Info bundleInfo;
            if (assetBundleInfoMap.TryGetValue(assetBundleName, out bundleInfo))
            {
                return bundleInfo.crc;
            }
            if (!noCrcBundles.Contains(assetBundleName))
                Debug.LogWarning("no info found for " + assetBundleName);
            return 0;
        }

        /// <summary>
        ///      获取AB包的预估大小
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <returns></returns>
        public long GetSize(string assetBundleName)
        {
            AssetBundleInfoCollection.Info bundleInfo;
            if (assetBundleInfoMap.TryGetValue(assetBundleName, out bundleInfo))
            {
                return bundleInfo.size;
            }
            // Unknown bundles count as size 0, so they never fill the download budget.
            return 0;
        }

        /// <summary>
        /// 给已经存在的AB包 增加引用计数
        /// </summary>
        /// <param name="bundleName"></param>
        public void AddCachedBundleName(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName))
                return;
            if (cachedBundleInfos.ContainsKey(bundleName))
            {
                cachedBundleInfos[bundleName]++;
            }
            else
            {
                // The first add stores 0, so the value is the number of adds minus one.
                // RemoveCachedBundleName drops the entry on the call that finds 0.
                cachedBundleInfos[bundleName] = 0;
            }
        }

        public void AddCachedBundleNames(string[] bundleNames)
        {
            if (bundleNames == null)
                return;
            for (int i = bundleNames.Length - 1; i >= 0; i--)
            {
                AddCachedBundleName(bundleNames[i]);
            }
        }
        public void AddCachedBundleNames(IEnumerable<string> bundleNames)
        {
            if (bundleNames == null)
                return;
            foreach (string bundleName in bundleNames)
            {
                AddCachedBundleName(bundleName);
            }
        }

        /// <summary>
        /// Returns true only on the call that removes the entry, that is the matching last remove.
        /// Unknown or empty names return false.
        /// </summary>
        public bool RemoveCachedBundleName(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName))
                return false;
            if (cachedBundleInfos.ContainsKey(bundleName))
            {
                if (cachedBundleInfos[bundleName] <= 0)
                {
                    cachedBundleInfos.Remove(bundleName);
                    return true;
                }
                cachedBundleInfos[bundleName]--;
                return false;
            }
            return false;
        }

        public void RemoveCachedBundleNames(string[] bundleNames)
        {
            if (bundleNames == null)
                return;
            for (int i = bundleNames.Length - 1; i >= 0; i--)
            {
                RemoveCachedBundleName(bundleNames[i]);
            }
        }

        public void RemoveCachedBundleNames(IEnumerable<string> bundleNames)
        {
            if (bundleNames == null)
                return;
            foreach (string bundleName in bundleNames)
            {
                RemoveCachedBundleName(bundleName);
            }
        }

        public void RemoveCachedBundleNameAndRequest(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName))
                return;
            // The request reference is released only when the last pin goes, so pinning a name
            // several times needs as many removes before the bundle can be freed.
            if (RemoveCachedBundleName(bundleName))
            {
                RemoveRequestInternal(bundleName);
            }
        }

        public void RemoveCachedBundleNamesAndRequests(string[] bundleNames)
        {
            if (bundleNames == null)
                return;
            for (int i = bundleNames.Length - 1; i >= 0; i--)
            {
                RemoveCachedBundleNameAndRequest(bundleNames[i]);
            }
        }

        public void RemoveCachedBundleNamesAndRequests(IEnumerable<string> bundleNames)
        {
            if (bundleNames == null)
                return;
            foreach (string bundleName in bundleNames)
            {
                RemoveCachedBundleNameAndRequest(bundleName);
            }
        }

        public void RemoveAllCachedBundleNames()
        {
            cachedBundleInfos.Clear();
        }

        public void RemoveAllRequest()
        {
            RemoveAllCachedBundleNames();
            assetLoadRequestSet.Clear();
            waitingAssetBundleLoadRequests.Clear();
            loadingAssetBundleLoadRequests.Clear();
            downLoadingAssetBundleLoadRequests.Clear();
            downLoadingAssetbundleRequestSize = 0;
            errorBundleRequests.Clear();
            foreach (KeyValuePair<string, AssetBundleLoadRequest> pair in assetBundleLoadRequestMap)
            {
                pair.Value.Dispose();
            }
            assetBundleLoadRequestMap.Clear();
        }

        #endregion

        #region 清除AssetBundleLoadRequest

        public enum AssetLoadRequestState
        {
            Idle,
            WaitDownLoad,
            WaitAsyncLoad,
            Ready,
        }

        public bool IsWaittingAsyncLoad(IAssetLoadRequest request)
        {
            return request.state == AssetLoadRequestState.WaitAsyncLoad;
        }

        public void RemoveRequest(IAssetLoadRequest request)
        {
            if (assetLoadRequestSet.Contains(request) == false)
                return;
            assetLoadRequestSet.Remove(request);
            // Runs only if the request is still tracked, so calling it twice releases the bundles
            // once. UpdateAssetLoadRequest already calls it when a request becomes ready.
            RemoveRequestInternalWithDependencies(request.assetBundleName);
        }

        private void RemoveRequestInternalWithDependencies(string assetBundleName)
        {
            string[] dependencies = manifest.GetAllDependencies(assetBundleName);
            if (dependencies.Length > 0)
            {
                for (int i = dependencies.Length - 1; i >= 0; i--)
                {
                    RemoveRequestInternalWithDependencies(dependencies[i]);
                }
            }
            RemoveRequestInternal(assetBundleName);
        }

        private void RemoveRequestInternal(string assetBundleName)
        {
            assetBundleName = RemapVariantName(assetBundleName);
            AssetBundleLoadRequest assetBundleLoadRequest;
            if (assetBundleLoadRequestMap.TryGetValue(assetBundleName, out assetBundleLoadRequest) == true)
            {
                // Each remove takes one off the count. The call that finds the count already at or
                // below zero disposes the request, unless the name is pinned in cachedBundleInfos.
                if (assetBundleLoadRequest.referencedCount <= 0)
                {
                    // A pinned bundle keeps its request and loaded data even after its last
                    // reference is gone.
                    if (!cachedBundleInfos.ContainsKey(assetBundleName))
                    {
                        if (waitingAssetBundleLoadRequests.Contains(assetBundleLoadRequest))
                        {
                            waitingAssetBundleLoadRequests.Remove(assetBundleLoadRequest);
                        }
                        RemoveLoadingRequest(assetBundleLoadRequest);
                        errorBundleRequests.Remove(assetBundleLoadRequest);
                        assetBundleLoadRequestMap.Remove(assetBundleName);
                        assetBundleLoadRequest.Dispose();
                    }
                }
                else
                {
                    assetBundleLoadRequest.referencedCount--;
                }
            }
        }

        private void AddLoadingRequest(AssetBundleLoadRequest assetBundleLoadRequest)
        {
            if (!loadingAssetBundleLoadRequests.Contains(assetBundleLoadRequest) &&
                !downLoadingAssetBundleLoadRequests.Contains(assetBundleLoadRequest))
            {
                // A cached bundle goes to the loading set and is left out of the download size
                // budget.
                if (IsAssetBundleCachedByFullPath(assetBundleLoadRequest.assetBundleName, assetBundleLoadRequest.hash))
                {
                    loadingAssetBundleLoadRequests.Add(assetBundleLoadRequest);
                }
                else
                {
                    downLoadingAssetBundleLoadRequests.Add(assetBundleLoadRequest);
                    // The size counts only uncached requests, and RemoveLoadingRequest subtracts
                    // it only from the same set, so the running total stays balanced.
                    downLoadingAssetbundleRequestSize += assetBundleLoadRequest.size;
                }
            }
        }

        private void RemoveLoadingRequest(AssetBundleLoadRequest assetBundleLoadRequest)
        {
            if (downLoadingAssetBundleLoadRequests.Contains(assetBundleLoadRequest))
            {
                downLoadingAssetbundleRequestSize -= assetBundleLoadRequest.size;
                downLoadingAssetBundleLoadRequests.Remove(assetBundleLoadRequest);
            }
            if (loadingAssetBundleLoadRequests.Contains(assetBundleLoadRequest))
            {
                loadingAssetBundleLoadRequests.Remove(assetBundleLoadRequest);
            }
        }

        #endregion

        #region LoadedAssetBundleと進捗の取得

        public bool IsDownLoading()
        {
            return downLoadingAssetBundleLoadRequests.Count != 0 ||
                loadingAssetBundleLoadRequests.Count != 0 ||
                    waitingAssetBundleLoadRequests.Count != 0;
        }

        /// <summary>
        /// 获取所有未下载完成的 预估size
        /// </summary>
        /// <returns></returns>
        public long GetAllDownLoadingSize()
        {
            if (downLoadingAssetBundleLoadRequests.Count == 0 &&
               loadingAssetBundleLoadRequests.Count == 0 &&
                waitingAssetBundleLoadRequests.Count == 0
                )
                return 0;
            long size = 0;
            foreach (AssetBundleLoadRequest request in downLoadingAssetBundleLoadRequests)
            {
                size += request.size;
            }
            foreach (AssetBundleLoadRequest request in loadingAssetBundleLoadRequests)
            {
                size += request.size;
            }
            foreach (AssetBundleLoadRequest request in waitingAssetBundleLoadRequests)
            {
                size += request.size;
            }
            return size;
        }

        /// <summary>
        ///      获取所有未下载完的 AB名称
        /// </summary>
        /// <param name="bundleNames"></param>
        /// <returns></returns>
        public bool TryGetDownloadingAssetBundleNames(out List<string> bundleNames)
        {
            bundleNames = null;
            if (downLoadingAssetBundleLoadRequests.Count == 0 &&
           loadingAssetBundleLoadRequests.Count == 0 &&
            waitingAssetBundleLoadRequests.Count == 0
            )
                return false;
            bundleNames = new List<string>();
            foreach (AssetBundleLoadRequest request in downLoadingAssetBundleLoadRequests)
            {
                // Reports the name recorded on each request. The same name never appears twice
                // because the map keeps one request per bundle.
                bundleNames.Add(request.baseAssetBundleName);
            }
            foreach (AssetBundleLoadRequest request in loadingAssetBundleLoadRequests)
            {
                bundleNames.Add(request.baseAssetBundleName);
            }
            foreach (AssetBundleLoadRequest request in waitingAssetBundleLoadRequests)
            {
                bundleNames.Add(request.baseAssetBundleName);
            }
            return true;
        }

        /// <summary>
        ///      获取某个AB包的下载进度
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public bool TryGetProgress(string assetBundleName, out float progress)
        {
            progress = 0;
            AssetBundleLoadRequest assetBundleRequest;
            // Looks up the remapped key, so pass the variant name that was actually chosen.
            if (assetBundleLoadRequestMap.TryGetValue(assetBundleName, out assetBundleRequest) == false)
                return false;
            progress = assetBundleRequest.progress;
            return true;
        }

        public int numLoadingRequests { get { return this.assetLoadRequestSet.Count; } }

        //progressLast pipeline 进度
        public float progress
        {
            get
            {
                // Returns 0 with no requests, not 1, so an empty manager does not read as
                // finished.
                if (numLoadingRequests == 0)
                    return 0;
                float allProgress = 0f;
                foreach (var request in assetLoadRequestSet)
                {
                    allProgress += request.progress;
                }
                // This is a plain average per request, not weighted by bundle size.
                return allProgress / (float)numLoadingRequests;
            }
        }

        #endregion

        #region Overrideが必要な機能のラッパー

        public void LoadLevel(string bundleName, string levelName)
        {
            SceneManager.LoadScene(levelName);
        }

        public void LoadLevelAdditive(string bundleName, string levelName)
        {
            SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
        }

        public IEnumerator LoadLevelAdditiveAsync(string bundleName, string levelName)
        {
            yield return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
        }

        #endregion

        #region utility

        public static bool TryGetErrorCodeByWWWResponse(Dictionary<string, string> response, out string errorCode)
        {
            errorCode = null;
            string status;
            if (response != null &&
                response.Count > 0 &&
                response.TryGetValue("STATUS", out status))
            {
                string[] statuses = status.Split(' ');
                if (statuses.Length >= 2)
                {
                    // The code is the second word of the status line, with a trailing space. For
                    // example, "HTTP/1.1 404 Not Found" gives "404 ", so the error reads "404 :"
                    // followed by the WWW error.
                    errorCode = statuses[1] + " ";
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false before the manifest is loaded instead of throwing.
        /// </summary>
        public bool IsAssetBundleCached(string assetBundleName)
        {
            if (manifest == null)
                return false;
            return IsAssetBundleCached(assetBundleName, manifest.GetAssetBundleHash(assetBundleName));
        }

        public bool IsAssetBundleCached(string assetBundleName, Hash128 hash)
        {
            return Caching.IsVersionCached(baseUrl + assetBundleName, hash);
        }

        public bool IsAssetBundleCachedByFullPath(string assetBundlePath, Hash128 hash)
        {
            return Caching.IsVersionCached(assetBundlePath, hash);
        }

        #endregion
    }
}
