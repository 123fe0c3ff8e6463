/*
 * Downloads every asset bundle that is not already cached, in size-limited batches, behind a
 * loading view with a progress bar. A caller builds the batches with
 * CreateLoadingAssetBundleNameList, can read the totals through GetLoadingSize and
 * GetLoadingCount, then calls Load, which starts the Loading coroutine. That coroutine first waits
 * for the view's own data load. For each batch it then loads the bundles, polls AssetLoader until
 * they are ready, unloads them and forces collection. Cancel only sets a flag that the waits
 * check; Close reports success or cancel through onFinish and destroys the shared instance.
 */
using System;
using System.Linq;
using System.Collections;
using Jalsato.Service.Common;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco
{
	public class AllAssetLoader : MonoBehaviour
	{
		public const string IGNORE_LIST_FILE_NAME = "ignore_all_download_list";
		public const string IGNORE_LIST_FILE_PATH = "Assets/AssetBundle/AssetInfo/" + IGNORE_LIST_FILE_NAME + ".asset";

		/// <summary>
		/// SharedInstance creates this host object and its component on first call; DestroyInstance
		/// destroys the object and clears the component reference.
		/// </summary>
		static GameObject	allAssetLoader;
		static AllAssetLoader instance;
		/// <summary>
		/// Close calls this once, with true unless Cancel was called, then clears it so it cannot
		/// fire twice.
		/// </summary>
		public System.Action<bool> onFinish;

		/// <summary>
		/// Batches of bundle names. Each batch's summed size stays within the download size limit,
		/// unless one bundle alone exceeds it.
		/// </summary>
		List<List<string>> loadingList;
		List<string> sceneAssetBundleNames;
		List<string> normalAssetBundleNames;
		/// <summary>
		/// currentProgress starts at 1 for the initial phase and grows by one per batch, so it ends
		/// equal to maxProgress when every batch runs.
		/// </summary>
		int currentProgress;
		int maxProgress;
		ulong allSize;
		int allLoadCount;
		LoadingController loading;

		IEnumerator loadCorutine;
		/// <summary>
		/// isLoading blocks a second Load until Close; the waits in Loading read isCancel.
		/// </summary>
		bool isLoading;
		bool isCancel;

		public AllAssetLoader ()
		{
		}

		public static AllAssetLoader SharedInstance ()
		{
			if (instance == null) {
				allAssetLoader = new GameObject ("allAssetLoader");
				instance = allAssetLoader.AddComponent<AllAssetLoader> ();
			}
			return instance;
		}

		public static void DestroyInstance ()
		{
			if (instance != null) {
				UnityEngine.Object.Destroy (instance.gameObject);
			}
			instance = null;
		}

		/// <summary>
		/// While paused the device sleeps per the system setting; on resume the screen is kept
		/// awake again, as in Awake.
		/// </summary>
		public void OnApplicationPause (bool pauseStatus)
		{
			if (pauseStatus) {
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			} else {
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}
		}

		public void Awake ()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		public void Cancel ()
		{
			isCancel = true;
		}

		/// <summary>
		/// Does nothing while a load is running. The view is created hidden, is shown only after
		/// Loading has set up its progress bar, and is removed by Close.
		/// </summary>
		public void Load ()
		{
			if (isLoading) {
				return;
			}	

			loading = UIManager.instance.AddView ("loading", null) as LoadingController;
			loading.gameObject.SetActive (false);

			isCancel = false;
			isLoading = true;					
			loadCorutine = Loading ();
			StartCoroutine (loadCorutine);
		}

		/// <summary>
		/// アセットバンドル名のリストを作る。
		/// </summary>
		public void CreateLoadingAssetBundleNameList ()
		{			
			// These early returns leave loadingList untouched (null on a fresh instance), so
			// Loading then closes at once and reports success.
			if (!AssetInfoMaster.ExistsInstance ()) {
				return;
			}

			Dictionary<string,LANVETIA.AssetBundle.AssetBundleInfoCollection.Info> allAssetBundleInfoDic;
			if (!AssetLoader.TryGetAllAssetBundleInfos (out allAssetBundleInfoDic)) {
				return;
			}

			// assetBundleゲット(滞在サイズで切る)
			loadingList = new List<List<string>> ();
			var names = new List<string> ();
			long size = 0;
			allSize = 0;
			allLoadCount = 0;
			foreach (var o in allAssetBundleInfoDic) {
				var name = o.Value.assetBundleName;

				// 除外リストに含まれてたら除外
				bool isIgnore = false;
				foreach (var ignoreName in AssetInfoMaster.SharedInstance().ignoreAllDownloadPrefixes) {
					if (name.StartsWith (ignoreName)) {						
						isIgnore = true;
						break;
					}
				}
				if (isIgnore) {
					continue;
				}

				// サウンドなら除外
				if (!Settings.SharedInstance().IsSoundOff () && SoundUtility.IsSoundOfAssetBundleName (name)) {
					continue;
				}
			
				var hash = o.Value.hash;
				// Only default archive entries are kept, and each is renamed to the client's
				// archive type, e.g. arc/default/x becomes arc/<type>/x. The renamed entry's hash
				// is used for the cache check and its name is queued, while the size still comes
				// from the default entry.
				if (name.StartsWith ("arc/")) { // アーカイブは、それ以外の環境を除外				
					if (!name.StartsWith ("arc/default/")) {
						continue;
					}
					// allassets.txtのhashがdefault環境で、assetloaderで読み込むときはpm_iphone/androidに変えているので、ハッシュ比較用にハッシュを取得する
					var assetBundleInfoArchiveEnvironment = Jalsato.Ville.ClientCapability.ArchiveType();
					name = name.Replace("/default/", "/" + assetBundleInfoArchiveEnvironment + "/");		
					LANVETIA.AssetBundle.AssetBundleInfoCollection.Info archiveAssetBundleInfo;
					if (!allAssetBundleInfoDic.TryGetValue(name, out archiveAssetBundleInfo)) {
						Debug.LogError("Cannot find asset bundle. " + name);
						continue;
					}
					hash = archiveAssetBundleInfo.hash;
				}

				// すでにdref/キャッシュにあるならスキップ
				if (SingletonMonoBehaviour<AssetLoader>.Instance.IsAssetBundleCached (name, hash)) {
					continue;
				}

				// The current batch is closed before adding a bundle that would push it over the
				// limit. An empty batch always takes the bundle, so an oversized bundle gets a
				// batch of its own. With a limit of 100 and sizes 60, 50, 120, the batches are
				// [60], [50], [120].
				if (names.Count > 0 && size + o.Value.size > AssetLoader.GetLimitOfDownloadSize ()) {
					loadingList.Add (names);
					names = new List<string> ();
					size = 0;							
				}
			
				names.Add (name);
				size += o.Value.size;					
				allSize += (ulong)o.Value.size;	
				++allLoadCount;
			}
			if (names.Count > 0) {
				loadingList.Add (names);
				size = 0;
			}

			// One extra step covers the initial phase in Loading; three batches give a maximum of
			// 4.
			maxProgress = loadingList.Count + 1;
		}

		IEnumerator Loading ()
		{
			if (loadingList != null && loadingList.Count > 0) {				
				// アセットの初期化
				AssetLoader.Clear (AssetLoader.AssetType.None);
				// Loaded assets and sound caches are released and memory collected before
				// UnloadUnusedAssets runs. The same sequence follows each phase below, so every
				// phase starts from freed memory.
				SoundUtility.ReleaseAllCacheAndAssetBundles ();				
				ExeGC ();
				yield return null;
				yield return Resources.UnloadUnusedAssets ();

				// プログレスバー初期化(バーの空文字をセット)
				currentProgress = 1;
				loading.progressBarWidget.Init (true);
				loading.InitForDownloadAllAsset (Cancel);
				loading.progressBarWidget.SetProgress (currentProgress, maxProgress);					
				// 先にプログレスバーをセット
				loading.progressBarWidget.Set(99);
				loading.gameObject.SetActive (true);

				// サーバ通信が行われている間は、通信完了までアセットのローディングが止まるので
				// サーバ通信前に、アセットのローディングを始めておく
				SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
				loading.SetLoadingDataList();
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

				yield return null;

				// シーンをロード
				while (!AssetLoader.allAssetsReady && !isCancel) {
					loading.progressBarWidget.Set(99);
					yield return null;
				}					

				loading.progressBarWidget.Set(100);
				yield return new WaitForSeconds (.5f);

				// Releases whatever the initial phase loaded before the batch downloads begin.
				AssetLoader.Clear(AssetLoader.AssetType.None);
				SoundUtility.ReleaseAllCacheAndAssetBundles ();				
				ExeGC ();
				yield return null;
				yield return Resources.UnloadUnusedAssets ();

				// アセットロード
				if (!isCancel) {
					// Each batch runs load, poll and unload in turn. A cancel during the initial
					// phase skips every batch.
					foreach (var target in loadingList) {
						// プログレスバー初期化(バーの空文字をセット)
						currentProgress++;
						loading.progressBarWidget.Init (true);
						loading.progressBarWidget.SetProgress (currentProgress, maxProgress);
						loading.progressBarWidget.Set(1);
						// アセットロード
						var loadNames = target.ToArray ();						
						AssetLoader.LoadAssets (loadNames, AssetLoader.AssetType.None, true);						

						// 本当の%を出す関数を起動
						SingletonMonoBehaviour<AssetLoader>.Instance.StartMeasureLoadingProgress();

						yield return null;

						// シーンをロード
						while (!AssetLoader.allAssetsReady && !isCancel) {
							// プログレスバーの%を更新
							loading.progressBarWidget.Set(Mathf.Min( SingletonMonoBehaviour<AssetLoader>.Instance.GetMeasureLoadingProgress(), 98));
							// Polls every half second. The cap of 98 just above keeps 99 and 100
							// for after the unload.
							yield return new WaitForSeconds(0.5f);
						}

						if (isCancel) {
							// アーカイブのときもコールバックが返ってくる際にisCancelがfalseのことがあるので、
							// キャンセルイベントが起きていたとしてもUnloadAssetsさせる
								yield return null;
								AssetLoader.UnloadAssets (loadNames, true);
								foreach (var str in target) {
									if (SoundUtility.IsSoundOfAssetBundleName (str)) { // サウンドが途中にある場合は除去
										SoundUtility.ReleaseCacheAndAssetBundle (str);
									}
								}
								yield return null;
								ExeGC ();
								yield return null;
								yield return Resources.UnloadUnusedAssets ();
							// Leaves the batch loop, so later batches are never loaded and Close
							// reports false.
							break;
						}

						loading.progressBarWidget.Set(99);
						// Dref保存、Sndキャッシュ解放
						AssetLoader.UnloadAssets (loadNames, true);
						foreach (var str in target) {
							if (SoundUtility.IsSoundOfAssetBundleName (str)) { // サウンドが途中にある場合は除去
								SoundUtility.ReleaseCacheAndAssetBundle (str);
							}
						}
						yield return null;
						ExeGC ();
						yield return null;
						yield return Resources.UnloadUnusedAssets ();
						loading.progressBarWidget.Set(100);
						yield return new WaitForSeconds (.5f);
					}
				}	
					
			} else {
				// Nothing to download: one frame passes, then Close reports success, since Load
				// cleared isCancel.
				yield return null;
			}

			Close ();
		}

		/// <summary>
		/// Totals set by the last CreateLoadingAssetBundleNameList run: summed size and number of
		/// queued bundles.
		/// </summary>
		public ulong GetLoadingSize() {
			return allSize;
		}

		public int GetLoadingCount() {
			return allLoadCount;
		}

		/// <summary>アセットローダ終了時の処理</summary>
		void Close ()
		{
			// Expects loading to have been set by Load. The sleep setting is restored and the view
			// removed. onFinish is invoked and cleared before DestroyInstance, so during the
			// callback the instance is still this one.
			loading.gameObject.SetActive (false);
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			if (instance != null) {
				if (loading != null) {
					loading.Clear ();
				}
				UIManager.instance.RemoveView (loading);
				loading = null;
				allAssetLoader = null;
				loadCorutine = null;
			}
			if (onFinish != null) {
				onFinish (!isCancel);
				onFinish = null;
			}
			isCancel = false;
			isLoading = false;
			AllAssetLoader.DestroyInstance ();
		}
			
		void ExeGC ()
		{			
			// Runs a full collection seven times in a row; callers follow it with a yield and
			// Resources.UnloadUnusedAssets.
			for (int i = 0; i < 7; i++) {
				GC.Collect ();
			}						
		}
	}

}
