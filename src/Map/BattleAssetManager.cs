/*
 * Works out which assets a battle needs, downloads their asset bundles in stages, and builds
 * pooled objects from them while a loading bar shows progress. Preload starts three enumerators
 * that Update advances by hand once per frame. Downloading first parses the BattleInfo into count
 * tables, then loads bundle groups in order and moves downloadState forward. Pooling waits on
 * downloadState before each group of pools and moves poolState forward, and ToProgressing mirrors
 * both states on the bar. Pool requests that carry a background count are queued, and
 * BackgroundPooling fills them after the main pooling ends. Refresh clears the parse results and
 * marks a second pooling, so a later Preload skips the pools that survive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Ville;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
/// <summary>
/// Lives on its own GameObject, created lazily by SharedInstance. Its main loading enumerators are
/// stepped from Update rather than run by StartCoroutine. Only the per-asset child pool coroutines
/// go through StartCoroutine.
/// </summary>
public class BattleAssetManager : MonoBehaviour
{
	/// <summary>
	/// Loaded in the first download stage for every battle, tutorial stages included.
	/// </summary>
	public static readonly string[] battleCommonAssetBundles =
	{
		"effects/common.unity3d",
		"effects/other.unity3d",
		"effects/attack0.unity3d",
	};

	/// <summary>
	/// Added to the first download stage only when the stage is not a tutorial. Pooling skips
	/// PoolItem under the same condition, so the item bundle and the item pools stay in step.
	/// </summary>
	public static readonly string[] battleCommonAssetBundlesIgnoreTutorial =
	{
		"items/item.unity3d",
	};

	/// <summary>
	/// Holds the huge boss found while parsing stage objects. Only one is kept: each huge boss
	/// object parsed replaces the previous one. A null value means no boss model, boss effect, boss
	/// sound or huge-boss performance bundle is requested.
	/// </summary>
	class HugeBossInfo
	{
		public int assetId;
		public Asset.Type assetType;
	}

	/// <summary>
	/// Sets poolWaitCount through ChangePoolSpeed, which is how many objects the pool coroutines
	/// together instantiate before yielding a frame. HIGH is used while the loading screen is up
	/// and MIDDLE for background pooling.
	/// </summary>
	public enum PoolSpeed
	{
		LOW,
		MIDDLE,
		HIGH,
	}

	/// <summary>
	/// Sizes for one asset's pool. limitPoolNum is the cap given to the pool, setupPoolNum is how
	/// many instances are created now, and backgroundPoolNum is how many BackgroundPooling creates
	/// later.
	/// </summary>
	class PoolInfo
	{
		public bool isBackgroundPool;
		public string assetName;
		public int limitPoolNum;
		public int setupPoolNum;
		public int backgroundPoolNum;
		public int elementId;

		/// <summary>
		/// Passes the table's own LimitPoolNumber as the needed count, so in normal mode the limit
		/// is exactly the table value.
		/// </summary>
		public void SetInfo(AssetInfo.Effect refInfo, bool isSaveMode, int element = 0)
		{
			SetInfo(refInfo, refInfo.LimitPoolNumber, isSaveMode, element);
		}

		/// <summary>
		/// In normal mode every count is clamped by the one before it. For example, a table limit
		/// of 10, setup 5 and background 4 with needNum 3 gives limit 3, setup 3 and background
		/// min(0, 4) = 0. With needNum 20 it gives limit 10, setup 5 and background min(5, 4) = 4.
		/// In save mode the three save columns are copied as they are, and needNum is not
		/// consulted.
		/// </summary>
		public void SetInfo(AssetInfo.Effect refInfo, int needNum, bool isSaveMode, int element = 0)
		{
			assetName = refInfo.AssetName;
			if (isSaveMode)
			{
				limitPoolNum = refInfo.LimitPoolNumberSave;
				setupPoolNum = refInfo.SetupPoolNumberSave;
				backgroundPoolNum = refInfo.BgLoadPoolNumberSave;
			}
			else
			{
				limitPoolNum = Mathf.Min(refInfo.LimitPoolNumber, needNum);
				setupPoolNum = Mathf.Min(refInfo.SetupPoolNumber, limitPoolNum);
				backgroundPoolNum = Mathf.Min((limitPoolNum - setupPoolNum), refInfo.BgLoadPoolNumber);
			}

			elementId = element;
			isBackgroundPool = false;
		}

		public void SetInfo(string asset, int limit, int setup, int back, int element = 0)
		{
			assetName = asset;
			limitPoolNum = limit;
			setupPoolNum = setup;
			backgroundPoolNum = back;
			elementId = element;
			isBackgroundPool = false;
		}

		/// <summary>
		/// Turns a foreground request into a background one whose setup count is the original
		/// background count, so the pool coroutine instantiates that many later. Setting
		/// isBackgroundPool makes the pool coroutines skip resetting the limit and skip queueing
		/// again, which is what lets the background queues drain.
		/// </summary>
		public void SetBackgroundInfo(PoolInfo info)
		{
			assetName = info.assetName;
			limitPoolNum = info.limitPoolNum;
			setupPoolNum = info.backgroundPoolNum;
			backgroundPoolNum = info.backgroundPoolNum;
			elementId = info.elementId;
			isBackgroundPool = true;
		}

		public void SetBackgroundInfo(string asset, int limit, int setup, int back, int element = 0)
		{
			assetName = asset;
			limitPoolNum = limit;
			setupPoolNum = setup;
			backgroundPoolNum = back;
			elementId = element;
			isBackgroundPool = true;
		}
	}

	/// <summary>
	/// The order of members matters. Pooling waits with &lt; comparisons against these values, and
	/// ToProgressing uses the ordinal as the bar step. Ready(1) through FinishNeedPoolObjects2(6)
	/// are shown out of downloadProgressMax 6, and FinishAll ends the loop.
	/// </summary>
	public enum DownloadState
	{
		None,
		Ready,
		FinishCommon,
		FinishFTMesh,
		FinishEarlyPoolObjects,
		FinishNeedPoolObjects,
		FinishNeedPoolObjects2,
		FinishAll,
	}

	/// <summary>
	/// Ordinals are bar steps during pooling. Ready(1) through FinishEarlyPoolObjects(4) are shown
	/// out of GetMaxProgress, which is 4, and FinishAll(5) ends the pooling part of ToProgressing.
	/// </summary>
	public enum PoolState
	{
		None,
		Ready,
		FinishCommon,
		FinishFTMesh,
		FinishEarlyPoolObjects,
		FinishAll,
	}

	/// <summary>
	/// Normal attack effect names for one weapon category, used by PoolNormalAttackEffect. The
	/// entries at index 0 and 1 get one extra limit slot and one background instance.
	/// </summary>
	private static readonly string[] largeSwordNormalAttackAssetNames =
	{
		"eff_attack_largesword01_0",
		"eff_attack_largesword02_0",
		"eff_attack_largesword03_0",
		"eff_attack_largesword04_0",
		"eff_attack_largesword05_0",
	};

	private static readonly string[] doubleSwordNormalAttackAssetNames =
	{
		"eff_attack_dualsword01_0",
		"eff_attack_dualsword02_0",
		"eff_attack_dualsword03_0",
		"eff_attack_dualsword04_0",
		"eff_attack_dualsword05_0",
	};

	private static readonly string[] hammerNormalAttackAssetNames =
	{
		"eff_attack_hammer01_0",
		"eff_attack_hammer02_0",
		"eff_attack_hammer03_0",
		"eff_attack_hammer04_0",
	};

	private static readonly string[] knuckleNormalAttackAssetNames =
	{
		"eff_attack_knuckle01_0",
		"eff_attack_knuckle02_0",
		"eff_attack_knuckle03_0",
		"eff_attack_knuckle04_0",
		"eff_attack_knuckle05_0",
		"eff_attack_knuckle06_0",
	};

	/// <summary>
	/// Cleared only by DestroyInstance. While it is set, SharedInstance returns the same component.
	/// </summary>
	private static BattleAssetManager instance;
	/// <summary>
	/// Passed to AssetLoader for most bundle groups. It is set to 0 on small-memory devices. It
	/// also decides whether FTMesh data is built in Downloading and its bundles unloaded there (0),
	/// or whether the bundles stay loaded and Pooling builds the data (above 0).
	/// </summary>
	private int cachingSpan = 1;

	BattleInfo battleInfo;

	/// <summary>
	/// Matches the six download steps ToProgressing displays, Ready through FinishNeedPoolObjects2.
	/// </summary>
	int downloadProgressMax = 6;
	/// <summary>
	/// These four enumerators are advanced by Update through MoveNext while their matching flag is
	/// set. Clearing the flag or the reference stops them.
	/// </summary>
	IEnumerator downloader;
	IEnumerator progresser;
	IEnumerator pooler;
	IEnumerator backgroundPooler;
	/// <summary>
	/// Hold the most recent child coroutines started with StartCoroutine. poolerChild1 is a group
	/// started by Pooling or BackgroundPooling, and poolerChild2 is a single pool job inside a
	/// group.
	/// </summary>
	IEnumerator poolerChild1;
	IEnumerator poolerChild2;
	/// <summary>
	/// Every child coroutine started during pooling is added here. AllStopCoroutine, the end of
	/// Pooling and the end of BackgroundPooling use it to stop them.
	/// </summary>
	List<IEnumerator> poolCoroutineList;

	bool isDownLoading;
	bool isPooling;
	bool isProgressing;
	bool isBackgroundPooling;
	/// <summary>
	/// Read by IsFinish. It becomes true when ToProgressing completes, or at once when Preload gets
	/// null info.
	/// </summary>
	bool finishedProgressing;

	HugeBossInfo hugeBossInfo;
	/// <summary>
	/// Only Refresh sets this, to true. Afterwards Pooling skips the common effect, item, normal
	/// attack, FTMesh, skill, boss, strong enemy, gimmick and special attack pools, and Downloading
	/// skips building FTMesh data.
	/// </summary>
	bool isSecondTimePooling;
	/// <summary>
	/// Each table maps a master asset id, effect id or weapon id to a summed instance count built
	/// up by the Parse and Add methods. For example, two players and three enemies with the same
	/// weapon give that weapon a count of 5.
	/// </summary>
	private Dictionary<int, int> hasWeaponCharacterList = new Dictionary<int, int>();
	private Dictionary<int, int> noWeaponCharacterList = new Dictionary<int, int>();
	private Dictionary<int, int> hasEffectGimmickList = new Dictionary<int, int>();
	/// <summary>
	/// Sets only record presence. Their models are loaded as bundles, but no counts are needed for
	/// them.
	/// </summary>
	private HashSet<int> noEffectGimmickList = new HashSet<int>();
	private HashSet<int> itemBoxObjectList = new HashSet<int>();
	private Dictionary<int, int> weaponLists = new Dictionary<int, int>();
	private HashSet<int> soldierList = new HashSet<int>();
	private Dictionary<int, int> skillEffectList = new Dictionary<int, int>();
	private Dictionary<int, int> specialAttackEffectList = new Dictionary<int, int>();
	private Dictionary<int, int> enemySpAttackEffectList = new Dictionary<int, int>();
	/// <summary>
	/// Keyed by the first two underscore-separated parts of a weapon-less enemy's asset name, so
	/// enemies that share that prefix share one effect count.
	/// </summary>
	private Dictionary<string, int> strongEnemiesNormalEffectList = new Dictionary<string, int>();
	/// <summary>
	/// Maps an item's master asset id to a fixed pool size of 8, or 5 in energy-save or
	/// small-memory mode. ParseItems sets the value directly rather than summing it.
	/// </summary>
	private Dictionary<int, int> dropItemList = new Dictionary<int, int>();
	private HashSet<int> playerCharacterAssetIds = new HashSet<int>();
	/// <summary>
	/// Total weapon count per category, including afterimage copies. PoolNormalAttackEffect reads
	/// it, capped at 2, to size the normal attack effect pools.
	/// </summary>
	private Dictionary<Weapon.Category, int> weaponCategoryList = new Dictionary<Weapon.Category, int>();

	DownloadState downloadState;
	PoolState poolState;
	LoadingProgressBarWidget loadingBar;
	int downloadProgress;

	/// <summary>
	/// poolPercent rises by ADD_POOL_PERCENT every UPDATE_POOL_DURATION seconds while Pooling
	/// waits, capped at 100, and is reset at each pool stage.
	/// </summary>
	const int ADD_POOL_PERCENT = 1;
	const float UPDATE_POOL_DURATION = 0.5f;
	int poolPercent;
	int poolProgress;
	float updatePoolRemainTime = UPDATE_POOL_DURATION;
	/// <summary>
	/// This value is passed to the bar's Set during each pool stage, capped at 99.
	/// </summary>
	int poolProgressMax = 4;

	/// <summary>
	/// Creates a GameObject named BattleAssetManager with this component on the first call, or on
	/// the first call after DestroyInstance.
	/// </summary>
	public static BattleAssetManager SharedInstance()
	{
		if (instance == null )
		{
			var gameObj = new GameObject("BattleAssetManager");
			instance = gameObj.AddComponent<BattleAssetManager>();
		}
		return instance;
	}

	/// <summary>
	/// Tears down the coroutines, the pools and the GameObject, then drops the reference so the
	/// next SharedInstance builds a fresh component.
	/// </summary>
	public static void DestroyInstance()
	{
		if (instance != null)
		{
			instance.Destroy();
			instance = null;
		}
	}

	/// <summary>
	/// Keeps the component and its effect, bullet, item and FTMesh pools, but clears the parse
	/// results and the weapon pool for the next Preload.
	/// </summary>
	public static void RefreshInstance()
	{
		if (instance != null)
		{
			instance.Refresh();
		}
	}

	public HashSet<int> GetSoldierList()
	{
		return soldierList;
	}

	/// <summary>
	/// Run on every Preload. Small-memory devices get cachingSpan 0. The pool singletons are then
	/// created, and any running BackgroundPoolManager is stopped so it does not compete with this
	/// loading.
	/// </summary>
	void Init()
	{
		if (ClientCapability.IsMemorySizeSmall())
		{
			cachingSpan = 0;
		}
		else
		{
			cachingSpan = 1;
		}
		FieldObjectUIContainer.CreateInstance();
		FieldObjectUIContainer.GetInstance().ShowAll();
		FTMeshPool.CreateInstance();
		EffectPool.CreateInstance();
		BulletPool.CreateInstance();
		ItemModelPool.CreateInstance();
		WeaponModelPool.CreateInstance();
		MeshEffectParameterCache.CreateInstance();
		if (BackgroundPoolManager.ExistInstance())
		{
			BackgroundPoolManager.GetInstance().Stop();
		}
	}

	/// <summary>
	/// The coroutines are stopped first, so that no child pool job keeps reading tables while they
	/// are cleared below.
	/// </summary>
	void Refresh()
	{
		AllStopCoroutine();
		FieldObjectUIContainer.RefreshInstance();
		// The weapon pool is destroyed here and recreated by Init on the next Preload. This is why
		// PoolWeapons runs even when isSecondTimePooling is set.
		DestoryModelPoolInstance();
		FTMeshResourceCache.SharedInstance().UnloadCachedMesh();
		isSecondTimePooling = true;
		hugeBossInfo = null;
		hasWeaponCharacterList.Clear();
		noWeaponCharacterList.Clear();
		hasEffectGimmickList.Clear();
		noEffectGimmickList.Clear();
		itemBoxObjectList.Clear();
		weaponLists.Clear();
		soldierList.Clear();
		skillEffectList.Clear();
		specialAttackEffectList.Clear();
		enemySpAttackEffectList.Clear();
		strongEnemiesNormalEffectList.Clear();
		dropItemList.Clear();
		playerCharacterAssetIds.Clear();
		weaponCategoryList.Clear();
		// Cleared so that CreateFTMeshInfo does not append a second copy of each mesh key on the
		// next Downloading.
		usingFTMeshes.Clear();
	}

	/// <summary>
	/// Full teardown used by DestroyInstance. The parameterless name differs from
	/// Object.Destroy(Object), so the last call resolves to Unity's Object.Destroy and removes the
	/// GameObject.
	/// </summary>
	void Destroy()
	{
		AllStopCoroutine();
		FieldObjectUIContainer.RefreshInstance();
		DestoryEffectPoolInstance();
		DestoryItemPoolInstance();
		DestoryModelPoolInstance();
		DestoryFTMeshPoolInstance();
		Destroy(gameObject);
	}

	/// <summary>
	/// The Update-driven enumerators are stopped by dropping their references and clearing their
	/// flags. StopCoroutine is what ends the children started through StartCoroutine.
	/// </summary>
	private void AllStopCoroutine()
	{
		if (downloader != null)
		{
			StopCoroutine(downloader);
			downloader = null;
		}
		isDownLoading = false;
		if (progresser != null)
		{
			StopCoroutine(progresser);
			progresser = null;
		}
		isProgressing = false;
		if (pooler != null)
		{
			StopCoroutine(pooler);
			pooler = null;
		}
		isPooling = false;
		if (backgroundPooler != null)
		{
			StopCoroutine(backgroundPooler);
			backgroundPooler = null;
		}
		isBackgroundPooling = false;
		if (poolerChild1 != null)
		{
			StopCoroutine(poolerChild1);
			poolerChild1 = null;
		}
		if (poolerChild2 != null)
		{
			StopCoroutine(poolerChild2);
			poolerChild2 = null;
		}
		// Each child in the list is stopped. The list is then dropped, and Pooling or
		// BackgroundPooling create a new one when they next run.
		if (poolCoroutineList != null)
		{
			foreach (var coroutine in poolCoroutineList)
			{
				if (coroutine == null)
				{
					continue;
				}
				StopCoroutine(coroutine);
			}
			poolCoroutineList = null;
		}
	}

	private void DestoryEffectPoolInstance()
	{
		EffectPool.DestroyInstance();
		BulletPool.DestroyInstance();
	}

	private void DestoryItemPoolInstance()
	{
		ItemModelPool.DestroyInstance();
	}

	private void DestoryModelPoolInstance()
	{
		WeaponModelPool.DestroyInstance();
	}

	/// <summary>
	/// Clears the per-scene mesh cache, then ReleaseMeshData destroys the shared material and
	/// unloads the resource cache.
	/// </summary>
	private void DestoryFTMeshPoolInstance()
	{
		MeshEffectParameterCache.DestroyInstance();
		FTMesh.SceneMeshCacheClear();
		ReleaseMeshData();
	}

	/// <summary>
	/// Pairs of archive key and mesh key built by CreateFTMeshInfo. The same list drives the FTMesh
	/// bundle load and unload, CreateFTMeshData, PoolFTMesh, and the meshes given to each pooled
	/// mesh object.
	/// </summary>
	List<MeshAssetKeys> usingFTMeshes = new List<MeshAssetKeys>();

	/// <summary>
	/// True once the loading bar has walked through every download and pool stage, or immediately
	/// after Preload with null info.
	/// </summary>
	public bool IsFinish()
	{
		return finishedProgressing;
	}

	/// <summary>
	/// Called by Unity every frame. The downloader is stepped before the pooler, so a stage change
	/// made by Downloading in a frame is seen by Pooling in that same frame.
	/// </summary>
	public void Update()
	{
		if (isDownLoading && downloader != null)
		{
			downloader.MoveNext();
		}

		if (isPooling && pooler != null)
		{
			pooler.MoveNext();
		}

		if (isProgressing && progresser != null)
		{
			progresser.MoveNext();
		}

		if (isBackgroundPooling && backgroundPooler != null)
		{
			backgroundPooler.MoveNext();
		}
	}

	/// <summary>
	/// With null info, every state is set to finished and nothing is loaded, so IsFinish is true at
	/// once. Init still runs in both cases, and background pooling is held off until Pooling starts
	/// it.
	/// </summary>
	public void Preload(BattleInfo info, LoadingProgressBarWidget loadBar)
	{
		loadingBar = loadBar;
		Init();
		if (info != null)
		{
			battleInfo = info;
			downloadState = DownloadState.Ready;
			downloader = Downloading();
			isDownLoading = true;
			poolState = PoolState.Ready;
			pooler = Pooling();
			isPooling = true;
			progresser = ToProgressing();
			isProgressing = true;
			finishedProgressing = false;
		}
		else
		{
			downloadState = DownloadState.FinishAll;
			isDownLoading = false;
			poolState = PoolState.FinishAll;
			isPooling = false;
			isProgressing = false;
			finishedProgressing = true;
		}
		isBackgroundPooling = false;
	}

	/// <summary>
	/// Parsing runs first, because every later bundle list is built from the parsed tables. Each
	/// stage queues bundles, restarts the loader's progress measure, polls allAssetsReady once per
	/// frame, then publishes the new downloadState and yields one frame so the other enumerators
	/// see it.
	/// </summary>
	private IEnumerator Downloading()
	{
		FTMesh.SceneMeshCacheClear();
		ParsePlayers();
		ParseStageObjects();
		ParseItems();
		CreateFTMeshInfo();
		LoadCommonBattleAssetBundle();
		AssetLoader.Instance.StartMeasureLoadingProgress();
		while (!AssetLoader.allAssetsReady) yield return null;
		downloadState = DownloadState.FinishCommon;
		yield return null;
		LoadFTMeshAssetBundle();
		AssetLoader.Instance.StartMeasureLoadingProgress();
		while (!AssetLoader.allAssetsReady) yield return null;
		// On the first pooling with cachingSpan 0, mesh data is built straight from the
		// just-loaded bundles, and the bundles are unloaded and memory collected before the next
		// stage. With caching, the bundles stay loaded and Pooling builds the data when it reaches
		// that stage.
		if (!isSecondTimePooling)
		{
			if( cachingSpan <= 0 ) {
				CreateFTMeshData();
				downloadState = DownloadState.FinishFTMesh;
				yield return null;
				UnloadFTMeshAssetBundle();
				GC.Collect();
				yield return Resources.UnloadUnusedAssets();
			}else{
				downloadState = DownloadState.FinishFTMesh;
				yield return null;
			}
		}
		else
		{
			downloadState = DownloadState.FinishFTMesh;
			yield return null;
		}
		LoadEarlyPoolObjectAssetBundle();
		AssetLoader.Instance.StartMeasureLoadingProgress();
		while (!AssetLoader.allAssetsReady) yield return null;
		downloadState = DownloadState.FinishEarlyPoolObjects;
		yield return null;
		LoadNeedPoolObjectAssetBundle();
		AssetLoader.Instance.StartMeasureLoadingProgress();
		while (!AssetLoader.allAssetsReady) yield return null;
		downloadState = DownloadState.FinishNeedPoolObjects;
		yield return null;
		// Performance and sound bundles share one stage. LoadSoundAssetBundle may add nothing when
		// sound is off.
		LoadPerformanceAssetBundle();
		LoadSoundAssetBundle();
		AssetLoader.Instance.StartMeasureLoadingProgress();
		while (!AssetLoader.allAssetsReady) yield return null;
		downloadState = DownloadState.FinishNeedPoolObjects2;
		yield return null;
		// Stage and UI loads share the last stage. The stage bundle is loaded one at a time
		// through LoadAsset.
		LoadStageAssetBundle();
		LoadUIAssetBundle();
		AssetLoader.Instance.StartMeasureLoadingProgress();
		while (!AssetLoader.allAssetsReady) yield return null;
		downloadState = DownloadState.FinishAll;
		yield return null;
		// Once this is cleared, Update stops stepping the finished enumerator.
		isDownLoading = false;
	}

	/// <summary>
	/// Each group runs as a child coroutine and reports back through a callback that clears the
	/// local wait flag. While waiting, the pool percent is updated every frame.
	/// </summary>
	private IEnumerator Pooling()
	{
		bool wait;
		// Resets the counter before a stage. PoolInit then sets HIGH speed and clears the shared
		// per-frame instantiation counter.
		StartMeasurePoolingPercent();
		PoolInit();

		poolCoroutineList = new List<IEnumerator>();
		wait = true;
		// The UI parts come from FieldObjectUIContainer prefabs and need no downloaded bundle, so
		// they are pooled before the common bundles finish. The do-while yields at least one frame
		// even if the child finishes inside StartCoroutine.
		poolerChild1 = PoolFieldObjectUIParts( () => wait = false );
		poolCoroutineList.Add(poolerChild1);
		StartCoroutine(poolerChild1);
		do
		{
			UpdateMeasurePoolingPercent();
			yield return null;
		} while (wait);
		// Common effect and item pools read prefabs from the common bundles, so this waits for
		// FinishCommon.
		while (downloadState < DownloadState.FinishCommon)
		{
			UpdateMeasurePoolingPercent();
			yield return null;
		}
		if (!isSecondTimePooling ){
			wait = true;
			poolerChild1 = PoolCommonEffect( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
			if (!battleInfo.IsTutorialStage()){
				wait = true;
				poolerChild1 = PoolItem( () => wait = false );
				poolCoroutineList.Add(poolerChild1);
				StartCoroutine(poolerChild1);
				do
				{
					UpdateMeasurePoolingPercent();
					yield return null;
				} while (wait);
			}
			wait = true;
			poolerChild1 = PoolNormalAttackEffect( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
		}
		poolState = PoolState.FinishCommon;

		StartMeasurePoolingPercent();
		while (downloadState < DownloadState.FinishFTMesh) {
			UpdateMeasurePoolingPercent();
			yield return null;
		}
		// When caching is on, Downloading left the FTMesh bundles loaded, so the mesh data is
		// built here just before the mesh objects are pooled.
		if (!isSecondTimePooling ){
			if( cachingSpan > 0 ){
				CreateFTMeshData();
			}
			wait = true;
			poolerChild1 = PoolFTMesh( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
		}

		poolState = PoolState.FinishFTMesh;
		StartMeasurePoolingPercent();
		// Weapon and skill prefabs come from the early-pool bundles, so both wait for that
		// download stage.
		while (downloadState < DownloadState.FinishEarlyPoolObjects) {
			UpdateMeasurePoolingPercent();
			yield return null;
		}
		wait = true;
		poolerChild1 = PoolWeapons( () => wait = false );
		poolCoroutineList.Add(poolerChild1);
		StartCoroutine(poolerChild1);
		do
		{
			UpdateMeasurePoolingPercent();
			yield return null;
		} while (wait);

		if (!isSecondTimePooling ){
			wait = true;
			poolerChild1 = PoolSkillEffects( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
		}

		poolState = PoolState.FinishEarlyPoolObjects;
		StartMeasurePoolingPercent();
		// Boss, strong enemy, gimmick and special attack pools need the bundles from
		// LoadNeedPoolObjectAssetBundle, so they wait for FinishNeedPoolObjects. Performance,
		// sound, stage and UI bundles may still be downloading after this point.
		while (downloadState < DownloadState.FinishNeedPoolObjects) {
			UpdateMeasurePoolingPercent();
			yield return null;
		}
		if (!isSecondTimePooling ){
			wait = true;
			poolerChild1 = PoolHugeBossEffects( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
			wait = true;
			poolerChild1 = PoolStrongEnemyEffects( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
			wait = true;
			poolerChild1 = PoolGimmickEffects( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
			wait = true;
			poolerChild1 = PoolSpecialAttackEffects( () => wait = false );
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do
			{
				UpdateMeasurePoolingPercent();
				yield return null;
			} while (wait);
		}
		// By this point every child has called back. Clearing the list lets BackgroundPooling
		// reuse it.
		foreach (var coroutine in poolCoroutineList)
		{
			StopCoroutine(coroutine);
		}
		poolCoroutineList.Clear();

		// Background pooling then instantiates about 4 objects per frame instead of the 20 or 40
		// used during loading.
		ChangePoolSpeed(PoolSpeed.MIDDLE);
		// From now on Update steps BackgroundPooling. Setting PoolState.FinishAll also lets
		// ToProgressing finish.
		backgroundPooler = BackgroundPooling();
		isBackgroundPooling = true;
		poolState = PoolState.FinishAll;
		isPooling = false;
	}

	/// <summary>
	/// Drains the effect queue, then the bullet queue, then the item queue, one request at a time,
	/// with a yielded frame before each. Queued entries are background requests, so the pool jobs
	/// do not enqueue them again and each loop ends.
	/// </summary>
	private IEnumerator BackgroundPooling()
	{
		bool wait = true;
		if (poolCoroutineList == null) {
			poolCoroutineList = new List<IEnumerator>();
		}
		while (backgroundPoolEffectInfo.Count > 0) {
			yield return null;
			wait = true;
			PoolInfo poolInfo = backgroundPoolEffectInfo.Dequeue();
			poolerChild1 = PoolEffect(poolInfo, () => wait = false);
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do {
				yield return null;
			} while (wait);
		}
		backgroundPoolEffectInfo.Clear();
		while (backgroundPoolBulletInfo.Count > 0) {
			yield return null;
			wait = true;
			PoolInfo poolInfo = backgroundPoolBulletInfo.Dequeue();
			poolerChild1 = PoolBullet(poolInfo, () => wait = false);
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do {
				yield return null;
			} while (wait);
		}
		backgroundPoolBulletInfo.Clear();
		while (backgroundPoolItemInfo.Count > 0) {
			yield return null;
			wait = true;
			PoolInfo poolInfo = backgroundPoolItemInfo.Dequeue();
			poolerChild1 = PoolItemModel(poolInfo, () => wait = false);
			poolCoroutineList.Add(poolerChild1);
			StartCoroutine(poolerChild1);
			do {
				yield return null;
			} while (wait);
		}
		backgroundPoolItemInfo.Clear();
		yield return null;
		// Every child started here has finished. They are stopped in reverse and the list cleared,
		// leaving nothing running when the flag is cleared.
		for (int i = poolCoroutineList.Count - 1; i >= 0; i--) {
			StopCoroutine(poolCoroutineList[i]);
		}
		poolCoroutineList.Clear();
		isBackgroundPooling = false;
	}

	private void StartMeasurePoolingPercent()
	{
		poolPercent = 0;
	}

	/// <summary>
	/// The countdown is shared across stages and not reset by StartMeasurePoolingPercent. At 60
	/// frames per second it reaches zero about every 30 frames, so the percent rises by 1 each half
	/// second.
	/// </summary>
	private void UpdateMeasurePoolingPercent()
	{
		updatePoolRemainTime -= Time.deltaTime;
		if (updatePoolRemainTime > 0) return;
		poolPercent = Mathf.Min(poolPercent + ADD_POOL_PERCENT, 100);
		updatePoolRemainTime = UPDATE_POOL_DURATION;
	}

	/// <summary>
	/// Returns the ordinal of PoolState.FinishEarlyPoolObjects, which is 4, used as the pool step
	/// count on the bar.
	/// </summary>
	public static int GetMaxProgress()
	{
		return (int)Jalsato.Service.Noraneco.Map.BattleAssetManager.PoolState.FinishEarlyPoolObjects;
	}

	/// <summary>
	/// For each download stage, it resets the bar, sets the step, and shows the loader's measured
	/// progress capped at 99 until downloadState changes. It then sets 100 and waits for the bar to
	/// report finished. The pool stages are walked in the same way, and completion sets
	/// finishedProgressing.
	/// </summary>
	private IEnumerator ToProgressing()
	{
		while (downloadState != DownloadState.FinishAll)
		{
			loadingBar.Init(false);
			downloadProgress = (int)downloadState;
			loadingBar.SetProgress(downloadProgress, downloadProgressMax);
			do
			{
				// The cap keeps the bar below full until the stage really changes, even when the
				// loader already reports 100.
				loadingBar.Set(Mathf.Min((int)AssetLoader.Instance.GetMeasureLoadingProgress(), 99));
				yield return null;
			} while (downloadProgress == (int)downloadState);
			loadingBar.Set(100);
			do
			{
				yield return null;
			} while (!loadingBar.IsFinish());
		}
		while (poolState != PoolState.FinishAll)
		{
			loadingBar.Init(true);
			poolProgress = (int)poolState;
			loadingBar.SetProgress(poolProgress, GetMaxProgress());
			do
			{
				loadingBar.Set(Mathf.Min(poolProgressMax, 99));
				yield return null;
			} while (poolProgress == (int)poolState);
			loadingBar.Set(100);
			do
			{
				yield return null;
			} while (!loadingBar.IsFinish());
		}
		isProgressing = false;
		finishedProgressing = true;
	}

	/// <summary>
	/// The common list always includes the three common effect bundles. The item bundle is added
	/// only outside tutorial stages.
	/// </summary>
	private void LoadCommonBattleAssetBundle()
	{
		var loadAssetBundleNames = new List<string>();
		loadAssetBundleNames.AddRange(battleCommonAssetBundles);
		if (!battleInfo.IsTutorialStage()) {
			loadAssetBundleNames.AddRange(battleCommonAssetBundlesIgnoreTutorial);
		}
		AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, cachingSpan);
	}

	/// <summary>
	/// Character, weapon, motion controller and skill bundles load together as the early-pool
	/// stage.
	/// </summary>
	private void LoadEarlyPoolObjectAssetBundle()
	{
		var loadAssetBundleNames = new List<string>();
		LoadCharacterAndWeaponAssetBundle(loadAssetBundleNames);
		LoadSkillAssetBundle(loadAssetBundleNames);
		AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, cachingSpan);
	}

	/// <summary>
	/// Armed characters use the character bundle path. Weapon-less enemies use the strong enemy
	/// path, plus an effect bundle when the strong enemy effect table has their two-part prefix
	/// key.
	/// </summary>
	private void LoadCharacterAndWeaponAssetBundle(List<string> loadAssetBundleNames)
	{
		foreach (var kvp in hasWeaponCharacterList) {
			loadAssetBundleNames.Add(CharacterModel.GetAssetBundlePath(BaseModel.GetAssetName(kvp.Key)));
		}
		foreach (var kvp in noWeaponCharacterList) {
			var assetName = BaseModel.GetAssetName(kvp.Key);
			loadAssetBundleNames.Add(StrongEnemyModel.GetStrongEnemyAssetBundlePath(assetName));
			var ary = assetName.Split('_');
			if (ary.Length >= 2 && AssetInfoMaster.SharedInstance().strongEnemyEffects.ContainsKey(ary[0] + "_" + ary[1])) {
				loadAssetBundleNames.Add(EffectUtility.GetStrongEnemyEffectAssetBundlePath(assetName));
			}
		}
		// Several weapons can share one motion controller, so names are collected in a set and
		// each controller bundle is requested once.
		var motionControllerNames = new HashSet<string>();
		foreach (var kvp in weaponLists) {
			var weaponAssetName = WeaponModel.GetWeaponAssetNameByWeaponId(kvp.Key);
			loadAssetBundleNames.Add(WeaponModel.GetAssetBundlePath(weaponAssetName));
			var motionControllerName = WeaponModel.GetMotionControllerName(weaponAssetName, false);
			if (!string.IsNullOrEmpty(motionControllerName)) {
				motionControllerNames.Add(motionControllerName);
			}
		}
		foreach (var name in motionControllerNames) {
			loadAssetBundleNames.Add(WeaponModel.GetAssetBundlePathOfMotionController(name));
		}
	}

	private void LoadNeedPoolObjectAssetBundle()
	{
		var loadAssetBundleNames = new List<string>();
		LoadSpecialAttackAssetBundle(loadAssetBundleNames);
		LoadOtherModelAssetBundle(loadAssetBundleNames);
		AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, cachingSpan);
	}

	/// <summary>
	/// Boss SE is requested only when SE is allowed and the bundle exists. A gimmick effect path is
	/// added only once, since several gimmick models can yield the same path.
	/// </summary>
	private void LoadOtherModelAssetBundle(List<string> loadAssetBundleNames)
	{
		if (hugeBossInfo != null) {
			var assetName = BaseModel.GetAssetName(hugeBossInfo.assetId);
			loadAssetBundleNames.Add(HugeBossModel.GetAssetBundlePath(assetName));
			loadAssetBundleNames.Add(EffectUtility.GetBossEffectAssetBundlePath(assetName));
			if (Settings.SharedInstance().AllowedSE()) {
				var seBattleHugeBossKey = SoundUtility.GetAssetBundleName("se_battle_" + assetName);
				if (AssetLoader.Instance.ExistThisAssetBundle(seBattleHugeBossKey)) {
					loadAssetBundleNames.Add(seBattleHugeBossKey);
				}
			}
		}
		foreach (var kvp in hasEffectGimmickList) {
			var assetName = MasterAsset.GetAssetNameById(kvp.Key);
			loadAssetBundleNames.Add(BuildingModel.GetAssetBundlePath(assetName));
			if (AssetInfoMaster.SharedInstance().gimmickEffects.ContainsKey(AssetInfoMaster.GetGimmickKeyByModelName(assetName))) {
				var gimmickEffectKey = EffectUtility.GetGimmickEffectAssetBundlePath(assetName);
				if (!loadAssetBundleNames.Contains(gimmickEffectKey))
				{
					loadAssetBundleNames.Add(gimmickEffectKey);
				}
			}
		}
		foreach (var gimmickAssetId in noEffectGimmickList) {
			loadAssetBundleNames.Add(BuildingModel.GetAssetBundlePath(MasterAsset.GetAssetNameById(gimmickAssetId)));
		}
		foreach (var gimmickAssetId in itemBoxObjectList) {
			loadAssetBundleNames.Add(BuildingModel.GetAssetBundlePath(MasterAsset.GetAssetNameById(gimmickAssetId)));
		}
	}

	/// <summary>
	/// A skill's SE bundle is added only when SE is allowed and the loader reports that the bundle
	/// exists, so missing sounds do not enter the load list.
	/// </summary>
	private void LoadSkillAssetBundle(List<string> loadAssetBundleNames)
	{
		var skillAssetBundle = string.Empty;
		foreach (var kvp in skillEffectList) {
			skillAssetBundle = EffectUtility.GetAssetBundlePath(EffectUtility.GetSkillAssetName(kvp.Key), string.Empty);
			loadAssetBundleNames.Add(skillAssetBundle);
			if (Settings.SharedInstance().AllowedSE())
			{
				skillAssetBundle =  SoundUtility.GetAssetBundleName(SoundUtility.GetSkillAssetNameByEffectId(kvp.Key));
				if (AssetLoader.Instance.ExistThisAssetBundle(skillAssetBundle)){
					loadAssetBundleNames.Add(skillAssetBundle);
				}
			}
		}
	}

	/// <summary>
	/// Player special attacks get effect and optional SE bundles. Enemy special attacks get only
	/// their effect bundles.
	/// </summary>
	private void LoadSpecialAttackAssetBundle(List<string> loadAssetBundleNames)
	{
		var attackAssetBundle = string.Empty;
		foreach (var kvp in specialAttackEffectList) {
			attackAssetBundle = EffectUtility.GetAssetBundlePath(EffectUtility.GetSpecialAssetName(kvp.Key), string.Empty);
			loadAssetBundleNames.Add(attackAssetBundle);
			if (Settings.SharedInstance().AllowedSE())
			{
				attackAssetBundle =  SoundUtility.GetAssetBundleName(SoundUtility.GetSpAttackAssetNameByEffectId(kvp.Key));
				if (AssetLoader.Instance.ExistThisAssetBundle(attackAssetBundle)){
					loadAssetBundleNames.Add(attackAssetBundle);
				}
			}
		}
		foreach (var kvp in enemySpAttackEffectList) {
			attackAssetBundle = EffectUtility.GetAssetBundlePath(EffectUtility.GetSpecialAssetName(kvp.Key), string.Empty);
			loadAssetBundleNames.Add(attackAssetBundle);
		}
	}

	/// <summary>
	/// Returns without loading anything when sound is off. Otherwise SE, BGM and voice bundles are
	/// each gated by their own setting and loaded with caching span 0.
	/// </summary>
	private void LoadSoundAssetBundle()
	{
		if (Settings.SharedInstance().IsSoundOff()) {
			return;
		}
		var loadAssetBundleNames = new List<string>();
		if (Settings.SharedInstance().AllowedSE()) {
			loadAssetBundleNames.Add("sounds/se/battle.unity3d");
		}
		if (Settings.SharedInstance().AllowedBGM())
		{
			loadAssetBundleNames.Add("sounds/me/battle.unity3d");
			if (!string.IsNullOrEmpty(battleInfo.normalBGM) && !SoundUtility.IsLocalResourceBGMAssetName(battleInfo.normalBGM))
			{
				loadAssetBundleNames.Add(SoundUtility.GetAssetBundleName(battleInfo.normalBGM));
			}
			// The boss BGM is skipped when it equals the normal BGM, which avoids a second request
			// for the same bundle. It is also skipped when the BGM is empty or is a local
			// resource.
			if (battleInfo.normalBGM != battleInfo.bossBGM && !string.IsNullOrEmpty(battleInfo.bossBGM) && !SoundUtility.IsLocalResourceBGMAssetName(battleInfo.bossBGM))
			{
				loadAssetBundleNames.Add(SoundUtility.GetAssetBundleName(battleInfo.bossBGM));
			}
		}
		if (Settings.SharedInstance().AllowedVoice()) {
			loadAssetBundleNames.Add("sounds/voice/battle.unity3d");
			// Voice bundles are added only for armed characters whose reference name appears in
			// either voice table.
			foreach (var kvp in hasWeaponCharacterList) {
				var referenceName = BaseModel.GetReferenceName(kvp.Key);
				if (AssetInfoMaster.SharedInstance().playVoiceList.ContainsKey(referenceName) ||
				    AssetInfoMaster.SharedInstance().playGeneralCharacterVoiceList.ContainsKey(referenceName)) {
					loadAssetBundleNames.Add(SoundUtility.GetAssetBundleNameOfCharaBattleVoice(referenceName));
				}
			}
		}
		AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, 0);
	}

	private void LoadPerformanceAssetBundle()
	{
		var loadAssetBundleNames = new List<string>();
		// チュートリアルステージだけ先に読み込んでおく. 演出にかかる時間短縮のため.
		if (battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_002", 0)) {
			LoadEp2AssetBundle(loadAssetBundleNames);
			AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, 0);
		}else{
			LoadPerformanceAssetBundle(loadAssetBundleNames);
			AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, cachingSpan);
		}
	}

	/// <summary>
	/// A fixed set of performance, optional SE, character, weapon and motion bundles used only by
	/// the episode-2 tutorial branch.
	/// </summary>
	private void LoadEp2AssetBundle(List<string> loadAssetBundleNames)
	{
		var bundleName = BattlePerformance.GetBundleName("opening_bird");
		loadAssetBundleNames.Add(bundleName);
		bundleName = BattlePerformance.GetBundleName("opening_win");
		loadAssetBundleNames.Add(bundleName);
		if (Settings.SharedInstance().AllowedSE())
		{
			bundleName =  SoundUtility.GetAssetBundleNameOfPerformance("opening_bird");
			if (AssetLoader.Instance.ExistThisAssetBundle(bundleName))
			{
				loadAssetBundleNames.Add(bundleName);
			}
			bundleName =  SoundUtility.GetAssetBundleNameOfPerformance("opening_win");
			if (AssetLoader.Instance.ExistThisAssetBundle(bundleName))
			{
				loadAssetBundleNames.Add(bundleName);
			}
		}
		loadAssetBundleNames.Add(CharacterModel.GetAssetBundlePath("cha_101_001"));
		loadAssetBundleNames.Add(CharacterModel.GetAssetBundlePath("cha_103_058"));
		loadAssetBundleNames.Add(CharacterModel.GetAssetBundlePath("cha_500_001"));
		loadAssetBundleNames.Add(WeaponModel.GetAssetBundlePath("lsw_003"));
		loadAssetBundleNames.Add(WeaponModel.GetAssetBundlePath("dsw_001"));
		loadAssetBundleNames.Add(BattlePerformance.GetBundleName("motion"));
	}

	/// <summary>
	/// A stage with a huge boss loads the appear and win-against-boss bundles for that boss type.
	/// Other stages load the generic win and normal boss bundles. Every name is checked with
	/// ExistThisAssetBundle before it is added.
	/// </summary>
	private void LoadPerformanceAssetBundle(List<string> loadAssetBundleNames)
	{
		if (battleInfo != null) {
			if (battleInfo.ExistsHugeBoss() && hugeBossInfo != null) {
				var name = BattlePerformance.GetBundleNameOfAppearHugeBoss(hugeBossInfo.assetType);
				if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
					loadAssetBundleNames.Add(name);
				}
				if (Settings.SharedInstance().AllowedSE()) {
					name = SoundUtility.GetAssetBundleNameOfAppearHugeBoss(hugeBossInfo.assetType);
					if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
						loadAssetBundleNames.Add(name);
					}
				}
				name = BattlePerformance.GetBundleNameOfWinToHugeBoss(hugeBossInfo.assetType);
				if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
					loadAssetBundleNames.Add(name);
				}
				if (Settings.SharedInstance().AllowedSE()) {
					name = SoundUtility.GetAssetBundleNameOfWinToHugeBoss(hugeBossInfo.assetType);
					if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
						loadAssetBundleNames.Add(name);
					}
				}
			}else{
				var name = BattlePerformance.GetBundleNameOfWin();
				if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
					loadAssetBundleNames.Add(name);
				}
				name = BattlePerformance.GetBundleNameOfAppearNormalBoss();
				if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
					loadAssetBundleNames.Add(name);
				}
				if (Settings.SharedInstance().AllowedSE()) {
					name = SoundUtility.GetAssetBundleNameOfWin();
					if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
						loadAssetBundleNames.Add(name);
					}
					name = SoundUtility.GetAssetBundleNameOfAppearNormalBoss();
					if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
						loadAssetBundleNames.Add(name);
					}
				}
				// Outside guild battles, soldier character bundles are added. Outside tutorials, a
				// fixed extra character bundle is also added if it exists and is not already
				// listed.
				if (!battleInfo.IsGuildBattle()) {
					foreach (var masterAssetId in soldierList) {
						name = CharacterModel.GetAssetBundlePath(MasterAsset.GetReferenceNameById (masterAssetId));
						if (AssetLoader.Instance.ExistThisAssetBundle(name)) {
							loadAssetBundleNames.Add(name);
						}
					}
					if (!battleInfo.IsTutorialStage()) {
						name = CharacterModel.GetAssetBundlePath("cha_500_000");
						if (AssetLoader.Instance.ExistThisAssetBundle(name) && !loadAssetBundleNames.Contains(name)) {
							loadAssetBundleNames.Add(name);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The stage bundle name is mapName + "_" + timeZone. A missing bundle is only logged, so
	/// Downloading still reaches FinishAll. Guild battles skip the performance stage.
	/// </summary>
	private void LoadStageAssetBundle()
	{
		var timeZone = battleInfo.stageTimeZone;
		var stageAssetName = battleInfo.assetInfo.mapName + "_" + timeZone.ToString();
		var stageKey = Stage.GetAssetBundlePath(stageAssetName, true);
		if (AssetLoader.Instance.ExistThisAssetBundle(stageKey)) {
			AssetLoader.LoadAsset(Stage.GetAssetBundlePath(stageAssetName, true), null, AssetLoader.AssetType.Battle, 0);
		}else{
			Debug.LogError("Not found stage asset : " + stageKey + " stage id : " + battleInfo.GetStageId() + " quest id : " + battleInfo.GetQuestId());
		}
		if (!battleInfo.IsGuildBattle()) {
			var performanceStageAssetName = Stage.GetPerformanceStageName(battleInfo.assetInfo.mapName) + "_" + timeZone.ToString();
			var performanceStageKey = Stage.GetAssetBundlePath(performanceStageAssetName, true);
			if (AssetLoader.Instance.ExistThisAssetBundle(performanceStageKey)) {
				AssetLoader.LoadAsset(performanceStageKey, null, AssetLoader.AssetType.Battle, 0);
			}else{
				Debug.LogError("Not found performance stage asset : " + performanceStageKey + " stage id : " + battleInfo.GetStageId() + " quest id : " + battleInfo.GetQuestId());
			}
		}
	}

	private void LoadUIAssetBundle()
	{
		// Storyboard resources are requested for the three in-battle dialogue timings. A null
		// story collection stops the loop, and a missing piece skips only that timing.
		var dialogueTypary = new StoryCommands.DialogueType[]{StoryCommands.DialogueType.InBattleStart, StoryCommands.DialogueType.InBattlePerformance, StoryCommands.DialogueType.InBattleEnd};
		for (int i = 0; i < dialogueTypary.Length; i++) {
			var storyCollection = battleInfo.GetStoryCollection();
			if (storyCollection == null) {
				break;
			}
			var storyPiece = storyCollection.GetStoryPiece(dialogueTypary[i]);
			if(storyPiece == null) {
				continue;
			}
			StoryboardUtility.GetStoryboardResource(storyPiece, true, AssetLoader.AssetType.Battle);
		}
		var loadAssetBundleNames = new List<string>();
		// Icon paths are deduplicated, because distinct asset ids can resolve to the same icon
		// bundle.
		foreach (var masterAssetId in playerCharacterAssetIds)
		{
			var assetKey = UIUtility.GetUICharacterIconAssetBundlePath(BaseModel.GetAssetName(masterAssetId));
			if (!loadAssetBundleNames.Contains(assetKey))
			{
				loadAssetBundleNames.Add(assetKey);
			}
		}
		AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, cachingSpan);
	}

	public List<MeshAssetKeys> GetFTMeshInfo()
	{
		return usingFTMeshes;
	}

	/// <summary>
	/// Every common effect shares the "effects" archive. Each soldier asset uses its own asset name
	/// as both archive key and mesh key.
	/// </summary>
	private void CreateFTMeshInfo()
	{
		foreach (var effect in AssetInfoMaster.SharedInstance().commonEffects) {
			usingFTMeshes.Add(new MeshAssetKeys("effects", effect.AssetName));
		}
		foreach (var masterAssetId in soldierList) {
			var assetName = MasterAsset.GetAssetNameById(masterAssetId);
			usingFTMeshes.Add(new MeshAssetKeys(assetName, assetName));
		}
	}

	/// <summary>
	/// Each pair maps to a bundle path under the platform archive folder. Pairs sharing an archive
	/// are loaded once.
	/// </summary>
	private void LoadFTMeshAssetBundle()
	{
		var loadAssetBundleNames = new List<string>();
		foreach (var key in usingFTMeshes)
		{
			var archivePath = GetArcPath(key.arcKey) + ".unity3d";
			if(!loadAssetBundleNames.Contains(archivePath))
			{
				loadAssetBundleNames.Add(archivePath);
			}
		}
		AssetLoader.LoadAssets(loadAssetBundleNames.ToArray(), AssetLoader.AssetType.Battle, false, cachingSpan);
	}
	/// <summary>
	/// Builds the same deduplicated path list as LoadFTMeshAssetBundle, so exactly the loaded
	/// archives are unloaded.
	/// </summary>
	private void UnloadFTMeshAssetBundle()
	{
		var loadAssetBundleNames = new List<string>();
		foreach (var key in usingFTMeshes)
		{
			var archivePath = GetArcPath(key.arcKey) + ".unity3d";
			if(!loadAssetBundleNames.Contains(archivePath))
			{
				loadAssetBundleNames.Add(archivePath);
			}
		}
		AssetLoader.UnloadAssets(loadAssetBundleNames.ToArray(), false);
	}

	/// <summary>
	/// On an empty pool the limit is set to 440. On a filled pool the existing objects are
	/// refreshed with the current mesh list. The pool is then topped up to 400, so 350 pooled
	/// objects means 50 new ones. Finally, the common effects' parameters are cached.
	/// </summary>
	private IEnumerator PoolFTMesh(System.Action endFunc)
	{
		bool wait = true;
		if (FTMeshPool.GetInstance().GetPoolCount() <= 0)
		{
			FTMeshPool.GetInstance().SetLimitPoolNumber(FTMESH_POOL_NUMBER_MAX);
		}else{
			FTMeshPool.GetInstance().RefreshPoolObj(usingFTMeshes);
		}
		int poolTargetCount = FTMESH_POOL_NUMBER_MAST - FTMeshPool.GetInstance().GetPoolCount();
		if(poolTargetCount > 0 )
		{
			wait = true;
			poolerChild2 = PoolFTMeshObject(usingFTMeshes, poolTargetCount, () => wait = false);
			poolCoroutineList.Add(poolerChild2);
			// Yielding the StartCoroutine result waits for the child to finish. The wait loop
			// below then returns at once because the callback has already cleared the flag.
			yield return StartCoroutine(poolerChild2);
			while( wait ){
				yield return null;
			}
		}
		foreach (var effect in AssetInfoMaster.SharedInstance().commonEffects) {
			var param = AssetLoader.GetLoadedAsset<EffectParameter>(EffectUtility.GetAssetBundlePath(effect.AssetName, string.Empty), effect.AssetName + "_param");
			if (MeshEffectParameterCache.GetInstance() != null)
			{
				MeshEffectParameterCache.GetInstance().Cache(effect.AssetName, param);
			}
		}
		if (endFunc != null) {
			endFunc();
		}
	}

	/// <summary>
	/// Each object is created under the map root, initialised, and given the full mesh list before
	/// the pool retains it. Creation shares the per-frame budget with the other pool jobs.
	/// </summary>
	private IEnumerator PoolFTMeshObject(List<MeshAssetKeys> meshes, int poolNumber, System.Action endFunc)
	{
		for (int i = poolNumber; 0 < i; --i)
		{
			if (currentPoolCount >= poolWaitCount) {
				currentPoolCount = 0;
				yield return null;
			}
			var obj = Factory<global::Jalsato.Service.Noraneco.Map.MeshFieldObject>.Create("MeshObject", MapRootObject.Instance.gameObject);
			obj.InitCommon();
			obj.SetUseMeshes(meshes);
			if (FTMeshPool.GetInstance() != null)
			{
				FTMeshPool.GetInstance().Retain(obj);
			}
			currentPoolCount++;
		}
		if (endFunc != null) {
			endFunc();
		}
	}

	/// <summary>
	/// All archives' textures go into consecutive slots of one shared material.
	/// archivedTextureCount records each archive's first slot. For example, archive A with 2
	/// textures takes slots 0 and 1, so archive B starts at 2, and that start index is handed to
	/// each mesh load.
	/// </summary>
	private void CreateFTMeshData()
	{
		// Create Shared Material
		string texturePath;
		string MESH_TEXTURE_PATH = "texture";
		sharedFTMeshMaterial = new Material(FTMeshResourceCache.SharedInstance().GetShader("FTMesh"));
		sharedFTMeshMaterial.EnableKeyword("MULTI_TEXTURE");
		sharedFTMeshMaterial.EnableKeyword("PREMULTIPLIED_ALPHA");

		string arcPath;
		string meshKey;
		string meshPath;

		int textureCount = 0;
		var archivedTextureCount = new Dictionary<string, int>();

		foreach (var meshKeys in usingFTMeshes)
		{
			arcPath = GetArcPath(meshKeys.arcKey);
			if (!archivedTextureCount.ContainsKey(arcPath))
			{
				int loadTextureNum = 1;

				// Load Texture
				texturePath = arcPath + "/" + MESH_TEXTURE_PATH ;
				// The start slot is recorded before LoadTextures, because LoadTextures returns the
				// count already advanced past this archive.
				archivedTextureCount.Add(arcPath, textureCount);
				textureCount = LoadTextures(arcPath, MESH_TEXTURE_PATH, texturePath, textureCount, out loadTextureNum);
			}

			// Load mesh
			meshKey = meshKeys.meshKey + "_normal";
			meshPath = arcPath + "/" + meshKey;

			FTMeshResourceCache.SharedInstance().LoadOfflineRenderedMesh(meshPath, meshKey, arcPath,
				OfflineRenderedMeshLoader,
				OfflineRenderedMeshPostLoader,
				archivedTextureCount[arcPath]);
		}
	}

	/// <summary>
	/// Textures are cached by path. Slot 0 becomes the main texture and slot n becomes "_Tex"+n. A
	/// cache hit leaves textureCount unchanged. When loading fails, loadTextureNum reports 1.
	/// </summary>
	private int LoadTextures(string arcPath, string textureName, string texturePath, int textureCount, out int loadTextureNum)
	{
		Texture2D[] textures;
		if (!cacheTextures.TryGetValue (texturePath, out textures)) {
			textures = TextureLoader (textureName, texturePath, arcPath);
			if (textures != null) {
				cacheTextures.Add (texturePath, textures);
				for (int i = 0; i < textures.Length; i++) {
					Texture2D texture = textures [i];
					texture.name = texturePath + i;
					if (textureCount == 0) {
						sharedFTMeshMaterial.mainTexture = texture;
						sharedFTMeshMaterial.name = ("shared");
					} else {
						sharedFTMeshMaterial.SetTexture ("_Tex" + textureCount, texture);
					}
					textureCount++;
				}
				FTMeshResourceCache.SharedInstance ().CacheTextures (texturePath, sharedFTMeshMaterial, TextureUnloader);
			}
		}
		if (textures != null) {
			loadTextureNum = textures.Length;
		} else {
			loadTextureNum = 1;
		}
		return textureCount;
	}

	/// <summary>
	/// Callback for the mesh cache. It returns the bytes of the named TextAsset in the archive
	/// bundle, or null with a logged error when the asset or its bytes are missing.
	/// </summary>
	private byte[] OfflineRenderedMeshLoader(string baseName, string cacheName, string filePath)
	{
		filePath += ".unity3d";
		var assetBundleTextAsset = AssetLoader.GetLoadedAsset<TextAsset>(filePath, baseName);
		if (assetBundleTextAsset == null || assetBundleTextAsset.bytes == null)
		{
			Debug.LogError("FTMesh mesh load error:" + cacheName + " " + baseName);
			return null;
		}
		var fileData = assetBundleTextAsset.bytes;
		return fileData;
	}

	/// <summary>
	/// Called by the mesh cache after a mesh loads, to add it to the scene mesh cache.
	/// </summary>
	private void OfflineRenderedMeshPostLoader(string cacheName)
	{
		FTMesh.SceneMeshCaching(cacheName);
	}

	/// <summary>
	/// The "_" TextAsset holds the texture count as decimal text. Entries baseName+0 to
	/// baseName+(count-1) are then decoded through NativeTexture. A missing entry logs an error and
	/// makes the whole result null.
	/// </summary>
	private Texture2D[] TextureLoader(string baseName, string cacheName, string filePath)
	{
		Texture2D[] textures = null;
		int count = 0;

		var textAsset = AssetLoader.GetLoadedAsset<TextAsset>(filePath + ".unity3d", "_");
		if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
		{
			Debug.LogError("FTMesh texture load error: " + cacheName + " " +  "_");
			return null;
		}
		count = Int32.Parse(textAsset.text);
		textAsset = null;

		textures = new Texture2D[count];

		for (int i = 0; i < count; ++i)
		{
			var assetBundleTextAsset = AssetLoader.GetLoadedAsset<TextAsset>(filePath + ".unity3d", baseName + i);
			if (assetBundleTextAsset == null || assetBundleTextAsset.bytes == null)
			{
				Debug.LogError("FTMesh texture load error: " + cacheName + " " + baseName + i);
				return null;
			}

			NativeTexture.Container container;
			NativeTexture.Loader.Load((byte[])assetBundleTextAsset.bytes, false, true, out container);
			textures[i] = container.texture2D;

			assetBundleTextAsset = null;
		}

		return textures;
	}

	/// <summary>
	/// Destroys the main texture, then "_Tex1", "_Tex2" and so on until the shader lacks the
	/// property, matching the slot numbering used by LoadTextures.
	/// </summary>
	private void TextureUnloader(Material material)
	{
		GameObject.Destroy(material.mainTexture);
		for (int number = 1; ; number++)
		{
			var propertyName = "_Tex" + number;
			if (!material.HasProperty (propertyName)) {
				break;
			}
			Texture2D subTextures = (Texture2D)material.GetTexture (propertyName);
			if (subTextures != null )
			{
				global::UnityEngine.Object.Destroy (subTextures);
			}
		}
	}

	private void ReleaseMeshData()
	{
		if (sharedFTMeshMaterial != null)
		{
			GameObject.Destroy(sharedFTMeshMaterial);
		}
		cacheTextures.Clear();
		FTMeshResourceCache.SharedInstance().UnloadAll();
	}

	private string GetArcPath(string key)
	{
		return "arc/" + ClientCapability.ArchiveType() + "/" + key;
	}

	/// <summary>
	/// Each non-null player character counts once. Its weapon comes from server data, while its
	/// skill, special attacks and asset come from the master object.
	/// </summary>
	private void ParsePlayers()
	{
		if (battleInfo != null
		    && battleInfo.serverData != null
		    && battleInfo.serverData.player != null
		    && battleInfo.serverData.player.characters != null)
		{
			for (var i = 0; i < battleInfo.serverData.player.characters.Length; i++)
			{
				if (battleInfo.serverData.player.characters[i] == null) continue;
				var playerMasterWeaponId = battleInfo.serverData.player.characters[i].weapon.masterWeaponId;
				var playerMasterObjectId = battleInfo.serverData.player.characters[i].masterObjectId;
				var playerMasterActiveSkillId = MasterObject.GetActiveSkillId(playerMasterObjectId);
				var playerMasterSpAttackIds = MasterObject.GetSpecialAttackIds(playerMasterObjectId);
				var playerMasterAssetId = MasterObject.GetAssetId(playerMasterObjectId);
				ParseHasWeaponCharacter(playerMasterObjectId, playerMasterAssetId, playerMasterWeaponId, playerMasterActiveSkillId, playerMasterSpAttackIds, 1);
				playerCharacterAssetIds.Add(playerMasterAssetId);
			}
		}
	}

	/// <summary>
	/// Soldier, officer and gimmick entries are indices that MasterQuest maps to object ids, and
	/// unmapped ones are skipped. objectIds entries are used directly. Each entry carries an
	/// instance count.
	/// </summary>
	private void ParseStageObjects()
	{
		if (battleInfo != null
		    && battleInfo.assetInfo != null) {
			if (battleInfo.assetInfo.soldierIndex != null)
			{
				for (int i = battleInfo.assetInfo.soldierIndex.Length - 1; i >= 0; i--) {
					int masterObjectId;
					if (!MasterQuest.TryGetSoldierObjectId(battleInfo.GetQuestId(), battleInfo.assetInfo.soldierIndex[i].index,
					                                       out masterObjectId))
					{
						continue;
					}
					ParseStageObject(masterObjectId, battleInfo.assetInfo.soldierIndex[i].number);
				}
			}
			if (battleInfo.assetInfo.officerIndex != null) {
				for (int i = battleInfo.assetInfo.officerIndex.Length - 1; i >= 0; i--) {
					int masterObjectId;
					if (!MasterQuest.TryGetOfficerObjectId(battleInfo.GetQuestId(), battleInfo.assetInfo.officerIndex[i].index,
					                                       out masterObjectId))
					{
						continue;
					}
					ParseStageObject(masterObjectId, battleInfo.assetInfo.officerIndex[i].number);
				}
			}
			if (battleInfo.assetInfo.gimmickIndex != null) {
				for (int i = battleInfo.assetInfo.gimmickIndex.Length - 1; i >= 0; i--) {
					int masterObjectId;
					if (!MasterQuest.TryGetGimmickObjectId(battleInfo.GetQuestId(), battleInfo.assetInfo.gimmickIndex[i].index,
					                                       out masterObjectId))
					{
						continue;
					}
					ParseStageObject(masterObjectId, battleInfo.assetInfo.gimmickIndex[i].number);
				}
			}
			if (battleInfo.assetInfo.objectIds != null) {
				for (int i = battleInfo.assetInfo.objectIds.Length - 1; i >= 0; i--) {
					ParseStageObject(battleInfo.assetInfo.objectIds[i].id, battleInfo.assetInfo.objectIds[i].number);
				}
			}
		}
	}

	/// <summary>
	/// Sorts an object by its asset type into the count tables. Any type not listed falls to the
	/// default and is treated as a gimmick with effects.
	/// </summary>
	private void ParseStageObject(int masterObjectId, int number)
	{
		var masterAssetId = MasterObject.GetAssetId(masterObjectId);
		var masterAssetType = MasterAsset.GetObjectTypeById(masterAssetId);
		switch (masterAssetType)
		{
		case Asset.Type.CHARACTER:
			ParseHasWeaponEnemies(masterObjectId, masterAssetId, number);
			break;
		case Asset.Type.ENEMY_POWER:
		case Asset.Type.ENEMY_ARMOR:
		case Asset.Type.ENEMY_SPEED:
		case Asset.Type.ENEMY_RANGE:
		case Asset.Type.ENEMY_SUPPORT:
		case Asset.Type.ENEMY_DEBUFF:
			ParseNoWeaponEnemies(masterObjectId, masterAssetId, number);
			break;
		case Asset.Type.HUGE_BOSS_BIRD:
		case Asset.Type.HUGE_BOSS_GORILLA:
		case Asset.Type.HUGE_BOSS_TURTLE:
		case Asset.Type.HUGE_BOSS_SPIDER:
			ParseHugeBosses(masterAssetId, masterAssetType);
			break;
		case Asset.Type.SOLDIER:
			ParseSoldiers(masterAssetId);
			break;
		case Asset.Type.SPAWN_POINT:
			ParseSpawnPoints(masterObjectId, masterAssetId, number);
			break;
		case Asset.Type.GATE:
		case Asset.Type.OBSTACLE:
			ParseNoEffectGimmicks(masterAssetId);
			break;
		case Asset.Type.ITEM_BOX:
			ParseItemBoxes(masterAssetId);
			break;
		default:
			ParseHasEffectGimmicks(masterAssetId, number);
			break;
		}
	}

	private void ParseHasWeaponEnemies(int masterObjectId, int masterAssetId, int number)
	{
		var enemyMasterWeaponId = MasterObject.GetWeaponId(masterObjectId);
		var enemyMasterActiveSkillId = MasterObject.GetActiveSkillId(masterObjectId);
		var enemyMasterSpAttackIds = MasterObject.GetSpecialAttackIds(masterObjectId);
		ParseHasWeaponCharacter(masterObjectId, masterAssetId, enemyMasterWeaponId, enemyMasterActiveSkillId, enemyMasterSpAttackIds, number);
	}

	private void ParseHasWeaponCharacter(int masterObjectId, int masterAssetId, int masterWeaponId, int masterActiveSkillId, List<int> masterSpAttackIds, int number)
	{
		AddHasWeaponCharacterId(masterAssetId, number);
		AddWeaponId(masterWeaponId, number);
		AddAfterimageOfSkill(masterAssetId, masterWeaponId, masterActiveSkillId, number);
		AddSkillEffectId(masterActiveSkillId, number);
		AddSpecialAttackEffectId(masterSpAttackIds, number);
	}

	private void ParseNoWeaponEnemies(int masterObjectId, int masterAssetId, int number)
	{
		var enemyMasterSpAttackIds = MasterObject.GetSpecialAttackIds(masterObjectId);
		AddNoWeaponCharacterId(masterAssetId, number);
		AddEnemySpAttackEffectId(enemyMasterSpAttackIds, number);
	}

	private void ParseHugeBosses(int masterAssetId, Asset.Type assetType)
	{
		hugeBossInfo = new HugeBossInfo();
		hugeBossInfo.assetId = masterAssetId;
		hugeBossInfo.assetType = assetType;
	}

	private void ParseSoldiers(int masterAssetId)
	{
		soldierList.Add(masterAssetId);
	}

	/// <summary>
	/// Spawn point counts multiply. A spawn point placed 3 times that spawns 2 of an object adds 6
	/// of that object, through a recursive ParseStageObject call.
	/// </summary>
	private void ParseSpawnPoints(int masterObjectId, int masterAssetId, int number)
	{
		noEffectGimmickList.Add(masterAssetId);
		var spawnPoint = MasterObject.GetMasterSpawnPointId(masterObjectId);
		if (spawnPoint > 0) {
			List<Jalsato.Service.Noraneco.GameData.Battle.Objects> spawnObjects;
			if (MasterSpawnPoint.TryGetSpawnObjectInfos(spawnPoint, out spawnObjects)) {
				foreach (var info in spawnObjects) {
					ParseStageObject(info.id, info.number * number);
				}
			}
		}
	}

	/// <summary>
	/// Counts accumulate per asset id. Two entries of 2 and 3 for the same gimmick give 5.
	/// </summary>
	private void ParseHasEffectGimmicks(int masterAssetId, int number)
	{
		int gimmickNumber;
		if (!hasEffectGimmickList.TryGetValue(masterAssetId, out gimmickNumber)) {
			gimmickNumber = 0;
		}
		gimmickNumber += number;
		hasEffectGimmickList[masterAssetId] = gimmickNumber;
	}

	private void ParseNoEffectGimmicks(int masterAssetId)
	{
		noEffectGimmickList.Add(masterAssetId);
	}

	private void ParseItemBoxes(int masterAssetId)
	{
		itemBoxObjectList.Add(masterAssetId);
	}

	private void AddHasWeaponCharacterId(int masterAssetId, int number)
	{
		int cha;
		if (!hasWeaponCharacterList.TryGetValue(masterAssetId, out cha))
		{
			cha = 0;
		}
		cha += number;
		hasWeaponCharacterList[masterAssetId] = cha;
	}

	/// <summary>
	/// Besides its own count, each weapon-less enemy adds to a strong enemy effect count keyed by
	/// the first two underscore parts of its asset name. An empty name or a one-part name logs an
	/// error and skips only that second count.
	/// </summary>
	private void AddNoWeaponCharacterId(int masterAssetId, int number)
	{
		int cha;
		if (!noWeaponCharacterList.TryGetValue(masterAssetId, out cha))
		{
			cha = 0;
		}
		cha += number;
		noWeaponCharacterList[masterAssetId] = cha;
		// 強敵共通エフェクト
		var assetName = BaseModel.GetAssetName(masterAssetId);
		if (string.IsNullOrEmpty(assetName)) {
			Debug.LogError("Not found asset name. Master asset id is " + masterAssetId);
			return;
		}
		var assetParams = assetName.Split('_');
		if (assetParams.Length < 2) {
			Debug.LogError("Not parse asset name. " + assetName);
			return;
		}
		var strongEnemyEffectKey = assetParams[0] + "_" + assetParams[1];
		if (!strongEnemiesNormalEffectList.TryGetValue(strongEnemyEffectKey, out cha)) {
			cha = 0;
		}
		cha += number;
		strongEnemiesNormalEffectList[strongEnemyEffectKey] = cha;
	}

	/// <summary>
	/// Adds the count both to the weapon id and to the weapon's category. The reused local is reset
	/// to 0 before the category lookup.
	/// </summary>
	private void AddWeaponId(int masterWeaponId, int number)
	{
		int wep;
		if (!weaponLists.TryGetValue(masterWeaponId, out wep))
		{
			wep = 0;
		}
		wep += number;
		weaponLists[masterWeaponId] = wep;
		var category = WeaponModel.GetCategoryById(masterWeaponId);
		wep = 0;
		if (!weaponCategoryList.TryGetValue(category, out wep))
		{
			wep = 0;
		}
		wep += number;
		weaponCategoryList[category] = wep;
	}

	/// <summary>
	/// Skipped in energy-save mode. Otherwise, when the skill's first effect lists afterimages,
	/// extra weapon copies are added: 3 afterimages on 2 characters adds 6 to the weapon count.
	/// </summary>
	private void AddAfterimageOfSkill(int masterAssetId, int masterWeaponId, int masterActiveSkillId, int number)
	{
		if (Settings.SharedInstance().AllowedEnegySave()) {
			return;
		}
		if (masterActiveSkillId > 0) {
			var masterSkillEffectId = MasterCharacterActiveSkill.GetEffectId(masterActiveSkillId);
			List<AssetInfo.Effect> effectInfoList;
			if (AssetInfoMaster.SharedInstance ().skillEffects.TryGetValue (masterSkillEffectId.ToString (), out effectInfoList)) {
				if (effectInfoList != null && effectInfoList.Count > 0 && effectInfoList [0].AfterimageNumber > 0) {
					var afterimageNum = effectInfoList [0].AfterimageNumber * number;
					AddWeaponId(masterWeaponId, afterimageNum);
				}
			}
		}
	}

	/// <summary>
	/// Skill ids of 0 or below mean no skill and add nothing. Otherwise the count is summed under
	/// the skill's effect id.
	/// </summary>
	private void AddSkillEffectId(int masterActiveSkillId, int number)
	{
		if (masterActiveSkillId > 0)
		{
			var masterSkillEffectId = MasterCharacterActiveSkill.GetEffectId(masterActiveSkillId);
			int skill;
			if (!skillEffectList.TryGetValue(masterSkillEffectId, out skill))
			{
				skill = 0;
			}
			skill += number;
			skillEffectList[masterSkillEffectId] = skill;
		}
	}

	/// <summary>
	/// Ids of 0 or below are skipped. Each remaining special attack adds the count under its effect
	/// id.
	/// </summary>
	private void AddSpecialAttackEffectId(List<int> masterSpAttackIds, int number)
	{
		foreach (var masterSpAttackId in masterSpAttackIds)
		{
			if (masterSpAttackId <= 0) continue;
			var masterSpAttackEffectId = MasterCharacterSpecialAttack.GetEffectId(masterSpAttackId);
			int sp;
			if (!specialAttackEffectList.TryGetValue(masterSpAttackEffectId, out sp))
			{
				sp = 0;
			}
			sp += number;
			specialAttackEffectList[masterSpAttackEffectId] = sp;
		}
	}

	private void AddEnemySpAttackEffectId(List<int> masterSpAttackIds, int number)
	{
		foreach (var masterSpAttackId in masterSpAttackIds)
		{
			if (masterSpAttackId <= 0) continue;
			var masterSpAttackEffectId = MasterCharacterSpecialAttack.GetEffectId(masterSpAttackId);
			int sp;
			if (!enemySpAttackEffectList.TryGetValue(masterSpAttackEffectId, out sp))
			{
				sp = 0;
			}
			sp += number;
			enemySpAttackEffectList[masterSpAttackEffectId] = sp;
		}
	}

	/// <summary>
	/// Every item the quest can drop gets the same fixed pool size of 8, or 5 in energy-save or
	/// small-memory mode. When the quest lookup fails, no drop item pools are made.
	/// </summary>
	private void ParseItems()
	{
		HashSet<int> masterItemIds;
		if (battleInfo != null
		    && MasterQuest.TryGetAllMasterItemIds(battleInfo.GetQuestId(), out masterItemIds, true, true, true, true))
		{
			int defItemNum = 8;
			if (Settings.SharedInstance().AllowedEnegySave() || ClientCapability.IsMemorySizeSmall()) {
				defItemNum = 5;
			}
			foreach (var masterItemId in masterItemIds)
			{
				var masterFileId = MasterItem.GetMasterAssetIdById(masterItemId);
				dropItemList[masterFileId] = defItemNum;
			}
		}
	}

	/**
	 *  プール
	 */
	private const float GLITCH_COEFFICIENT_NUM = 1.5f;
	/// <summary>
	/// Defaults only. PoolInit overwrites these for each Preload according to device spec.
	/// </summary>
	private int poolWaitCountHigh = 50;
	private int poolWaitCountMiddle = 4;
	private int poolWaitCountLow = 2;
	private int poolWaitCount = 50;
	/// <summary>
	/// PoolFTMesh tops the mesh object pool up to FTMESH_POOL_NUMBER_MAST, within a pool limit of
	/// FTMESH_POOL_NUMBER_MAX.
	/// </summary>
	public const int FTMESH_POOL_NUMBER_MAST = 400;
	public const int FTMESH_POOL_NUMBER_MAX = 440;

	[SerializeField]
	private Material sharedFTMeshMaterial;
	/// <summary>
	/// Textures keyed by archive texture path, so an archive's textures are decoded once per mesh
	/// data build. It is cleared by ReleaseMeshData.
	/// </summary>
	private Dictionary<string, Texture2D[]> cacheTextures = new Dictionary<string, Texture2D[]>();

	private Queue<PoolInfo> backgroundPoolEffectInfo = new Queue<PoolInfo>();
	private Queue<PoolInfo> backgroundPoolBulletInfo = new Queue<PoolInfo>();
	private Queue<PoolInfo> backgroundPoolItemInfo = new Queue<PoolInfo>();
	/// <summary>
	/// Shared by every pool coroutine. When it reaches poolWaitCount, the job that sees it resets
	/// it and yields, so the cap applies to all jobs together each frame.
	/// </summary>
	private int currentPoolCount;

	/// <summary>
	/// Low-spec devices allow 20 instantiations per frame at HIGH speed and others 40. Any child
	/// still held from a previous run is stopped before the shared counter is reset.
	/// </summary>
	public void PoolInit()
	{
		if (ClientCapability.IsLowSpecDevice()) {
			poolWaitCountHigh = 20;
			poolWaitCountMiddle = 4;
			poolWaitCountLow = 1;
		} else {
			poolWaitCountHigh = 40;
			poolWaitCountMiddle = 4;
			poolWaitCountLow = 1;
		}
		ChangePoolSpeed(PoolSpeed.HIGH);
		if (poolerChild1 != null) {
			StopCoroutine(poolerChild1);
		}
		if (poolerChild2 != null) {
			StopCoroutine(poolerChild2);
		}
		currentPoolCount = 0;
	}

	/// <summary>
	/// LOW and any unlisted value fall to the default branch and use the low count.
	/// </summary>
	public void ChangePoolSpeed(PoolSpeed speed)
	{
		switch (speed)
		{
		case PoolSpeed.HIGH:
			poolWaitCount = poolWaitCountHigh;
			break;
		case PoolSpeed.MIDDLE:
			poolWaitCount = poolWaitCountMiddle;
			break;
		default:
			poolWaitCount = poolWaitCountLow;
			break;
		}
	}

	/// <summary>
	/// All "other" effects are pooled, and state effects are added outside tutorials. Each entry
	/// goes to the bullet pool or the effect pool according to IsBullet, and is sized by the table
	/// alone.
	/// </summary>
	public IEnumerator PoolCommonEffect(Action endFunc)
	{
		bool wait = true;
		foreach (var info in AssetInfoMaster.SharedInstance().otherEffects)
		{
			wait = true;
			PoolInfo poolInfo = new PoolInfo();
			poolInfo.SetInfo(info, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
			if (info.IsBullet) {
				poolerChild2 = PoolBullet (poolInfo, () => wait = false);
			} else {
				poolerChild2 = PoolEffect (poolInfo, () => wait = false);
			}
			poolCoroutineList.Add(poolerChild2);
			StartCoroutine(poolerChild2);
			while(wait){
				yield return null;
			}
		}
		if (!battleInfo.IsTutorialStage())
		{
			foreach (var info in AssetInfoMaster.SharedInstance().stateEffects)
			{
				wait = true;
				PoolInfo poolInfo = new PoolInfo();
				poolInfo.SetInfo(info, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
				if (info.IsBullet) {
					poolerChild2 = PoolBullet (poolInfo, () => wait = false);
				} else {
					poolerChild2 = PoolEffect (poolInfo, () => wait = false);
				}
				poolCoroutineList.Add(poolerChild2);
				StartCoroutine(poolerChild2);
				while(wait){
					yield return null;
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Pools floating numbers (200, or 120 in energy-save mode), floating texts (5) and HP gauges
	/// (100 created, limit 120), one after another.
	/// </summary>
	public IEnumerator PoolFieldObjectUIParts(Action endFunc)
	{
		bool wait = true;
		int flyNumberPoolCount;
		int flyNumberPoolLimit;
		if (Settings.SharedInstance().AllowedEnegySave()) {
			flyNumberPoolCount = 120;
			flyNumberPoolLimit = 120;
		} else {
			flyNumberPoolCount = 200;
			flyNumberPoolLimit = 200;
		}
		wait = true;
		poolerChild2 = PoolFlyNumber(flyNumberPoolCount, flyNumberPoolLimit, () => wait = false);
		poolCoroutineList.Add(poolerChild2);
		StartCoroutine(poolerChild2);
		while(wait){
			yield return null;
		}
		wait = true;
		int flyTextPoolCount;
		int flyTextPoolLimit;
		if (Settings.SharedInstance().AllowedEnegySave()) {
			flyTextPoolCount = 5;
			flyTextPoolLimit = 5;
		} else {
			flyTextPoolCount = 5;
			flyTextPoolLimit = 5;
		}
		poolerChild2 = PoolFlyText(flyTextPoolCount, flyTextPoolLimit, () => wait = false);
		poolCoroutineList.Add(poolerChild2);
		StartCoroutine(poolerChild2);
		while(wait){
			yield return null;
		}
		int hpPoolCount;
		int hpPoolLimit;
		if (Settings.SharedInstance().AllowedEnegySave()) {
			hpPoolCount = 100;
			hpPoolLimit = 120;
		} else {
			hpPoolCount = 100;
			hpPoolLimit = 120;
		}
		wait = true;
		poolerChild2 = PoolHpGauge(hpPoolCount, hpPoolLimit, () => wait = false);
		poolCoroutineList.Add(poolerChild2);
		StartCoroutine(poolerChild2);
		while(wait){
			yield return null;
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Setup is 0 for every item pool here, so nothing is instantiated now. Each call sets the
	/// limit. Collectible items also queue 4 background instances, while ground items queue none.
	/// </summary>
	public IEnumerator PoolItem(System.Action endFunc)
	{
		bool wait = true;
		int collectItemLimitPoolNum;
		int collectItemSetupPoolNum;
		int collectItembackPoolNum;
		if (Settings.SharedInstance().AllowedEnegySave() || ClientCapability.IsMemorySizeSmall()) {
			collectItemLimitPoolNum = 5;
			collectItemSetupPoolNum = 0;
			collectItembackPoolNum = 4;
		} else {
			collectItemLimitPoolNum = 8;
			collectItemSetupPoolNum = 0;
			collectItembackPoolNum = 4;
		}
		foreach (var kvp in dropItemList) {
			wait = true;
			var itemPoolInfo = new PoolInfo();
			itemPoolInfo.SetInfo(BaseModel.GetAssetName(kvp.Key), collectItemLimitPoolNum, collectItemSetupPoolNum, collectItembackPoolNum);
			poolerChild2 = PoolItemModel(itemPoolInfo, () => wait = false);
			poolCoroutineList.Add(poolerChild2);
			StartCoroutine(poolerChild2);
			while(wait){
				yield return null;
			}
		}

		wait = true;
		var banItemPoolInfo = new PoolInfo();
		banItemPoolInfo.SetInfo("itm_004_001", collectItemLimitPoolNum, collectItemSetupPoolNum, collectItembackPoolNum);
		poolerChild2 = PoolItemModel(banItemPoolInfo, () => wait = false);
		poolCoroutineList.Add(poolerChild2);
		StartCoroutine(poolerChild2);
		while(wait){
			yield return null;
		}

		wait = true;
		banItemPoolInfo = new PoolInfo();
		banItemPoolInfo.SetInfo("itm_004_002", collectItemLimitPoolNum, collectItemSetupPoolNum, collectItembackPoolNum);
		poolerChild2 = PoolItemModel(banItemPoolInfo, () => wait = false);
		poolCoroutineList.Add(poolerChild2);
		StartCoroutine(poolerChild2);
		while(wait){
			yield return null;
		}

		int groundItemLimitPoolNum;
		int groundItemSetupPoolNum;
		int groundItembackPoolNum;
		if (Settings.SharedInstance().AllowedEnegySave() || ClientCapability.IsMemorySizeSmall()) {
			groundItemLimitPoolNum = 1;
			groundItemSetupPoolNum = 0;
			groundItembackPoolNum = 0;
		} else {
			groundItemLimitPoolNum = 2;
			groundItemSetupPoolNum = 0;
			groundItembackPoolNum = 0;
		}

		wait = true;
		var greenBallPoolInfo = new PoolInfo();
		greenBallPoolInfo.SetInfo("itm_003_001", groundItemLimitPoolNum, groundItemSetupPoolNum, groundItembackPoolNum);
		poolerChild2 = PoolItemModel(greenBallPoolInfo, () => wait = false);
		poolCoroutineList.Add(poolerChild2);
		StartCoroutine(poolerChild2);
		while(wait){
			yield return null;
		}

		wait = true;
		var energyBallPoolInfo = new PoolInfo();
		energyBallPoolInfo.SetInfo("itm_006_001", groundItemLimitPoolNum, groundItemSetupPoolNum, groundItembackPoolNum);
		poolerChild2 = PoolItemModel(energyBallPoolInfo, () => wait = false);
		poolCoroutineList.Add(poolerChild2);
		StartCoroutine(poolerChild2);
		while(wait){
			yield return null;
		}

		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Invokes the callback and ends, without pooling anything.
	/// </summary>
	private IEnumerator PoolCharacters(Action endFunc)
	{
		if (endFunc != null) {
			endFunc();
		}
		yield break;
	}

	/// <summary>
	/// Each weapon's pool size is its total count from the parse step, afterimage copies included.
	/// </summary>
	private IEnumerator PoolWeapons(Action endFunc)
	{
		bool wait = true;

		foreach (var kvp in weaponLists)
		{
			wait = true;
			var poolNum = kvp.Value;
			var assetName = WeaponModel.GetWeaponAssetNameByWeaponId(kvp.Key);
			poolerChild2 = PoolWeaponModel(assetName, poolNum, () => wait = false);
			poolCoroutineList.Add(poolerChild2);
			StartCoroutine(poolerChild2);
			while(wait){
				yield return null;
			}
		}

		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Skipped in energy-save mode. Per category the count is capped at 2. For example, 3 large
	/// swords give count 2: the last three stages get limit 2 and setup 2, while stages 1 and 0 get
	/// limit 3, setup 2 and one background instance each.
	/// </summary>
	private IEnumerator PoolNormalAttackEffect(Action endFunc)
	{
		if (!Settings.SharedInstance().AllowedEnegySave()) {
			bool wait = true;
			int count;
			if (weaponCategoryList.TryGetValue(Weapon.Category.LargeSword, out count)) {
				count = Mathf.Min(count, 2);
				for (int i = largeSwordNormalAttackAssetNames.Length - 1; i >= 0; i--) {
					wait = true;
					int limit = count;
					int back = 0;
					if (i <= 1) {
						back++;
						limit++;
					}
					var poolInfo = new PoolInfo();
					poolInfo.SetInfo(largeSwordNormalAttackAssetNames[i], limit, count, back);
					poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
			if (weaponCategoryList.TryGetValue(Weapon.Category.DoubleSword, out count)) {
				count = Mathf.Min(count, 2);
				for (int i = doubleSwordNormalAttackAssetNames.Length - 1; i >= 0; i--) {
					wait = true;
					int limit = count;
					int back = 0;
					if (i <= 1) {
						back++;
						limit++;
					}
					var poolInfo = new PoolInfo();
					poolInfo.SetInfo(doubleSwordNormalAttackAssetNames[i], limit, count, back);
					poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
			if (weaponCategoryList.TryGetValue(Weapon.Category.Knuckle, out count)) {
				count = Mathf.Min(count, 2);
				for (int i = knuckleNormalAttackAssetNames.Length - 1; i >= 0; i--) {
					wait = true;
					int limit = count;
					int back = 0;
					if (i <= 1) {
						back++;
						limit++;
					}
					var poolInfo = new PoolInfo();
					poolInfo.SetInfo(knuckleNormalAttackAssetNames[i], limit, count, back);
					poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
			if (weaponCategoryList.TryGetValue(Weapon.Category.Hammer, out count)) {
				count = Mathf.Min(count, 2);
				for (int i = hammerNormalAttackAssetNames.Length - 1; i >= 0; i--) {
					wait = true;
					int limit = count;
					int back = 0;
					if (i <= 1) {
						back++;
						limit++;
					}
					var poolInfo = new PoolInfo();
					poolInfo.SetInfo(hammerNormalAttackAssetNames[i], limit, count, back);
					poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Player and enemy special attacks are pooled separately. Each effect is sized by the summed
	/// count for its effect id, clamped by the table's limits.
	/// </summary>
	private IEnumerator PoolSpecialAttackEffects(Action endFunc)
	{
		bool wait = true;
		//	プレイヤー
		foreach (var kvp in specialAttackEffectList)
		{
			List<AssetInfo.Effect> infos = null;
			if (AssetInfoMaster.SharedInstance().specialAttackEffects.TryGetValue(kvp.Key.ToString(), out infos))
			{
				foreach (var info in infos)
				{
					wait = true;
					PoolInfo poolInfo = new PoolInfo();
					poolInfo.SetInfo(info, kvp.Value, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
					if (info.IsBullet) {
						poolerChild2 = PoolBullet (poolInfo, () => wait = false);
					} else {
						poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					}
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
		}
		//	敵
		foreach (var kvp in enemySpAttackEffectList)
		{
			List<AssetInfo.Effect> infos = null;
			if (AssetInfoMaster.SharedInstance().specialAttackEffects.TryGetValue(kvp.Key.ToString(), out infos))
			{
				foreach (var info in infos)
				{
					wait = true;
					PoolInfo poolInfo = new PoolInfo();
					poolInfo.SetInfo(info, kvp.Value, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
					if (info.IsBullet) {
						poolerChild2 = PoolBullet (poolInfo, () => wait = false);
					} else {
						poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					}
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Each skill effect is sized by how many characters use the skill, clamped by the table's
	/// limits.
	/// </summary>
	private IEnumerator PoolSkillEffects(Action endFunc)
	{
		bool wait = true;
		foreach (var kvp in skillEffectList)
		{
			List<AssetInfo.Effect> infos = null;
			if (AssetInfoMaster.SharedInstance().skillEffects.TryGetValue(kvp.Key.ToString(), out infos))
			{
				foreach (var info in infos)
				{
					wait = true;
					PoolInfo poolInfo = new PoolInfo();
					poolInfo.SetInfo(info, kvp.Value, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
					if (info.IsBullet) {
						poolerChild2 = PoolBullet (poolInfo, () => wait = false);
					} else {
						poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					}
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Each strong enemy effect is sized by the number of weapon-less enemies sharing that name
	/// prefix.
	/// </summary>
	private IEnumerator PoolStrongEnemyEffects(Action endFunc)
	{
		bool wait = true;
		foreach (var kvp in strongEnemiesNormalEffectList)
		{
			List<AssetInfo.Effect> infos = null;
			if (AssetInfoMaster.SharedInstance().strongEnemyEffects.TryGetValue(kvp.Key, out infos)) {
				foreach (var info in infos) {
					wait = true;
					PoolInfo poolInfo = new PoolInfo();
					poolInfo.SetInfo(info, kvp.Value, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
					if (info.IsBullet) {
						poolerChild2 = PoolBullet(poolInfo, () => wait = false);
					} else {
						poolerChild2 = PoolEffect(poolInfo, () => wait = false);
					}
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Several gimmick models can map to one gimmick key. Only the first asset with a given key is
	/// pooled, using that asset's own count rather than the sum across assets.
	/// </summary>
	private IEnumerator PoolGimmickEffects(Action endFunc)
	{
		bool wait = true;
		var pooledKeys = new HashSet<string>();
		foreach (var kvp in hasEffectGimmickList)
		{
			List<AssetInfo.Effect> infos = null;
			var assetName = MasterAsset.GetAssetNameById(kvp.Key);
			if (assetName == null || assetName == string.Empty) {
				Debug.LogError("Can not get asset name. Asset id is " + kvp.Key);
				continue;
			}
			var key = AssetInfoMaster.GetGimmickKeyByModelName(assetName);
			if (pooledKeys.Contains(key)) {
				continue;
			}
			pooledKeys.Add(key);
			if (AssetInfoMaster.SharedInstance().gimmickEffects.TryGetValue(key, out infos))
			{
				foreach (var info in infos)
				{
					wait = true;
					PoolInfo poolInfo = new PoolInfo();
					poolInfo.SetInfo(info, kvp.Value, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
					if (info.IsBullet) {
						poolerChild2 = PoolBullet (poolInfo, () => wait = false);
					} else {
						poolerChild2 = PoolEffect (poolInfo, () => wait = false);
					}
					poolCoroutineList.Add(poolerChild2);
					StartCoroutine(poolerChild2);
					while(wait){
						yield return null;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Does nothing when no huge boss was parsed. Otherwise the boss's effects are sized by the
	/// table alone, since only one boss is kept.
	/// </summary>
	private IEnumerator PoolHugeBossEffects(Action endFunc)
	{
		if (hugeBossInfo != null) {
			var assetName = BaseModel.GetAssetName(hugeBossInfo.assetId);
			if (!string.IsNullOrEmpty(assetName)) {
				bool wait = true;
				List<AssetInfo.Effect> infos;
				if (AssetInfoMaster.SharedInstance().hugeBossEffects.TryGetValue (assetName, out infos))
				{
					foreach (var info in infos)
					{
						wait = true;
						PoolInfo poolInfo = new PoolInfo();
						poolInfo.SetInfo(info, Settings.SharedInstance().AllowedEnegySave () || ClientCapability.IsMemorySizeSmall ());
						if (info.IsBullet) {
							poolerChild2 = PoolBullet (poolInfo, () => wait = false);
						} else {
							poolerChild2 = PoolEffect (poolInfo, () => wait = false);
						}
						poolCoroutineList.Add(poolerChild2);
						StartCoroutine(poolerChild2);
						while(wait){
							yield return null;
						}
					}
				}
			}else{
				Debug.LogError("Can not get asset name. Asset id is " + hugeBossInfo.assetId);
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Foreground requests set the pool limit. When the prefab and its parameter both load,
	/// setupPoolNum instances are created within the shared per-frame budget. A foreground request
	/// with a background count then queues its background part.
	/// </summary>
	private IEnumerator PoolEffect(PoolInfo poolInfo, Action endFunc)
	{
		if (!poolInfo.isBackgroundPool && EffectPool.GetInstance() != null) {
			EffectPool.GetInstance().SetLimitPoolNumber(poolInfo.assetName, poolInfo.limitPoolNum);
		}
		if(poolInfo.setupPoolNum > 0){
			var paramFileName = poolInfo.assetName + "_param";
			var prefab = AssetLoader.GetLoadedAsset<GameObject>(EffectUtility.GetAssetBundlePath(poolInfo.assetName, poolInfo.elementId.ToString()), poolInfo.assetName);
			var param = AssetLoader.GetLoadedAsset<EffectParameter>(EffectUtility.GetAssetBundlePath(poolInfo.assetName, poolInfo.elementId.ToString()), paramFileName);
			if(prefab != null && param != null){
				// Background requests give up one frame before instantiating, spreading work after
				// loading has ended.
				if (poolInfo.isBackgroundPool) {
					yield return null;
				}
				for(int i = poolInfo.setupPoolNum; i > 0; --i){
					if (currentPoolCount >= poolWaitCount) {
						currentPoolCount = 0;
						yield return null;
					}
					var game = UnityEngine.Object.Instantiate(prefab) as GameObject;
					// The "(Clone)" suffix is removed from the name of each new instance.
					game.name = game.name.Replace("(Clone)", String.Empty);
					Effect effect = game.AddComponent<Effect>();
					effect.Init(poolInfo.assetName, param);
					if ( EffectPool.GetInstance() != null )
					{
						EffectPool.GetInstance().Retain (poolInfo.assetName, effect, param);
						EffectPool.GetInstance().BuildAlphaMeshesDictionary (poolInfo.assetName, param);
					}
					currentPoolCount++;
				}
			}
		}
		if (!poolInfo.isBackgroundPool && poolInfo.backgroundPoolNum > 0) {
			PoolInfo p = new PoolInfo();
			p.SetBackgroundInfo(poolInfo);
			backgroundPoolEffectInfo.Enqueue(p);
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Same flow as PoolEffect, but builds BulletModel instances with a BulletParameter and uses
	/// the bullet pool and queue.
	/// </summary>
	private IEnumerator PoolBullet(PoolInfo poolInfo, Action endFunc)
	{
		if (!poolInfo.isBackgroundPool && BulletPool.GetInstance() != null) {
			BulletPool.GetInstance().SetLimitPoolNumber(poolInfo.assetName, poolInfo.limitPoolNum);
		}
		if(poolInfo.setupPoolNum > 0){
			var paramFileName = poolInfo.assetName + "_param";
			var prefab = AssetLoader.GetLoadedAsset<GameObject>(EffectUtility.GetAssetBundlePath(poolInfo.assetName, poolInfo.elementId.ToString()), poolInfo.assetName);
			var param = AssetLoader.GetLoadedAsset<BulletParameter>(EffectUtility.GetAssetBundlePath(poolInfo.assetName, poolInfo.elementId.ToString()), paramFileName);
			if(prefab != null && param != null){
				if (poolInfo.isBackgroundPool) {
					yield return null;
				}
				for(int i = poolInfo.setupPoolNum; i > 0; --i){
					if (currentPoolCount >= poolWaitCount) {
						currentPoolCount = 0;
						yield return null;
					}
					var game = UnityEngine.Object.Instantiate(prefab) as GameObject;
					game.name = game.name.Replace("(Clone)", String.Empty);
					BulletModel bullet = game.AddComponent<BulletModel>();
					bullet.Init(poolInfo.assetName, param);
					if ( BulletPool.GetInstance() != null ) {
						BulletPool.GetInstance().Retain (poolInfo.assetName, bullet, param);
					}
					currentPoolCount++;
				}
			}
		}
		if (!poolInfo.isBackgroundPool && poolInfo.backgroundPoolNum > 0) {
			PoolInfo p = new PoolInfo();
			p.SetBackgroundInfo(poolInfo);
			backgroundPoolBulletInfo.Enqueue(p);
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Only tops up. With 150 pooled and a target of 200, 50 are created. Each new number is
	/// parented under the fly number layer with a reset transform and disabled before being
	/// retained.
	/// </summary>
	private IEnumerator PoolFlyNumber(int count, int limit, Action endFunc)
	{
		if (FlyNumberPool.GetInstance() != null && FieldObjectUIContainer.GetInstance() != null) {
			FlyNumberPool.GetInstance().SetLimitPoolNumber(limit);
			if (FlyNumberPool.GetInstance().GetPooledCount() < count) {
				int remainPoolNum = count - FlyNumberPool.GetInstance().GetPooledCount();
				var prefab = FieldObjectUIContainer.GetFlyNumberPrefab();
				if (prefab != null) {
					for (int i = remainPoolNum; i > 0; --i){
						if (currentPoolCount >= poolWaitCount) {
							currentPoolCount = 0;
							yield return null;
						}
						var game = UnityEngine.Object.Instantiate(prefab) as GameObject;
						game.name = game.name.Replace("(Clone)", String.Empty);
						game.transform.SetParent(FieldObjectUIContainer.GetInstance().FlyNumberLayer);
						game.transform.localPosition = Vector3.zero;
						game.transform.localRotation = Quaternion.identity;
						game.transform.localScale = Vector3.one;
						var flyNumber = game.GetComponent<FlyNumber>();
						flyNumber.Init(500, -1);
						flyNumber.Disable();
						FlyNumberPool.GetInstance().Retain(flyNumber);
						currentPoolCount++;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Tops the text pool up to count, creating each text through the container so it is placed on
	/// the container's layer, then disables it before it is retained.
	/// </summary>
	private IEnumerator PoolFlyText(int count, int limit, Action endFunc)
	{
		if (FlyTextPool.GetInstance() != null && FieldObjectUIContainer.GetInstance() != null) {
			FlyTextPool.GetInstance().SetLimitPoolNumber(limit);
			if (FlyTextPool.GetInstance().GetPooledCount() < count) {
				int remainPoolNum = count - FlyTextPool.GetInstance().GetPooledCount();
				var prefab = FieldObjectUIContainer.GetFlyTextPrefab();
				if (prefab != null) {
					for (int i = remainPoolNum; i > 0; --i){
						if (currentPoolCount >= poolWaitCount) {
							currentPoolCount = 0;
							yield return null;
						}
						FlyText flyText;
						FieldObjectUIContainer.GetInstance().CreateFlyText(out flyText, prefab);
						flyText.Init(500, -1);
						flyText.Disable();
						FlyTextPool.GetInstance().Retain(flyText);
						currentPoolCount++;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Tops the HP gauge pool up to count, using the soldier gauge prefab, and hides each gauge
	/// before it is retained.
	/// </summary>
	private IEnumerator PoolHpGauge(int count, int limit, Action endFunc)
	{
		if (HpGaugePool.GetInstance() != null && FieldObjectUIContainer.GetInstance() != null) {
			HpGaugePool.GetInstance().SetLimitPoolNumber(limit);
			if (HpGaugePool.GetInstance().GetPooledCount() < count) {
				int remainPoolNum = count - HpGaugePool.GetInstance().GetPooledCount();
				var prefab = FieldObjectUIContainer.GetHpGaugePrefab(FieldObjectUI.ObjectType.Soldier);
				if (prefab != null) {
					for (int i = remainPoolNum; i > 0; --i){
						if (currentPoolCount >= poolWaitCount) {
							currentPoolCount = 0;
							yield return null;
						}
						FieldHpGauge gauge;
						FieldObjectUIContainer.GetInstance().CreateHpGauge(out gauge, prefab, FieldObjectUI.ObjectType.Soldier);
						gauge.Init(FieldGauge.TweenType.Decremental, 100, 500, -1);
						gauge.Disappear();
						HpGaugePool.GetInstance().Retain(gauge);
						currentPoolCount++;
					}
				}
			}
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// Item models come from the shared item bundle. New instances are hidden before being
	/// retained, and the background part is queued as in PoolEffect.
	/// </summary>
	private IEnumerator PoolItemModel(PoolInfo poolInfo, Action endFunc)
	{
		if (!poolInfo.isBackgroundPool && ItemModelPool.GetInstance() != null) {
			ItemModelPool.GetInstance().SetLimitPoolNumber(poolInfo.assetName, poolInfo.limitPoolNum);
		}
		if(poolInfo.setupPoolNum > 0){
			var asset = AssetLoader.GetLoadedAsset<GameObject>(ItemModel.GetAssetBundlePath(), poolInfo.assetName);
			if(asset != null){
				for(int i = poolInfo.setupPoolNum; i > 0; --i){
					if (currentPoolCount >= poolWaitCount) {
						currentPoolCount = 0;
						yield return null;
					}
					var item = UnityEngine.Object.Instantiate(asset as GameObject);
					item.name = item.name.Replace("(Clone)", String.Empty);
					var model = item.AddComponent<ItemModel>();
					model.Init(item);
					model.Disappear();
					if ( ItemModelPool.GetInstance() != null ) {
						ItemModelPool.GetInstance().Retain (poolInfo.assetName, model);
					}
					currentPoolCount++;
				}
			}
		}
		if (!poolInfo.isBackgroundPool && poolInfo.backgroundPoolNum > 0) {
			PoolInfo p = new PoolInfo();
			p.SetBackgroundInfo(poolInfo);
			backgroundPoolItemInfo.Enqueue(p);
		}
		if(endFunc != null){
			endFunc();
		}
	}

	/// <summary>
	/// A count of 0 or below completes at once. Instances are built only when both the asset and
	/// its parameter load, and each one gets dynamic bones and is hidden before being retained.
	/// </summary>
	private IEnumerator PoolCharacterModel(string assetName, int poolNumber, Action endFunc)
	{
		if (poolNumber <= 0) {
			if (endFunc != null) {
				endFunc();
			}
			yield break;
		}
		CharacterModelParameter param = null;
		GameObject asset;
		CharacterModel.LoadCharacterAsset(assetName, out asset, ref param);
		if(asset != null && param != null) {
			for (int i = poolNumber; i > 0; --i)
			{
				if (currentPoolCount >= poolWaitCount) {
					currentPoolCount = 0;
					yield return null;
				}
				var game = UnityEngine.Object.Instantiate(asset) as GameObject;
				game.name = game.name.Replace("(Clone)", String.Empty);
				var model = game.AddComponent<CharacterModel>();
				model.Init();
				model.CreateDynamicBones(param, false);
				model.Disappear();
				if ( CharacterModelPool.GetInstance() != null ) {
					CharacterModelPool.GetInstance().Retain(assetName, model, param);
				}
				currentPoolCount++;
			}
		}
		if (endFunc != null) {
			endFunc();
		}
	}

	/// <summary>
	/// Same flow as PoolCharacterModel, but adds a CharacterAfterimageModel and uses the afterimage
	/// pool.
	/// </summary>
	private IEnumerator PoolAfterimageModel(string assetName, int poolNumber, Action endFunc)
	{
		if (poolNumber <= 0) {
			if (endFunc != null) {
				endFunc();
			}
			yield break;
		}
		CharacterModelParameter param = null;
		GameObject asset;
		CharacterModel.LoadCharacterAsset(assetName, out asset, ref param);
		if(asset != null && param != null) {
			for (int i = poolNumber; i > 0; --i)
			{
				if (currentPoolCount >= poolWaitCount) {
					currentPoolCount = 0;
					yield return null;
				}
				var game = UnityEngine.Object.Instantiate(asset) as GameObject;
				game.name = game.name.Replace("(Clone)", String.Empty);
				var model = game.AddComponent<CharacterAfterimageModel>();
				model.Init();
				model.CreateDynamicBones(param, false);
				model.Disappear();
				if ( CharacterAfterimageModelPool.GetInstance() != null ) {
					CharacterAfterimageModelPool.GetInstance().Retain(assetName, model, param);
				}
				currentPoolCount++;
			}
		}
		if (endFunc != null) {
			endFunc();
		}
	}

	/// <summary>
	/// A count of 0 or below completes at once. Otherwise strong enemy instances are created,
	/// hidden and retained, and nothing is created when the asset fails to load.
	/// </summary>
	private IEnumerator PoolStrongEnemyModel(string assetName, int poolNumber, Action endFunc)
	{
		if (poolNumber <= 0) {
			if (endFunc != null) {
				endFunc();
			}
			yield break;
		}
		GameObject asset;
		StrongEnemyModel.LoadAsset(assetName, out asset);
		if(asset != null) {
			for (int i = poolNumber; i > 0; --i)
			{
				if (currentPoolCount >= poolWaitCount) {
					currentPoolCount = 0;
					yield return null;
				}
				var game = UnityEngine.Object.Instantiate(asset) as GameObject;
				game.name = game.name.Replace("(Clone)", String.Empty);
				var model = game.AddComponent<StrongEnemyModel>();
				model.Init();
				model.Disappear();
				if ( StrongEnemyModelPool.GetInstance() != null) {
					StrongEnemyModelPool.GetInstance().Retain(assetName, model);
				}
				currentPoolCount++;
			}
		}
		if (endFunc != null) {
			endFunc();
		}
	}

	/// <summary>
	/// Each pass builds an optional left instance and a right instance. The pair is retained under
	/// the weapon's asset name only when a right asset exists, with left possibly null. Each pass
	/// uses one unit of the per-frame budget.
	/// </summary>
	private IEnumerator PoolWeaponModel(string assetName, int poolNumber, Action endFunc)
	{
		if (poolNumber <= 0) {
			if (endFunc != null) {
				endFunc();
			}
			yield break;
		}
		GameObject rightAsset;
		GameObject leftAsset;
		WeaponModel.LoadWeaponAssets(assetName, out rightAsset, out leftAsset);
		for (int i = poolNumber; i > 0; --i)
		{
			WeaponModel right = null;
			WeaponModel left = null;
			if (currentPoolCount >= poolWaitCount) {
				currentPoolCount = 0;
				yield return null;
			}
			GameObject game;
			if (leftAsset != null) {
				game = UnityEngine.Object.Instantiate(leftAsset) as GameObject;
				game.name = game.name.Replace("(Clone)", String.Empty);
				left = game.AddComponent<WeaponModel>();
				left.Init();
				left.Disappear();
			}
			if (rightAsset != null) {
				game = UnityEngine.Object.Instantiate(rightAsset) as GameObject;
				game.name = game.name.Replace("(Clone)", String.Empty);
				right = game.AddComponent<WeaponModel>();
				right.Init();
				right.Disappear();
				if (WeaponModelPool.GetInstance() != null ) {
					WeaponModelPool.GetInstance().Retain(assetName, right, left);
				}
			}
			currentPoolCount++;
		}
		if (endFunc != null) {
			endFunc();
		}
	}
}
}
