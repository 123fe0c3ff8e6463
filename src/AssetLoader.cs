/*
 * Wraps an AssetBundleManager child component as a singleton. It indexes the bundle catalogue,
 * turns bundle names into per-asset load requests keyed by "bundle/asset/subasset" strings, and
 * reports when every tracked request is ready. Init must run first: its coroutine builds the CDN
 * path, initialises the manager, fills the info and sub-asset dictionaries, enables loading and
 * queues the master bundle. Update then polls the requests each frame, retries timed-out bundles
 * and raises error popups. Startup loading walks shader, download-only, battle UI, preload and
 * asset-info bundles in size-limited batches, waiting on the shared allAssetsReady flag between
 * steps, while keep/release helpers, prefix and dependency sets and cachingSpan counters decide
 * how long bundles and requests stay held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LANVETIA.AssetBundle;
using Object = UnityEngine.Object;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Derives from SingletonMonoBehaviour, so static members go through Instance; most static
    /// helpers dereference Instance directly and therefore need the component to exist already.
    /// </summary>
    public class AssetLoader : SingletonMonoBehaviour<AssetLoader>
    {
        /// <summary>
        /// Pairs a bundle-manager request with this loader's bookkeeping: type is the bitwise OR of
        /// every AssetType flag asked for the same key, and cachingSpan counts how many Clear or
        /// Unload passes the entry survives before it is removed.
        /// </summary>
        public class LoadRequest
        {
            public int type;
            public int cachingSpan;
            public IAssetLoadRequest request;
        }

        /// <summary>
        /// Values are powers of two so they can be OR-ed into LoadRequest.type; None (0) marks a
        /// request that any Clear call may drop, and Always shields a request from Clear with other
        /// flags.
        /// </summary>
        public enum AssetType
        {
            None = 0,
            Always = 1,
            Battle = 2,
            NoBattle = 4,
        }

        /// <summary>
        /// Hidden from the Inspector, so it is filled from code; null skips the group in both size
        /// estimation and LoadingStartupAssets. These bundles are only fetched into the cache
        /// during startup and their requests are dropped again afterwards.
        /// </summary>
        [HideInInspector]
        public string[] customPreDownloadAssets;
        /// <summary>
        /// Generic preload bundles, loaded as NoBattle during startup and kept loaded.
        /// </summary>
        [HideInInspector]
        public string[] customPreloadGenericNoBattle;
        /// <summary>
        /// Scene preload bundles, loaded as NoBattle with isScene set, so each bundle gets one
        /// bundle-level request instead of one per asset.
        /// </summary>
        [HideInInspector]
        public string[] customPreloadSceneNoBattle;

        /// <summary>
        /// Batch size cap read by EnqueueLoadingAsset; InitCoroutine replaces it with the 5 MB or
        /// 10 MB constant depending on device memory.
        /// </summary>
        private static long limitOfDownloadSize = ONE_UNIT_LIMIT_DOWNLOAD_SIZE;
        /// <summary>
        /// Loaded with AssetType.Always during startup, so Clear with other flags never drops their
        /// requests.
        /// </summary>
        public static readonly string[] alwaysAssetBundles =
        {
            "ui/uiimage/common.unity3d",
            "dependencies/characters/motions/dsw_character_motion.unity3d",
            "dependencies/characters/motions/dsw_character_motion2.unity3d",
            "dependencies/characters/motions/ham_character_motion.unity3d",
            "dependencies/characters/motions/ham_character_motion2.unity3d",
            "dependencies/characters/motions/knc_character_motion.unity3d",
            "dependencies/characters/motions/knc_character_motion2.unity3d",
            "dependencies/characters/motions/lsw_character_motion.unity3d",
            "dependencies/characters/motions/lsw_character_motion2.unity3d"
        };

        public static readonly string[] noBattleAssetBundles =
        {
            "sounds/se/home.unity3d"
        };

        /// <summary>
        /// Sizes in bytes: 10 * 1024 * 1024 = 10,485,760 and 5 * 1024 * 1024 = 5,242,880.
        /// </summary>
        public const long ONE_UNIT_LIMIT_DOWNLOAD_SIZE = 10 * 1024 * 1024;
        public const long ONE_UNIT_LIMIT_DOWNLOAD_SIZE_S = 5 * 1024 * 1024;

        public const string SHADER_BUNDLE_NAME = "dependencies/shader.unity3d";
        public const string BATTLE_UI_BUNDLE_NAME = "ui/uiimageatlas/battle.unity3d";
        /// <summary>
        /// Number of silent automatic retries per bundle that Update allows before asking the user
        /// through ErrorByTimeout.
        /// </summary>
        private const int TIMEOUT_LIMIT_COUNT = 1;
        /// <summary>
        /// Passed to bundleManager.Initialize together with TIMEOUT_DURATION for the timeout
        /// handling during initialisation.
        /// </summary>
        private const int TIMEOUT_LIMIT_COUNT_FOR_BUNDLE_MANAGER = 3;
        private const float TIMEOUT_DURATION = 20;

        /// <summary>
        /// Maps each "sounds/" bundle name to the request keys created for it, so
        /// ReleaseSoundsAssetBundle(s) can unload the clips and drop exactly those requests.
        /// </summary>
        Dictionary<string, HashSet<string>> lookupSoundAssetRequests = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Central request table keyed by GetKey; Update counts the loader as ready only when every
        /// entry here reports ready, and removing an entry is what Unload and Clear mean in this
        /// class.
        /// </summary>
        Dictionary<string, LoadRequest> assetRequests = new Dictionary<string, LoadRequest>();
        /// <summary>
        /// Filled from the catalogue in InitCoroutine; lookups that miss it log a warning and skip
        /// the bundle.
        /// </summary>
        Dictionary<string, AssetBundleInfoCollection.Info> assetBundleInfoDictionary = new Dictionary<string, AssetBundleInfoCollection.Info>();
        /// <summary>
        /// Keyed by GetKey(bundle, asset) without a sub-asset; GetAsset uses it to reject unknown
        /// assets and sub-asset names before creating a request.
        /// </summary>
        Dictionary<string, List<string>> subAssetNamesDictionary = new Dictionary<string, List<string>>();
        /// <summary>
        /// Prefix to bundle names (including their dependencies) that were passed to the manager as
        /// kept while that prefix was registered; the prefix must be registered before loading for
        /// anything to be recorded.
        /// </summary>
        Dictionary<string, HashSet<string>> keptAssetBundleNamesWithPrefix = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Dependencies recorded while keepingAllDependency is true; ReleaseDependencyAssetBundles
        /// hands them back to the manager and resets both.
        /// </summary>
        HashSet<string> keptDependencyBundleNames = new HashSet<string>();
        bool keepingAllDependency = false;

        public static long GetLimitOfDownloadSize()
        {
            return limitOfDownloadSize;
        }

        public AssetBundleManager bundleManager { get; private set; }
        public string cdn { get; private set; }

        /// <summary>
        /// Last path segment of the CDN path, shown in error popups.
        /// </summary>
        private string cdnTarget = string.Empty;

        /// <summary>
        /// Blocks a second popup while one is open, and also stops Update from processing queued
        /// timeouts until the popup closes.
        /// </summary>
        private bool showingErrorPopup = false;
        /// <summary>
        /// Limits Debug.LogError to one message per failure episode; reset when all assets become
        /// ready or on Restart.
        /// </summary>
        private bool cannotWriteError = false;
        /// <summary>
        /// Bundle names whose load timed out, filled by OnError and drained at most once per
        /// Update.
        /// </summary>
        HashSet<string> timeOutAssetBundleNames = new HashSet<string>();
        /// <summary>
        /// Per-bundle timeout counts; cleared after a timeout popup or when everything becomes
        /// ready.
        /// </summary>
        Dictionary<string, int> timeOutCountCache = new Dictionary<string, int>();

        /// <summary>
        /// Set only at the very end of LoadingStartupAssets and cleared by ClearInitJobs.
        /// </summary>
        public bool finishStartupLoading { get; private set; }
        /// <summary>
        /// Gates the request polling in Update; false from Init until InitCoroutine has indexed the
        /// catalogue.
        /// </summary>
        public bool canLoading { get; private set; }

        public static bool initialized { get; private set; }
        /// <summary>
        /// Cleared by every LoadAssetInternal call and set by Update once all requests are ready;
        /// the startup and scene coroutines wait on it.
        /// </summary>
        public static bool allAssetsReady { get; private set; }

        /// <summary>
        /// Coroutine handles kept so ClearInitJobs can stop them part-way.
        /// </summary>
        IEnumerator initializeJob;
        IEnumerator initializeBundleManagerJob;
        IEnumerator loadingStartupAssetsJob;
        /// <summary>
        /// Scene-load coroutines by the id LoadScene returns; an entry is removed when its
        /// coroutine finishes, so IsLoadingScene tells whether it still runs.
        /// </summary>
        Dictionary<int, IEnumerator> sceneLoadQueue = new Dictionary<int, IEnumerator>();

        /// <summary>
        /// Creates the manager on a child object so it shares this object's lifetime and routes its
        /// errors to OnError; until Start runs, bundleManager is null, which the null checks in the
        /// keep, release and cache helpers account for.
        /// </summary>
        public void Start()
        {
            var go = new GameObject("Asset Bundle Manager");
            go.transform.SetParent(transform);

            bundleManager = go.AddComponent<AssetBundleManager>();
            bundleManager.SetErrorCallback(OnError);
        }

        /// <summary>
        /// Returns false, doing nothing, only when the loader and its manager exist and the manager
        /// reports no waiting async load request; in every other case, including a missing
        /// instance, it calls Restart and returns true.
        /// </summary>
        public static bool TryRestart()
        {
            if (Instance != null && Instance.bundleManager != null)
            {
                if (!Instance.bundleManager.HasWaitingAyncLoadRequest())
                {
                    return false;
                }
            }

            Restart();
            return true;
        }

        /// <summary>
        /// Resets the manager and all request, keep, timeout and error state, stops the init and
        /// scene coroutines and zeroes progress; canLoading stays false until Init runs again. The
        /// static flags are cleared even when no instance exists.
        /// </summary>
        public static void Restart()
        {
            if (Instance != null)
            {
                if (Instance.bundleManager != null)
                {
                    Instance.bundleManager.Reset();
                }
                Instance.cannotWriteError = false;
                Instance.showingErrorPopup = false;
                Instance.lookupSoundAssetRequests.Clear();
                Instance.assetRequests.Clear();
                Instance.keptAssetBundleNamesWithPrefix.Clear();
                instance.keptDependencyBundleNames.Clear();
                instance.keepingAllDependency = false;
                Instance.timeOutCountCache.Clear();
                Instance.timeOutAssetBundleNames.Clear();

                Instance.ClearInitJobs();
                Instance.ResetLoadScene();
                Instance.ResetLoadingProgress();

                Instance.canLoading = false;
            }
            allAssetsReady = false;
            initialized = false;
        }

        /// <summary>
        /// Initialisation errors whose text starts with "timeout" get the popup that offers only a
        /// reboot; others get the common communication popup.
        /// </summary>
        private void OnInitError(string error)
        {
            if (error.StartsWith("timeout"))
            {
                ErrorByInitialTimeout(error);
            }
            else
            {
                ErrorBySomeCommunication(error);
            }
        }

        /// <summary>
        /// A timeout that names a bundle is not shown at once: it is queued for Update, which
        /// retries silently first. Any other error, or a timeout without a bundle name, goes
        /// straight to the communication popup.
        /// </summary>
        public void OnError(AssetBundleLoadRequest request)
        {
            if (request.error.StartsWith("timeout") &&
                !string.IsNullOrEmpty(request.assetBundleName))
            {
                timeOutAssetBundleNames.Add(request.assetBundleName);
                return;
            }

            ErrorBySomeCommunication(request.error, request.assetBundleName);
        }

        /// <summary>
        /// Popup 2005 has an empty first action, so only the reboot choice does anything,
        /// restarting through NoranecoMain.
        /// </summary>
        private void ErrorByInitialTimeout(string error)
        {
            var debugMessage = MergeErrorMessage(MasterText.Localize("error_msg_network_time_out_force_restart"), error);
            ShowErrorPopup(2005, debugMessage,
                delegate ()
                {
                }
                ,
                delegate ()
                {
                    NoranecoMain.Instance.Restart(false);
                }
            );
        }

        /// <summary>
        /// Logs the merged message with the bundle name and raw error at most once per failure
        /// episode, then shows popup 2007 with an empty retry action and a reboot action.
        /// </summary>
        private void ErrorBySomeCommunication(string error, string bundleName = null)
        {
            var debugMessage = MergeErrorMessage(MasterText.Localize("error_msg_network_common"), error, bundleName);

            if (!cannotWriteError)
            {
                string log = debugMessage;
                if (!string.IsNullOrEmpty(bundleName))
                {
                    log += "\n[Bundle name]:" + bundleName;
                }
                if (!string.IsNullOrEmpty(error))
                {
                    log += "\n[error message]\n" + error;
                }
                Debug.LogError(log);
                cannotWriteError = true;
            }
            ShowErrorPopup(2007, debugMessage,
                delegate ()
                {
                }
                ,
                delegate ()
                {
                    NoranecoMain.Instance.Restart(false);
                }
            );
        }

        /// <summary>
        /// Popup 2006 is the only one whose retry choice does work: it calls Retry so the manager
        /// reissues its failed requests.
        /// </summary>
        private void ErrorByTimeout(string bundleName)
        {
            var debugMessage = MergeErrorMessage(MasterText.Localize("error_msg_network_time_out"), "timeout:error", bundleName);
            ShowErrorPopup(2006, debugMessage,
                delegate ()
                {
                    Retry();
                }
                ,
                delegate ()
                {
                    NoranecoMain.Instance.Restart(false);
                }
            );
        }

        /// <summary>
        /// Builds the popup text from the localized message, the CDN target segment and a fixed
        /// version string.
        /// </summary>
        private string MergeErrorMessage(string popupMessage, string errorMessage, string bundleName = null)
        {
            var message = popupMessage + "\n[Target]:" + cdnTarget + "\n[Version]:1.0.27354";
            return message;
        }

        /// <summary>
        /// Shows nothing while another popup is open. Each of the three popup callbacks clears the
        /// flag, the first two after running the optional retry or reboot action, so the next error
        /// can show a popup again.
        /// </summary>
        private void ShowErrorPopup(int errorCode, string debugMessage, System.Action retryFunc = null, System.Action rebootFunc = null)
        {
            if (!showingErrorPopup)
            {
                showingErrorPopup = true;
                ErrorPopup.Show(ErrorType.Data, errorCode, string.Empty, delegate()
                {
                    if (null != retryFunc) retryFunc();
                    showingErrorPopup = false;
                }, delegate()
				{
                    if (null != rebootFunc) rebootFunc();
                    showingErrorPopup = false;
                }, delegate()
                {
                    showingErrorPopup = false;
                });
            }
        }

        /// <summary>
        /// Percentage handed to startup progress callbacks, from 0 to 100.
        /// </summary>
        int currentLoadingPercent;
        /// <summary>
        /// Total bytes downloading when measurement started; the denominator of the estimate.
        /// </summary>
        long startingRequestSize;
        bool isMeasureLoadingProgress;
        /// <summary>
        /// Bundle names captured when measurement started; only these count toward the estimate.
        /// </summary>
        List<string> mesuredDownloadingBundleNames;

        /// <summary>
        /// ローディングパーセント計測リセット
        /// </summary>
        public void ResetLoadingProgress()
        {
            currentLoadingPercent = 0;
            isMeasureLoadingProgress = false;
        }

        /// <summary>
        /// 計測したローディングパーセント取得
        /// </summary>
        public int GetMeasureLoadingProgress()
        {
            return currentLoadingPercent;
        }

        /// <summary>
        /// ローディングパーセント計測開始
        /// </summary>
        public void StartMeasureLoadingProgress()
        {
            mesuredDownloadingBundleNames = null;
            if (Instance.bundleManager.TryGetDownloadingAssetBundleNames(out mesuredDownloadingBundleNames))
            {
                startingRequestSize = Instance.bundleManager.GetAllDownLoadingSize();
                // A zero or negative total is replaced by 1024 so the later division never divides
                // by zero.
                if (startingRequestSize <= 0)
                {
                    startingRequestSize = 1024;
                }

                currentLoadingPercent = 0;
                isMeasureLoadingProgress = true;
            }
        }

        /// <summary>
        /// ローディングパーセント計測終了
        /// </summary>
        public void StopMeasureLoadingProgress()
        {
            isMeasureLoadingProgress = false;
        }

        /// <summary>
        /// Runs every frame from Update. The percent stays at 98 or less while downloads run,
        /// becomes 99 once downloads stop but requests are not all ready, and 100 when
        /// allAssetsReady is set, which also ends measurement.
        /// </summary>
        private void UpdateMesureLoadingProgress()
        {
            if (isMeasureLoadingProgress)
            {
                if (allAssetsReady)
                {
                    currentLoadingPercent = 100;
                    StopMeasureLoadingProgress();
                }
                else
                {
                    if (!Instance.bundleManager.IsDownLoading())
                    {
                        currentLoadingPercent = 99;
                    }
                    else
                    {
                        // A bundle whose progress cannot be read counts as finished. Example:
                        // start total 1000, bundle A of 600 bytes at 0.5 and bundle B of 400 bytes
                        // with no progress give 300 + 400 = 700, and 700 * 100 / 1000 = 70
                        // percent.
                        long cancalParsent = 0;
                        foreach (var assetBundleName in mesuredDownloadingBundleNames)
                        {
                            float temp;
                            if (!Instance.bundleManager.TryGetProgress(assetBundleName, out temp))
                            {
                                temp = 1f;
                            }
                            long size = Instance.bundleManager.GetSize(assetBundleName);

                            cancalParsent += (long)(size * temp);
                        }

                        int estimateParsent = (int)(cancalParsent * 100 / startingRequestSize);
                        currentLoadingPercent = Mathf.Min(estimateParsent, 98);
                    }
                }
            }
        }

        /// <summary>
        /// Progress measurement runs every frame even before Init finishes; the rest runs only
        /// after canLoading is set and while not everything is ready.
        /// </summary>
        public void Update()
        {
            UpdateMesureLoadingProgress();

            if (!canLoading)
            {
                return;
            }

            if (allAssetsReady)
            {
                return;
            }

            // First timeout of a bundle: with no cached count it becomes TIMEOUT_LIMIT_COUNT (1),
            // is not above the limit, is stored, and the manager retries silently. Second timeout
            // of the same bundle: 1 becomes 2, which exceeds 1, so the loop stops, the
            // ErrorByTimeout popup is shown and all counts reset.
            if (!showingErrorPopup && timeOutAssetBundleNames.Count > 0)
            {
                string retryBundleName = null;
                foreach (var bundleName in timeOutAssetBundleNames)
                {
                    int count = 0;
                    if (timeOutCountCache.TryGetValue(bundleName, out count))
                    {
                        count = ++count;
                    }
                    else
                    {
                        count = TIMEOUT_LIMIT_COUNT;
                    }

                    if (count > TIMEOUT_LIMIT_COUNT)
                    {
                        retryBundleName = bundleName;
                        break;
                    }

                    timeOutCountCache[bundleName] = count;
                }
                // The queue is emptied either way; names after the one that broke the loop are not
                // counted, and the single retry or popup deals with them.
                timeOutAssetBundleNames.Clear();

                if (!string.IsNullOrEmpty(retryBundleName))
                {
                    ErrorByTimeout(retryBundleName);
                    timeOutCountCache.Clear();
                }
                else
                {
                    Retry();
                }
            }

            // While the manager holds a failed request, readiness is not evaluated, so
            // allAssetsReady stays false until a retry or restart.
            if (bundleManager != null && bundleManager.HasErrorRequest())
            {
                return;
            }

            // With no requests at all nothing is pending, so the loader counts as ready.
            var allReady = true;
            foreach (var request in Instance.assetRequests)
            {
                if (!request.Value.request.ready)
                {
                    allReady = false;
                    break;
                }
            }

            // Reaching ready ends a failure episode: timeout counts and the single-log guard are
            // reset.
            if (allReady)
            {
                timeOutCountCache.Clear();
                cannotWriteError = false;
                allAssetsReady = true;
            }
        }

        /// <summary>
        /// For "a/b/c" the target becomes "c"; a path ending in '/' gives an empty target, and null
        /// or empty input sets both strings to empty.
        /// </summary>
        void SetCDNPath(string path)
        {
            cdn = path;
            if (string.IsNullOrEmpty(cdn))
            {
                cdn = string.Empty;
                cdnTarget = string.Empty;
            }
            else
            {
                var names = cdn.Split('/');
                cdnTarget = names[names.Length - 1];
            }
        }

        /// <summary>
        /// Stops whichever init, bundle-manager-init and startup coroutines are still running and
        /// marks startup loading unfinished.
        /// </summary>
        public void ClearInitJobs()
        {
            if (null != initializeJob)
            {
                StopCoroutine(initializeJob);
                initializeJob = null;
            }

            if (null != initializeBundleManagerJob)
            {
                StopCoroutine(initializeBundleManagerJob);
                initializeBundleManagerJob = null;
            }

            if (null != loadingStartupAssetsJob)
            {
                StopCoroutine(loadingStartupAssetsJob);
                loadingStartupAssetsJob = null;
            }
            finishStartupLoading = false;
        }

        /// <summary>
        /// Loading is disabled until InitCoroutine finishes indexing, so Update does no request
        /// polling in between.
        /// </summary>
        public void Init(string cdn)
        {
            canLoading = false;

            SetCDNPath(cdn);
            initializeJob = InitCoroutine(cdn);
            StartCoroutine(initializeJob);
        }

        private IEnumerator InitCoroutine(string cdn)
        {
            // The manager receives "<cdn>/<CDN version path>/<target>/AssetBundles" as its base
            // path.
            var cdnPath = cdn + "/" + BuildVersion.GetCdnVersionPath() + "/" + AssetBundleManager.GetTarget() + "/AssetBundles";
            
            // Low-memory devices use the 5 MB batch cap; the static limit and the manager's
            // maximum request size are both set before the manager initialises.
            if (Jalsato.Ville.ClientCapability.IsMemorySizeSmall()) // スマホ メモリチェック
            {
                limitOfDownloadSize = ONE_UNIT_LIMIT_DOWNLOAD_SIZE_S;
            }
            else
            {
                limitOfDownloadSize = ONE_UNIT_LIMIT_DOWNLOAD_SIZE;
            }
            AssetBundleManager.SetLoadRequestMaxSize(limitOfDownloadSize);
            
            // The handle is stored so ClearInitJobs can stop it, and cleared once it completes.
            initializeBundleManagerJob = bundleManager.Initialize(cdnPath, "AssetBundles", null,TIMEOUT_DURATION, TIMEOUT_LIMIT_COUNT_FOR_BUNDLE_MANAGER);
            yield return StartCoroutine(initializeBundleManagerJob);
            initializeBundleManagerJob = null;

            // On failure the coroutine ends here, leaving canLoading false and initialized unset.
            if (bundleManager.initError != null)
            {
                var error = bundleManager.initError;
                OnInitError(error);
                yield break;
            }

            // A later entry with the same name overwrites an earlier one; bundles without asset
            // info are still indexed but get no sub-asset entries.
            foreach (var assetBundle in bundleManager.assetBundleInfoCollection.assetBundles)
            {
                assetBundleInfoDictionary[assetBundle.assetBundleName] = assetBundle;
                if (null == assetBundle.assetsInfo)
                {
                    continue;
                }

                foreach (var asset in assetBundle.assetsInfo)
                {
                    subAssetNamesDictionary[GetKey(assetBundle.assetBundleName, asset.assetName)] = asset.subAssetNames;
                }
            }

            // Loading is enabled before the master bundle is requested so Update starts polling
            // it; initialized is set without waiting for that load, so readers check
            // allAssetsReady for completion.
            canLoading = true;

            LoadAssets(new[] { "master/master.unity3d" }, AssetType.Always);
            StartMeasureLoadingProgress();

            initialized = true;
        }

        private const long BPS_OF_MOBILE = 4 * 1000 * 1000;
        private const long BPS_OF_WIFI = 40 * 1000 * 1000;

        /// <summary>
        /// ダウンロード時間を求める
        /// </summary>
        public long GetDownloadTimeOfMobileByMByte(long size, int downloadNum)
        {
            const long mbps = 4;
            size *= 8;
            return (size / mbps) + (downloadNum / 2);
        }

        /// <summary>
        /// ダウンロード時間を求める
        /// </summary>
        public long GetDownloadTimeOfWifiByMByte(long size, int downloadNum)
        {
            const long mbps = 40;
            size *= 8;
            return (size / mbps) + (downloadNum / 2);
        }

        /// <summary>
        /// 起動データダウンロードサイズを求める
        /// </summary>
        public void GetStartupAssetsSizeMByte(out long downloadSize, out int downloadNum)
        {
            GetStartupAssetsSizeByte(out downloadSize, out downloadNum);
            downloadSize = downloadSize / (1024 * 1024);
        }

        public void GetStartupAssetsSizeKByte(out long downloadSize, out int downloadNum)
        {
            GetStartupAssetsSizeByte(out downloadSize, out downloadNum);
            downloadSize = downloadSize / 1024;
        }

        /// <summary>
        /// The shader, battle UI and asset-info bundles are always counted whether cached or not;
        /// the custom lists and the always-list add only bundles the manager does not report as
        /// cached. With no manager both outputs stay 0, and a name listed in two arrays is counted
        /// once for each.
        /// </summary>
        public void GetStartupAssetsSizeByte(out long downloadSize, out int downloadNum)
        {
            downloadSize = 0;
            downloadNum = 0;

            if (bundleManager != null)
            {
                downloadSize += bundleManager.GetSize(SHADER_BUNDLE_NAME);
                downloadNum += 1;

                downloadSize += bundleManager.GetSize(BATTLE_UI_BUNDLE_NAME);
                downloadNum += 1;

                downloadSize += bundleManager.GetSize("assetinfo/assetinfo.unity3d");
                downloadNum += 1;
                if (null != customPreDownloadAssets)
                {
                    for (int i = customPreDownloadAssets.Length - 1; i >= 0; --i)
                    {
                        if (!bundleManager.IsAssetBundleCached(customPreDownloadAssets[i]))
                        {
                            downloadSize += bundleManager.GetSize(customPreDownloadAssets[i]);
                            downloadNum += 1;
                        }
                    }
                }

                if (null != customPreloadGenericNoBattle)
                {
                    for (int i = customPreloadGenericNoBattle.Length - 1; i >= 0; --i)
                    {
                        if (!bundleManager.IsAssetBundleCached(customPreloadGenericNoBattle[i]))
                        {
                            downloadSize += bundleManager.GetSize(customPreloadGenericNoBattle[i]);
                            downloadNum += 1;
                        }
                    }
                }

                if (null != customPreloadSceneNoBattle)
                {
                    for (int i = customPreloadSceneNoBattle.Length - 1; i >= 0; --i)
                    {
                        if (!bundleManager.IsAssetBundleCached(customPreloadSceneNoBattle[i]))
                        {
                            downloadSize += bundleManager.GetSize(customPreloadSceneNoBattle[i]);
                            downloadNum += 1;
                        }
                    }
                }

                if (null != alwaysAssetBundles)
                {
                    for (int i = alwaysAssetBundles.Length - 1; i >= 0; --i)
                    {
                        if (!bundleManager.IsAssetBundleCached(alwaysAssetBundles[i]))
                        {
                            downloadSize += bundleManager.GetSize(alwaysAssetBundles[i]);
                            downloadNum += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 起動アセットのロード(キャッシュ済みであることが前提)
        /// </summary>
        public void LoadStartupAssets(System.Action<int,int,int> progressFunc)
        {
            finishStartupLoading = false;
            loadingStartupAssetsJob = LoadingStartupAssets(progressFunc);
            StartCoroutine(loadingStartupAssetsJob);
        }

        /// <summary>
        /// Runs fixed phases in order, each waiting on allAssetsReady: shader, download-only
        /// batches, battle UI atlas, preload batches, then the asset-info bundle. progressFunc gets
        /// (step, total steps, percent) and is called directly every frame, so callers must pass
        /// one.
        /// </summary>
        IEnumerator LoadingStartupAssets(System.Action<int, int, int> progressFunc = null)
        {
            // Registering "sounds/" before any load means every sound bundle and its dependencies
            // loaded from now on are kept by the manager and recorded for
            // ReleaseSoundsAssetBundle(s).
            KeepAssetBundlesBySpecifyPrefix("sounds/");

            var loadingQueue = new Queue<LoadingAssetBundleInfo>();
            var onlyDownloadingQueue = new Queue<LoadingAssetBundleInfo>();

            if (null != customPreDownloadAssets)
                EnqueueLoadingAsset(customPreDownloadAssets, ref onlyDownloadingQueue, AssetType.None, true, true); // 指定していれば、常にプリダウンロードするものをキューへ入れる
            if (null != customPreloadGenericNoBattle)
                EnqueueLoadingAsset(customPreloadGenericNoBattle, ref loadingQueue, AssetType.NoBattle); // 指定していれば、ジェネリックのものをキューへ入れる (ex.UI/共通UI)
            if (null != customPreloadSceneNoBattle)
                EnqueueLoadingAsset(customPreloadSceneNoBattle, ref loadingQueue, AssetType.NoBattle, true); // 指定していれば、起動に必要なものをキューへ入れる (イベント、提灯インシデント後のバトル開始UIなど)
            if (null != alwaysAssetBundles)
                EnqueueLoadingAsset(alwaysAssetBundles, ref loadingQueue, AssetType.Always);

            // One step per queued batch plus the shader, battle UI and asset-info steps. Example:
            // 2 download-only and 4 preload batches give 2 + 4 + 3 = 9, and currentProgress
            // reaches 9 at the asset-info step.
            int maxProgress = onlyDownloadingQueue.Count + loadingQueue.Count + 3;

            // The shader bundle is marked as kept before it is requested, so the manager keeps it
            // after startup.
            bundleManager.AddCachedBundleName(SHADER_BUNDLE_NAME);
            LoadAsset<Object>(SHADER_BUNDLE_NAME, null, AssetType.Always);
            int currentProgress = 1;
            System.Action updateProgress = () =>
            {
                progressFunc(currentProgress, maxProgress, currentLoadingPercent);
            };
            StartMeasureLoadingProgress();
            // Yields before testing so Update gets a frame to evaluate the new request; the call
            // after the loop reports 100 percent for this step.
            do
            {
                yield return null;
                updateProgress();
            } while (!allAssetsReady);
            progressFunc(currentProgress, maxProgress, 100);

            yield return null;

            // ダウンロードだけ行うアセットバンドルのロード
            while (onlyDownloadingQueue.Count > 0)
            {
                // Download-only batches are requested as AssetType.None, so the Clear(None) that
                // follows drops their requests unless a cachingSpan is left.
                currentProgress++;
                var loadingInfo = onlyDownloadingQueue.Dequeue();
                LoadAssets(loadingInfo.assetBundleNames.ToArray(), loadingInfo.type, loadingInfo.isScene);
                StartMeasureLoadingProgress();
                while (!allAssetsReady)
                {
                    updateProgress();
                    yield return null;
                }
                Clear(AssetType.None);
                
                // Sound caches are released, a GC is forced and unused assets unloaded so memory
                // does not build up between download-only batches.
                Jalsato.Service.Noraneco.Sound.SoundUtility.ReleaseAllCacheAndAssetBundles();
                
                yield return null;

                System.GC.Collect();
                yield return Resources.UnloadUnusedAssets();
            }
            onlyDownloadingQueue = null; // ここから先はもう使わないのでnull化
            yield return null;

            currentProgress++;
            // Loaded as Always so later Clear calls with other flags keep the battle UI atlas.
            LoadAssets(new[] { BATTLE_UI_BUNDLE_NAME }, AssetType.Always);
            StartMeasureLoadingProgress();
            do
            {
                yield return null;
                updateProgress();
            } while (!allAssetsReady);
            progressFunc(currentProgress, maxProgress, 100);

            yield return null;

            // 必要なアセットのロード
            while (loadingQueue.Count > 0)
            {
                currentProgress++;
                var loadingInfo = loadingQueue.Dequeue();
                LoadAssets(loadingInfo.assetBundleNames.ToArray(), loadingInfo.type, loadingInfo.isScene);
                StartMeasureLoadingProgress();
                while (!allAssetsReady)
                {
                    updateProgress();
                    yield return null;
                }
            }
            loadingQueue = null; // ここから先はもう使わないのでnull化
            yield return null;

            currentProgress++;
            // Requested with the default None type; finishStartupLoading is set only after it is
            // ready, and no extra 100 percent call follows this step.
            LoadAssets(new []{ "assetinfo/assetinfo.unity3d" });
            StartMeasureLoadingProgress();
            do
            {
                updateProgress();
                yield return null;
            } while (!allAssetsReady);
            finishStartupLoading = true;
        }


        /// <summary>
        /// One batch for LoadingStartupAssets: bundle names loaded together, with the flags passed
        /// to LoadAssets.
        /// </summary>
        public class LoadingAssetBundleInfo
        {
            public List<string> assetBundleNames;
            public AssetType type;
            public bool isScene;
        }

        /// <summary>
        /// 制限サイズ以下でダウンロードするリストを作る
        /// </summary>
        void EnqueueLoadingAsset(string[] bundleNames, ref Queue<LoadingAssetBundleInfo> lodingQueue, AssetType type, bool isScene = false, bool checkedCaching = false)
        {
            var checkList = new List<string>();
            long currentSize = 0;
            AssetBundleInfoCollection.Info info;
            for (int i = bundleNames.Length - 1; i >= 0 ; --i)
            {
                if (assetBundleInfoDictionary.TryGetValue(bundleNames[i], out info))
                {
                    if (checkedCaching)
                    {
                        if (IsAssetBundleCached(bundleNames[i], info.hash))
                        {
                            continue;
                        }
                    }

                    var sum = currentSize + info.size;
                    if (checkList.Count > 0 && sum >= GetLimitOfDownloadSize())
                    {
                        var loadingInfo = new LoadingAssetBundleInfo();
                        loadingInfo.assetBundleNames = checkList;
                        loadingInfo.type = type;
                        loadingInfo.isScene = isScene;
                        lodingQueue.Enqueue(loadingInfo);

                        currentSize = 0;
                        checkList = new List<string>();
                    }

                    currentSize += info.size;
                    checkList.Add(bundleNames[i]);
                }
            }

            if (checkList.Count > 0)
            {
                var loadingInfo = new LoadingAssetBundleInfo();
                loadingInfo.assetBundleNames = checkList;
                loadingInfo.type = type;
                loadingInfo.isScene = isScene;
                lodingQueue.Enqueue(loadingInfo);
            }
        }

        /// <summary>
        /// Adds the name to the manager's kept-bundle list; does nothing before Start has created
        /// the manager.
        /// </summary>
        public void KeepAssetBundle(string assetBundleName)
        {
            if (null != bundleManager)
            {
                bundleManager.AddCachedBundleName(assetBundleName);
            }
        }

        /// <summary>
        /// Removes the name from the manager's kept-bundle list; does nothing before Start.
        /// </summary>
        public void ReleaseAssetBundle(string assetBundleName)
        {
            if (null != bundleManager)
            {
                bundleManager.RemoveCachedBundleName(assetBundleName);
            }
        }

        /// <summary>
        /// AssetBundleを最新のキャッシュ継続リストに追加する
        /// </summary>
        public void KeepAssetBundles(string[] assetBundles)
        {
            if (null != bundleManager)
            {
                bundleManager.AddCachedBundleNames(assetBundles);
            }
        }
        public void KeepAssetBundles(IEnumerable<string> assetBundles)
        {
            if (null != bundleManager)
            {
                bundleManager.AddCachedBundleNames(assetBundles);
            }
        }

        /// <summary>
        /// 指定したAssetBundleのキャッシュ保持を終了する
        /// </summary>
        public void ReleaseAssetBundles(string[] assetBundles)
        {
            if (null != bundleManager)
            {
                bundleManager.RemoveCachedBundleNames(assetBundles);
            }
        }
        public void ReleaseAssetBundles(IEnumerable<string> assetBundles)
        {
            if (null != bundleManager)
            {
                bundleManager.RemoveCachedBundleNames(assetBundles);
            }
        }

        /// <summary>
        /// 指定したプレフィックスを持つAssetBundleのキャッシュ保持を開始する
        /// </summary>
        public void KeepAssetBundlesBySpecifyPrefix(string prefix)
        {
            if (!keptAssetBundleNamesWithPrefix.ContainsKey(prefix))
            {
                var keptAssetBundleNames = new HashSet<string>();
                keptAssetBundleNamesWithPrefix[prefix] = keptAssetBundleNames;
            }
        }

        /// <summary>
        /// キャッシュ保持をしたAssetBundleリストからAssetBundleを解放する
        /// </summary>
        public void ReleaseAssetBundlesBySpecifyPrefix(string prefix, string ignoreAssetBundleName = null, string ignoreAssetBundleName2 = null)
        {
            HashSet<string> keptAssetBundleNames;
            if (null != bundleManager && null != keptAssetBundleNamesWithPrefix && keptAssetBundleNamesWithPrefix.TryGetValue(prefix, out keptAssetBundleNames) && null != keptAssetBundleNames && keptAssetBundleNames.Count > 0)
            {
                var removeAssetBundleNames = new List<string>(keptAssetBundleNames);
                foreach (var keptAssetBundleName in removeAssetBundleNames)
                {
                    if (keptAssetBundleName != ignoreAssetBundleName && keptAssetBundleName != ignoreAssetBundleName2)
                    {
                        bundleManager.RemoveCachedBundleNameAndRequest(keptAssetBundleName);
                        keptAssetBundleNames.Remove(keptAssetBundleName);
                    }
                }
            }
        }

        /// <summary>
        /// サウンドのメタAssetBundle指定で当該サウンドを含むAssetBundleのみReleaseAssetBundle
        /// </summary>
        public void ReleaseSoundsAssetBundle(string assetBundleName)
        {
            HashSet<string> keptAssetBundleNames;
            if (null != bundleManager && null != keptAssetBundleNamesWithPrefix && keptAssetBundleNamesWithPrefix.TryGetValue("sounds/", out keptAssetBundleNames) && null != keptAssetBundleNames && keptAssetBundleNames.Count > 0)
            {
                var removeAssetBundleNames = new List<string>(keptAssetBundleNames);
                foreach (var keptAssetBundleName in removeAssetBundleNames)
                {
                    if (assetBundleName == keptAssetBundleName)
                    {
                        HashSet<string> usedRequestKeys;
                        if (lookupSoundAssetRequests.TryGetValue(keptAssetBundleName, out usedRequestKeys))
                        {
                            foreach (var usedRequestKey in usedRequestKeys)
                            {
                                UnloadAssetOfAudioClip(usedRequestKey);
                                ForceUnloadAsset(usedRequestKey);
                            }
                            lookupSoundAssetRequests.Remove(keptAssetBundleName);
                        }
                        bundleManager.RemoveCachedBundleNameAndRequest(keptAssetBundleName);
                        keptAssetBundleNames.Remove(keptAssetBundleName);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 指定されたもの以外のサウンドのAssetBundleをReleaseAssetBundle
        /// </summary>
        public void ReleaseSoundsAssetBundles(HashSet<string> ignoreAssetBundleNames)
        {
            HashSet<string> keptAssetBundleNames;
            if (null != bundleManager && null != keptAssetBundleNamesWithPrefix && keptAssetBundleNamesWithPrefix.TryGetValue("sounds/", out keptAssetBundleNames) && null != keptAssetBundleNames && keptAssetBundleNames.Count > 0)
            {
                var removeAssetBundleNames = new List<string>(keptAssetBundleNames);
                foreach (var keptAssetBundleName in removeAssetBundleNames)
                {
                    if (!ignoreAssetBundleNames.Contains(keptAssetBundleName))
                    {
                        HashSet<string> usedRequestKeys;
                        if (lookupSoundAssetRequests.TryGetValue(keptAssetBundleName, out usedRequestKeys))
                        {
                            foreach (var usedRequestKey in usedRequestKeys)
                            {
                                UnloadAssetOfAudioClip(usedRequestKey);
                                ForceUnloadAsset(usedRequestKey);
                            }
                            lookupSoundAssetRequests.Remove(keptAssetBundleName);
                        }
                        bundleManager.RemoveCachedBundleNameAndRequest(keptAssetBundleName);
                        keptAssetBundleNames.Remove(keptAssetBundleName);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on ready-or-not requests whose asset is a GameObject with an AudioSource
        /// holding a clip; the clip is unloaded from memory and the reference cleared so the object
        /// no longer points to it.
        /// </summary>
        private void UnloadAssetOfAudioClip(string key)
        {
            if (!assetRequests.ContainsKey(key) ||
                null == assetRequests[key].request)
            {
                return;
            }

            var asset = assetRequests[key].request.GetAsset() as GameObject;
            if (null != asset)
            {
                var audio = asset.GetComponent<AudioSource>();
                if (null != audio && null != audio.clip)
                {
                    Resources.UnloadAsset(audio.clip);
                    audio.clip = null;
                }
            }
        }

        /// <summary>
        /// LoadAssetしたAssetBundleに関連するDependecyを保持する
        /// </summary>
        public void KeepDependencyAssetBundles()
        {
            keepingAllDependency = true;
        }

        /// <summary>
        /// 保持したDependecy関連のAssetBundlesを解放する
        /// </summary>
        public void ReleaseDependencyAssetBundles()
        {
            if (keepingAllDependency)
            {
                if (null != bundleManager)
                {
                    bundleManager.RemoveCachedBundleNamesAndRequests(keptDependencyBundleNames);
                }
                keptDependencyBundleNames.Clear();

                keepingAllDependency = false;
            }
        }

        /// <summary>
        /// Hands out the loader's own dictionary, not a copy, so it is empty before InitCoroutine
        /// indexes the catalogue and caller changes affect lookups here; returns false only when no
        /// instance exists.
        /// </summary>
        public static bool TryGetAllAssetBundleInfos(out Dictionary<string, AssetBundleInfoCollection.Info> assetBundleInfos)
        {
            assetBundleInfos = null;
            if (instance == null || instance.assetBundleInfoDictionary == null)
            {
                return false;
            }

            assetBundleInfos = instance.assetBundleInfoDictionary;
            return true;
        }

        /// <summary>
        /// The default None type means these requests are dropped by any Clear call.
        /// </summary>
        public static void LoadAssets(string[] assetBundleNames, AssetType type = AssetType.None, bool isScene = false, int cachingSpan = 0)
        {
            LoadAssets<Object>(assetBundleNames, type, isScene, cachingSpan);
        }

        private static void LoadAssets<T>(string[] assetBundleNames, AssetType type = AssetType.None, bool isScene = false, int cachingSpan = 0) where T : Object
        {
            Instance.LoadAssetsInternal<T>(assetBundleNames, type, isScene, cachingSpan);
        }

        public static void LoadAsset(string assetBundleName, string assetName = null, AssetType type = AssetType.None, int cachingSpan = 0)
        {
            LoadAsset<Object>(assetBundleName, assetName, type, cachingSpan);
        }

        public static void LoadAsset<T>(string assetBundleName, string assetName = null, AssetType type = AssetType.None, int cachingSpan = 0) where T : Object
        {
            Instance.LoadAssetInternal<T>(assetBundleName, assetName, null, type, cachingSpan);
        }

        /// <summary>
        /// Every call clears allAssetsReady, so the startup and scene coroutines wait until Update
        /// sees all requests ready again. A repeated key makes no second manager request: it merges
        /// type by OR and keeps the larger cachingSpan, and a loadedCallback is attached only when
        /// the request is new. Example: an existing Battle request asked again as NoBattle with
        /// span 3 becomes type 6 with span max(old, 3).
        /// </summary>
        private void LoadAssetInternal<T>(string assetBundleName, string assetName, string subAssetName, AssetType type, int cachingSpan = 0, System.Action<T> loadedCallback = null) where T : Object
        {
            allAssetsReady = false;

            AddKeepingAssetBundleNamePrefix(assetBundleName);
            AddKeepingDependencyBundleName(assetBundleName);
            
            var key = GetKey(assetBundleName, assetName, subAssetName);
            if (assetRequests.ContainsKey(key))
            {
                var loadRequest = assetRequests[key];
                loadRequest.type |= (int)type;
                loadRequest.cachingSpan = Mathf.Max(loadRequest.cachingSpan, cachingSpan);
            }
            else
            {
                var request = new AssetLoadRequest<T>(assetBundleName, assetName, subAssetName);
                if (null != loadedCallback)
                {
                    request.AddLoadedCallback((obj) => loadedCallback((T)obj));
                }
                var loadRequest = new LoadRequest();
                loadRequest.type = (int)type;
                loadRequest.request = request;
                loadRequest.cachingSpan = cachingSpan;
                bundleManager.AddRequest(loadRequest.request);
                assetRequests.Add(key, loadRequest);

                // サウンドのKEYを追加
                if (assetBundleName.StartsWith("sounds/"))
                {
                    HashSet<string> keptAssetRequestKeys;
                    if (!lookupSoundAssetRequests.TryGetValue(assetBundleName, out keptAssetRequestKeys))
                    {
                        keptAssetRequestKeys = new HashSet<string>();
                        lookupSoundAssetRequests[assetBundleName] = keptAssetRequestKeys;
                    }
                    keptAssetRequestKeys.Add(key);
                }
            }
        }

        /// <summary>
        /// For each registered prefix that the name starts with and that has not yet recorded it,
        /// collects the bundle and its dependency tree and passes the newly recorded names to
        /// KeepAssetBundles.
        /// </summary>
        private void AddKeepingAssetBundleNamePrefix(string assetBundleName)
        {
            if (keptAssetBundleNamesWithPrefix.Count > 0)
            {
                foreach (var pair in keptAssetBundleNamesWithPrefix)
                {
                    if (assetBundleName.StartsWith(pair.Key) && !keptAssetBundleNamesWithPrefix[pair.Key].Contains(assetBundleName))
                    {
                        var addList = new HashSet<string>();
                        AddKeepingAssetBundleNamePrefixWithDependency(assetBundleName, pair.Key, ref addList);
                        KeepAssetBundles(addList);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first: dependencies are recorded before the bundle itself, and each name enters
        /// addList only the first time it joins the prefix set, so repeated loads do not resend
        /// names to the manager.
        /// </summary>
        private void AddKeepingAssetBundleNamePrefixWithDependency(string assetBundleName, string prefix, ref HashSet<string> addList)
        {
            var depends = bundleManager.manifest.GetAllDependencies(assetBundleName);
            for (int i = depends.Length - 1; i >= 0 ; --i)
            {
                AddKeepingAssetBundleNamePrefixWithDependency(depends[i], prefix, ref addList);
            }

            if (!keptAssetBundleNamesWithPrefix[prefix].Contains(assetBundleName))
            {
                keptAssetBundleNamesWithPrefix[prefix].Add(assetBundleName);
                addList.Add(assetBundleName);
            }
        }

        private void AddKeepingDependencyBundleName(string assetBundleName)
        {
            if (keepingAllDependency)
            {
                var addList = new HashSet<string>();
                AddKeepingDependencyBundleNameSub(assetBundleName, ref addList);
                KeepAssetBundles(addList);
            }
        }

        /// <summary>
        /// Records each dependency after its own dependencies; the root bundle itself is never
        /// recorded here.
        /// </summary>
        private void AddKeepingDependencyBundleNameSub(string assetBundleName, ref HashSet<string> addList)
        {
            var depends = bundleManager.manifest.GetAllDependencies(assetBundleName);
            for (int i = depends.Length - 1; i >= 0; --i)
            {
                AddKeepingDependencyBundleNameSub(depends[i], ref addList);

                if (!keptDependencyBundleNames.Contains(depends[i]))
                {
                    keptDependencyBundleNames.Add(depends[i]);
                    addList.Add(depends[i]);
                }
            }
        }

        /// <summary>
        /// Delegates to the manager; does nothing before Start has created it.
        /// </summary>
        public void Retry()
        {
            if (bundleManager == null)
                return;

            bundleManager.Retry();
        }
        
        /// <summary>
        /// A scene bundle gets one request with no asset name, keyed "bundle/"; other bundles get
        /// one request per asset and one per listed sub-asset, all sharing type and cachingSpan.
        /// Unknown names only log a warning.
        /// </summary>
        private void LoadAssetsInternal<T>(string[] assetBundleNames, AssetType type, bool isScene = false, int cachingSpan = 0) where T : Object
        {
            var archiveSuffix = "/" + Jalsato.Ville.ClientCapability.ArchiveType() + "/";
            foreach (var targetBundle in assetBundleNames)
            {
                // Example: with ArchiveType() returning "x", "ui/default/a.unity3d" becomes
                // "ui/x/a.unity3d"; names without "/default/" stay unchanged.
                var targetBundleName = targetBundle.Replace("/default/", archiveSuffix); // defaultをアーカイブ別に変換
                AssetBundleInfoCollection.Info info;
                if (assetBundleInfoDictionary.TryGetValue(targetBundleName, out info))
                {
                    if (isScene)
                    {
                        LoadAssetInternal<T>(targetBundleName, null, null, type, cachingSpan);
                    }
                    else
                    {
                        foreach (var asset in info.assetsInfo)
                        {
                            LoadAssetInternal<T>(targetBundleName, asset.assetName, null, type, cachingSpan);
                            if (null != asset.subAssetNames)
                            {
                                foreach (var subAsset in asset.subAssetNames)
                                {
                                    LoadAssetInternal<T>(targetBundleName, asset.assetName, subAsset, type, cachingSpan);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("no asset bundle info for " + targetBundleName);
                }
            }
        }

        /// <summary>
        /// Delivers through the callback; if the asset is already ready, the callback runs before
        /// this method returns.
        /// </summary>
        public static void GetAsset(string bundleName, string assetName, System.Action<Object> loadedCallBack)
        {
            GetAsset<Object>(bundleName, assetName, null, loadedCallBack);
        }

        public static void GetSubAsset(string bundleName, string assetName, string subAssetName, System.Action<Object> loadedCallBack)
        {
            GetAsset<Object>(bundleName, assetName, subAssetName, loadedCallBack);
        }
        
        /// <summary>
        /// Uses the asset name as its own sub-asset name, the key form single sprites have here.
        /// </summary>
        public static void GetSprite(string bundleName, string assetName, System.Action<Sprite> loadedCallBack)
        {
            GetAsset<Object>(bundleName, assetName, assetName, (obj) =>
            {
                if (null != loadedCallBack)
                {
                    loadedCallBack(obj as Sprite);
                }
            });
        }

        /// <summary>
        /// Atlas sprites are looked up under the sub-asset name with a leading underscore, so
        /// "icon" becomes "_icon".
        /// </summary>
        public static void GetSpriteOfAtlas(string bundleName, string assetName, string subAssetName, System.Action<Sprite> loadedCallBack)
        {
            GetAsset<Object>(bundleName, assetName, "_" + subAssetName, (obj) =>
            {
                if (null != loadedCallBack)
                {
                    loadedCallBack(obj as Sprite);
                }
            });
        }

        /// <summary>
        /// An existing key calls back now if ready, or later through the request. Otherwise the
        /// bundle, asset and sub-asset are checked against the catalogue, failures call back with
        /// null, and a None-type request is created, which any Clear call may drop.
        /// </summary>
        private static void GetAsset<T>(string bundleName, string assetName, string subAssetName, System.Action<T> loadedCallBack) where T : Object
        {
            var subAssetKey = GetKey(bundleName, assetName, subAssetName);
            LoadRequest loadRequest;
            if (Instance.assetRequests.TryGetValue(subAssetKey, out loadRequest))
            {
                if (loadRequest.request.ready)
                {
                    loadedCallBack((T)loadRequest.request.GetAsset());
                }
                else
                {
                    loadRequest.request.AddLoadedCallback((obj) => loadedCallBack((T)obj));
                }
            }
            else
            {
                AssetBundleInfoCollection.Info info;
                if (!Instance.assetBundleInfoDictionary.TryGetValue(bundleName, out info))
                {
                    Debug.LogWarning("no asset bundle info for " + bundleName);
                    if (null != loadedCallBack)
                    {
                        loadedCallBack(null);
                    }
                    return;
                }

                var assetKey = GetKey(bundleName, assetName);
                List<string> subAssetNames;
                if (!Instance.subAssetNamesDictionary.TryGetValue(assetKey, out subAssetNames))
                {
                    Debug.LogWarning("no asset bundle info for " + bundleName + ":" + assetName);
                    if (null != loadedCallBack)
                    {
                        loadedCallBack(null);
                    }
                    return;
                }

                // The sub-asset check is skipped when the asset lists no sub-assets or no
                // sub-asset name was given.
                if (null != subAssetNames && !string.IsNullOrEmpty(subAssetName) && !subAssetNames.Contains(subAssetName))
                {
                    Debug.LogWarning("no asset bundle info for " + bundleName + ":" + assetName + ":" + subAssetName);
                    if (null != loadedCallBack)
                    {
                        loadedCallBack(null);
                    }
                    return;
                }

                Instance.LoadAssetInternal(bundleName, assetName, subAssetName, AssetType.None, 0, loadedCallBack);
            }
        }

        public static Object GetLoadedAsset(string bundleName, string assetName, string subAssetName = null)
        {
            return GetLoadedAsset<Object>(bundleName, assetName, subAssetName);
        }

        public static Sprite GetLoadedSprite(string bundleName, string assetName)
        {
            return GetLoadedAsset<Sprite>(bundleName, assetName, assetName);
        }

        public static Sprite GetLoadedSprite(string bundleName, string assetName, string subAssetName)
        {
            return GetLoadedAsset<Sprite>(bundleName, assetName, subAssetName);
        }

        /// <summary>
        /// Synchronous: returns the asset only if its request exists, is ready and holds a T; every
        /// other case logs and returns null without starting a load.
        /// </summary>
        public static T GetLoadedAsset<T>(string bundleName, string assetName, string subAssetName = null) where T : Object
        {
            LoadRequest loadRequest;
            if (Instance.assetRequests.TryGetValue(GetKey(bundleName, assetName, subAssetName), out loadRequest))
            {
                if (loadRequest.request.ready)
                {
                    var asset = loadRequest.request.GetAsset();
                    if (asset is T)
                    {
                        return (T)asset;
                    }
                    Debug.LogError("cannot cast: " + assetName + ", from " + asset.GetType() + " to " + typeof(T));
                }

                Debug.LogWarning("attempted to load asset (" + assetName + ") which is not ready");
            }
            else
            {
                Debug.LogWarning("asset (" + assetName + ") not found in " + bundleName);
            }
            return null;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, an entry is picked when its type is None, or
        /// when it shares a flag with type and lacks Always. Picked entries with a positive
        /// cachingSpan lose one instead of being removed. Example: type Battle|NoBattle (6) with
        /// span 0 under Clear(Battle): 6 &amp; 2 is not 0 and 6 &amp; 1 is 0, so it is removed;
        /// Clear() with None removes only None-type entries.
        /// </summary>
        public static void Clear(AssetType type = AssetType.None)
        {
            var removeKeys = new List<string>();
            foreach (var loadRequest in Instance.assetRequests)
            {
                if (loadRequest.Value.type == (int)AssetType.None || (loadRequest.Value.type & (int)type) != 0 && (loadRequest.Value.type & (int)AssetType.Always) == 0)
                {
                    if (loadRequest.Value.cachingSpan <= 0)
                    {
                        removeKeys.Add(loadRequest.Key);
                    }
                    else
                    {
                        loadRequest.Value.cachingSpan--;
                    }
                }
            }
            // Keys are collected first and removed afterwards, since the dictionary cannot change
            // while being enumerated; only table entries go, manager requests stay.
            foreach (var removeKey in removeKeys)
            {
                Instance.assetRequests.Remove(removeKey);
            }
        }

        /// <summary>
        /// Does nothing when no instance exists, unlike most static helpers.
        /// </summary>
        public static void UnloadAssets(string[] assetBundleNames, bool isScene = false)
        {
            if (Instance != null)
            {
                Instance.UnloadAssetBundles(assetBundleNames, isScene);
            }
        }

        /// <summary>
        /// Mirrors LoadAssetsInternal: the bundle-level key is always released, then each asset and
        /// sub-asset key unless isScene. Every release goes through UnloadAsset, so entries with a
        /// cachingSpan only count down.
        /// </summary>
        private void UnloadAssetBundles(string[] assetBundleNames, bool isScene = false)
        {
            var archiveSuffix = "/" + Jalsato.Ville.ClientCapability.ArchiveType() + "/";
            foreach (var targetBundle in assetBundleNames)
            {
                var targetBundleName = targetBundle.Replace("/default/", archiveSuffix); // defaultをアーカイブ別に変換
                AssetBundleInfoCollection.Info info;
                if (assetBundleInfoDictionary.TryGetValue(targetBundleName, out info))
                {
                    UnloadAsset(targetBundleName, null);
                    if (!isScene)
                    {
                        foreach (var asset in info.assetsInfo)
                        {
                            UnloadAsset(targetBundleName, asset.assetName, null);

                            if (null != asset.subAssetNames)
                            {
                                foreach (var subAsset in asset.subAssetNames)
                                {
                                    UnloadAsset(targetBundleName, asset.assetName, subAsset);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("no asset bundle info for " + targetBundleName);
                }
            }
        }

        public static void UnloadSprite(string bundleName, string assetName)
        {
            UnloadAsset(GetKey(bundleName, assetName, assetName));
        }

        public static void UnloadAsset(string bundleName, string assetName, string subAssetName = null)
        {
            UnloadAsset(GetKey(bundleName, assetName, subAssetName));
        }

        /// <summary>
        /// Example with cachingSpan 2: the first two calls bring it to 1 and then 0, and the third
        /// removes the entry. Removal only drops it from this table; the manager's request remains,
        /// unlike UnloadAssetWithOriginRequest.
        /// </summary>
        public static void UnloadAsset(string key)
        {
            LoadRequest loadRequest;
            if (Instance.assetRequests.TryGetValue(key, out loadRequest))
            {
                if (loadRequest.cachingSpan <= 0)
                {
                    Instance.assetRequests.Remove(key);
                }
                else
                {
                    loadRequest.cachingSpan--;
                }
            }
        }

        /// <summary>
        /// ダウンロードキャンセルを行う。
        /// 完了通知がある場合、キャンセルしない
        /// </summary>
        /// <returns>false:ダウンロード完了済みのアセットがある</returns>
        public static bool TryCancelDownloadAsset(string bundleName, string assetName, string subAssetName = null)
        {
            if (Instance == null || Instance.bundleManager == null)
            {
                return true;
            }

            return TryCancelDownloadAssets(GetKey(bundleName, assetName, subAssetName));
        }

        /// <summary>
        /// Walks keys in the same order as LoadAssetsInternal and returns false at the first
        /// request the manager is still waiting on asynchronously; keys handled before that stay
        /// cancelled or counted down.
        /// </summary>
        public static bool TryCancelDownloadAssets(string[] assetBundleNames, bool isScene = false)
        {
            var archiveSuffix = "/" + Jalsato.Ville.ClientCapability.ArchiveType() + "/";
            foreach (var targetBundle in assetBundleNames)
            {
                var targetBundleName = targetBundle.Replace("/default/", archiveSuffix); // defaultをアーカイブ別に変換
                AssetBundleInfoCollection.Info info;
                if (Instance.assetBundleInfoDictionary.TryGetValue(targetBundleName, out info))
                {
                    if (!TryCancelDownloadAssets(GetKey(targetBundleName, null)))
                    {
                        return false;
                    }

                    if (!isScene)
                    {
                        foreach (var asset in info.assetsInfo)
                        {
                            if (!TryCancelDownloadAssets(GetKey(targetBundleName, asset.assetName)))
                            {
                                return false;
                            }

                            if (null != asset.subAssetNames)
                            {
                                foreach (var subAsset in asset.subAssetNames)
                                {
                                    if (!TryCancelDownloadAssets(GetKey(targetBundleName, asset.assetName, subAsset)))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("no asset bundle info for " + targetBundleName);
                }
            }

            return true;
        }

        /// <summary>
        /// A missing key counts as success. Otherwise the entry and its manager request are removed
        /// once cachingSpan is 0, or the span counts down.
        /// </summary>
        private static bool TryCancelDownloadAssets(string key)
        {
            LoadRequest loadRequest;
            if (Instance.assetRequests.TryGetValue(key, out loadRequest))
            {
                if (Instance.bundleManager.IsWaittingAsyncLoad(loadRequest.request))
                {
                    return false;
                }

                if (loadRequest.cachingSpan <= 0)
                {
                    Instance.assetRequests.Remove(key);
                    Instance.bundleManager.RemoveRequest(loadRequest.request);
                }
                else
                {
                    loadRequest.cachingSpan--;
                }
            }

            return true;
        }

        public static void UnloadAssetWithOriginRequest(string bundleName, string assetName, string subAssetName = null)
        {
            UnloadAssetWithOriginRequest(GetKey(bundleName, assetName, subAssetName));
        }

        /// <summary>
        /// Like UnloadAsset, but also removes the manager request when the entry is dropped.
        /// </summary>
        private static void UnloadAssetWithOriginRequest(string key)
        {
            LoadRequest loadRequest;
            if (Instance.assetRequests.TryGetValue(key, out loadRequest))
            {
                if (loadRequest.cachingSpan <= 0)
                {
                    Instance.assetRequests.Remove(key);
                    Instance.bundleManager.RemoveRequest(loadRequest.request);
                }
                else
                {
                    loadRequest.cachingSpan--;
                }
            }
        }
        
        public static void ForceUnloadAsset(string bundleName, string assetName, string subAssetName = null)
        {
            ForceUnloadAsset(GetKey(bundleName, assetName, subAssetName));
        }

        /// <summary>
        /// Ignores cachingSpan and removes the table entry; the manager request is kept.
        /// </summary>
        public static void ForceUnloadAsset(string key)
        {
            LoadRequest loadRequest;
            if (Instance.assetRequests.TryGetValue(key, out loadRequest))
            {
                Instance.assetRequests.Remove(key);
            }
        }

        public static void ForceUnloadAssetWithOriginRequest(string bundleName, string assetName, string subAssetName = null)
        {
            ForceUnloadAssetWithOriginRequest(GetKey(bundleName, assetName, subAssetName));
        }

        /// <summary>
        /// Ignores cachingSpan and removes both the table entry and the manager request.
        /// </summary>
        public static void ForceUnloadAssetWithOriginRequest(string key)
        {
            LoadRequest loadRequest;
            if (Instance.assetRequests.TryGetValue(key, out loadRequest))
            {
                Instance.assetRequests.Remove(key);
                Instance.bundleManager.RemoveRequest(loadRequest.request);
            }
        }

        /// <summary>
        /// The manager's init progress in 0 to 1 becomes a floored percent: 0.456 gives 45.
        /// </summary>
        public static int GetPercentOfInitDownloading()
        {
            if (Instance == null || Instance.bundleManager == null)
            {
                return 0;
            }

            return Mathf.FloorToInt(Instance.bundleManager.initProgress * 100);
        }

        /// <summary>
        /// Reports 100 whenever the manager has no loading requests, otherwise floors progress *
        /// 100.
        /// </summary>
        public static int GetPercentOfDownloading()
        {
            if (Instance == null || Instance.bundleManager.numLoadingRequests <= 0)
            {
                return 100;
            }

            return Mathf.FloorToInt(Instance.bundleManager.progress * 100);
        }

        /// <summary>
        /// Example: ("ui/a.unity3d", "img") gives "ui/a/img", and sub-asset "s" gives "ui/a/img/s";
        /// a null asset name gives "ui/a/", the bundle-level key used for scene requests. Every
        /// ".unity3d" in the name is replaced, not only the suffix.
        /// </summary>
        private static string GetKey(string bundleName, string assetName, string subAssetName = null)
        {
            var key = bundleName.Replace(".unity3d", "/") + assetName;
            if (!string.IsNullOrEmpty(subAssetName))
            {
                key += "/" + subAssetName;
            }

            return key;
        }

        public static int GetLoadingRequestNumber()
        {
            if (Instance == null || Instance.bundleManager == null)
            {
                return 0;
            }

            return Instance.bundleManager.numLoadingRequests;
        }

        public static bool HasLoadingRequest()
        {
            return GetLoadingRequestNumber() > 0;
        }

        /// <summary>
        /// Checks this loader's requests, not the disk cache: true only when every expected request
        /// exists and is ready. Names missing from the catalogue are skipped, so an empty or
        /// unknown list returns true.
        /// </summary>
        public bool IsDownloadedAndCachedBundles(List<string> assetBundleNames, bool isScene = false)
        {
            var archiveSuffix = "/" + Jalsato.Ville.ClientCapability.ArchiveType() + "/";
            foreach (var targetBundle in assetBundleNames)
            {
                var targetBundleName = targetBundle.Replace("/default/", archiveSuffix); // defaultをアーカイブ別に変換
                AssetBundleInfoCollection.Info info;
                if (assetBundleInfoDictionary.TryGetValue(targetBundleName, out info))
                {
                    if (isScene)
                    {
                        if (!IsDownloadedAndCached(targetBundleName))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        foreach (var asset in info.assetsInfo)
                        {
                            if (!IsDownloadedAndCached(targetBundleName, asset.assetName))
                            {
                                return false;
                            }
                            
                            if (null != asset.subAssetNames)
                            {
                                foreach (var subAsset in asset.subAssetNames)
                                {
                                    if (!IsDownloadedAndCached(targetBundleName, asset.assetName, subAsset))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("no asset bundle info for " + targetBundleName);
                }
            }
            return true;
        }

        public bool IsSpriteDownloadedAndCached(string assetBundleName, string assetName)
        {
            return IsDownloadedAndCachedInternal(GetKey(assetBundleName, assetName, assetName));
        }

        public bool IsDownloadedAndCached(string assetBundleName, string assetName = null, string subAssetName = null)
        {
            return IsDownloadedAndCachedInternal(GetKey(assetBundleName, assetName, subAssetName));
        }

        /// <summary>
        /// False when the table is empty, the key is unknown or the request is null.
        /// </summary>
        private bool IsDownloadedAndCachedInternal(string key)
        {
            if (null == assetRequests || 0 >= assetRequests.Count)
            {
                return false;
            }

            LoadRequest loadRequest;
            if (!assetRequests.TryGetValue(key, out loadRequest) || null == loadRequest.request)
            {
                return false;
            }

            return loadRequest.request.ready;
        }

        /// <summary>
        /// Asks the manager about its cache; false before Start has created it.
        /// </summary>
        public bool IsAssetBundleCached(string assetBundleName)
        {
            if (null == bundleManager)
            {
                return false;
            }

            return bundleManager.IsAssetBundleCached(assetBundleName);
        }

        /// <summary>
        /// The hash text is parsed with Hash128.Parse before asking whether that exact version is
        /// cached.
        /// </summary>
        public bool IsAssetBundleCached(string assetBundleName, string hash)
        {
            return IsAssetBundleCached(assetBundleName, Hash128.Parse(hash));
        }

        public bool IsAssetBundleCached(string assetBundleName, Hash128 hash)
        {
            if (null == bundleManager)
            {
                return false;
            }
            
            return bundleManager.IsAssetBundleCached(assetBundleName, hash);
        }

        /// <summary>
        /// Only bundles in the indexed catalogue count, so it is false for every name before
        /// InitCoroutine finishes.
        /// </summary>
        public bool ExistThisAssetBundle(string assetBundleName)
        {
            return assetBundleInfoDictionary.ContainsKey(assetBundleName);
        }

        public const string SCENE_DIR_PATH = "Assets/AssetBundle/Scenes/";

        /// <summary>
        /// Example: "town" gives "Assets/AssetBundle/Scenes/town.unity".
        /// </summary>
        public static string GetSceneAssetPath(string modelName)
        {
            return SCENE_DIR_PATH + modelName + ".unity";
        }

        /// <summary>
        /// Example: "town" gives "scenes/town.unity3d".
        /// </summary>
        public static string GetSceneAssetBundleName(string modelName)
        {
            return "scenes/" + modelName + ".unity3d";
        }

        /// <summary>
        /// Starts the unload without waiting; UnloadScene is the coroutine form that waits for it.
        /// </summary>
        public static void SceneDestroy(string sceneName)
        {
            if(UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).IsValid())
            {
                UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);
            }
        }
        
        /// <summary>
        /// Incremented before use, so the first id is 1 and -1 stays free for the not-found result.
        /// </summary>
        private int sceneLoadUniqueId = 0;

        public bool IsLoadingScene(int id){
            return sceneLoadQueue.ContainsKey(id);
        }
        
        /// <summary>
        /// Returns -1 without starting anything when the scene bundle is not in the catalogue;
        /// otherwise returns the id to pass to IsLoadingScene.
        /// </summary>
        public int LoadScene(string assetName)
        {
            var bundleName = GetSceneAssetBundleName(assetName);
            if (!ExistThisAssetBundle(bundleName))
            {
                Debug.LogError("Not found scene asset. " + bundleName);
                return -1;
            }

            sceneLoadUniqueId++;
            var sceneLoadJob = LoadScene(sceneLoadUniqueId, assetName);
            sceneLoadQueue[sceneLoadUniqueId] = sceneLoadJob;
            StartCoroutine(sceneLoadJob);
            return sceneLoadUniqueId;
        }

        /// <summary>
        /// Registers the bundle name as a keep prefix so the bundle and its dependencies stay kept
        /// while loading, and releases any earlier request first so LoadAsset makes a fresh one
        /// when the old span was 0. It waits on the global allAssetsReady, which also covers
        /// unrelated pending requests.
        /// </summary>
        private IEnumerator LoadScene(int id, string assetName)
        {
            var bundleName = GetSceneAssetBundleName(assetName);

            KeepAssetBundlesBySpecifyPrefix(bundleName);
            UnloadAsset(bundleName, null);

            LoadAsset(bundleName, null);
            while (!allAssetsReady)
            {
                yield return null;
            }



            // After the additive load, the request and the kept bundles are released and the id is
            // removed, one frame apart.
            yield return bundleManager.LoadLevelAdditiveAsync(bundleName, assetName);
            yield return null;
            
            UnloadAsset(bundleName, null);
            yield return null;
            
            ReleaseAssetBundlesBySpecifyPrefix(bundleName);
			
			yield return null;

            if (sceneLoadQueue.ContainsKey(id))
            {
                sceneLoadQueue.Remove(id);
            }
        }

        public IEnumerator UnloadScene(string sceneName)
        {
            if(UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).IsValid())
            {
                yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);
            }
        }

        /// <summary>
        /// Stops every scene coroutine and forgets their ids; their keep prefixes and requests stay
        /// as they were, and Restart clears those separately.
        /// </summary>
        public void ResetLoadScene()
        {
            if (sceneLoadQueue.Count > 0)
            {
                foreach (var sceneLoadJob in sceneLoadQueue)
                {
                    if (null != sceneLoadJob.Value)
                    {
                        StopCoroutine(sceneLoadJob.Value);
                    }
                }
            }
            sceneLoadQueue.Clear();
        }
    }
}
