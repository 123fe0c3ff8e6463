using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// Class defining the runtime StrongEnemyModel construction cache.
    /// </summary>
    public class StrongEnemyModelPool : PoolBase<StrongEnemyModel>
    {
        /// <summary>
        /// One pool object per process: CreateInstance does nothing while an instance is held, and
        /// DestroyInstance clears the reference so a later CreateInstance builds a new one.
        /// </summary>
        private static StrongEnemyModelPool instance;

        /// <summary>
        /// Create this instance of StrongEnemyPool GameObject.
        /// </summary>
        public static void CreateInstance()
        {
            if (instance == null)
            {
                var obj = new GameObject("StrongEnemyModelPool");
                instance = obj.AddComponent<StrongEnemyModelPool>();
            }
        }

        /// <summary>
        /// Get StrongEnemyModelPool instance.
        /// </summary>
        /// <returns></returns>
        public static StrongEnemyModelPool GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Destroy this instance of StrongEnemyModelPool GameObject
        /// </summary>
        public static void DestroyInstance()
        {
            if (instance != null)
            {
                // Reset runs before the static reference is dropped, so GetInstance never hands
                // out a pool that is being torn down.
                instance.Reset();
                instance = null;
            }
        }
    }

    /// <summary>
    /// Class defining the runtime WeaponModel construction cache.
    /// </summary>
    public class WeaponModelPool : MonoBehaviour
    {
        private static WeaponModelPool instance;
        /// <summary>
        /// Keyed by item ID. Each list holds right/left model pairs in the order they were
        /// retained, and either side of a pair may be null.
        /// </summary>
        private Dictionary<string, LinkedList<Tuple<WeaponModel, WeaponModel>>> pools;

        /// <summary>
        /// Create this instance of WeaponModelPool GameObject.
        /// </summary>
        public static void CreateInstance()
        {
            if (instance == null)
            {
                var obj = new GameObject("WeaponModelPool");
                instance = obj.AddComponent<WeaponModelPool>();
            }
        }

        /// <summary>
        /// Get WeaponModelPool instance.
        /// </summary>
        /// <returns></returns>
        public static WeaponModelPool GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Destroy thjs instance of WeaponModelPool GameObject
        /// </summary>
        public static void DestroyInstance()
        {
            if (instance != null)
            {
                instance.Reset();
                instance = null;
            }
        }

        void Awake()
        {
            pools = new Dictionary<string, LinkedList<Tuple<WeaponModel, WeaponModel>>>();
            // The pool outlives scene loads. Retained models are parented under this object, so
            // they survive with it.
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// If the weapon with the corresponding item ID exists, obtain that exists.
        /// </summary>
        /// <returns></returns>
        /// <param name="key">Item Id</param> <param name="right">Right weapon.</param> <param name="left">Left weapon.</param>
        public bool TryGetValue(string key, out WeaponModel right, out WeaponModel left)
        {
            // Both outs are null whenever this returns false.
            right = null;
            left = null;

            LinkedList<Tuple<WeaponModel, WeaponModel>> weapons;
            // A null key is checked first because Dictionary.TryGetValue throws on a null key.
            if (key != null && pools.TryGetValue(key, out weapons))
            {
                // A list can stay in the dictionary after its last pair is taken, so an empty list
                // also counts as a miss.
                if (weapons.Count > 0)
                {
                    right = weapons.First.Value.Item1;
                    left = weapons.First.Value.Item2;
                    // The pair is removed so it is handed out once. Pairs come back oldest first.
                    weapons.RemoveFirst();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Retain a weapon with the corresponding item ID.
        /// </summary>
        /// <param name="key">Item Id</param> <param name="right">Right weapon.</param> <param name="left">Left weapon.</param>
        public void Retain(string key, WeaponModel right, WeaponModel left)
        {
            LinkedList<Tuple<WeaponModel, WeaponModel>> weapons;
            // The key must not be null: the dictionary lookup throws on a null key. The first
            // Retain for a key creates its list.
            if (!pools.TryGetValue(key, out weapons))
            {
                weapons = new LinkedList<Tuple<WeaponModel, WeaponModel>>();
                pools[key] = weapons;
            }

            var item = new Tuple<WeaponModel, WeaponModel>(right, left);
            weapons.AddLast(item);

            if (right != null)
            {
                // Reparenting under the pool keeps the model alive across scene changes, because
                // the pool is marked DontDestroyOnLoad.
                right.transform.SetParent(gameObject.transform);
            }

            if (left != null)
            {
                left.transform.SetParent(gameObject.transform);
            }
        }

        /// <summary>
        /// Destroys the cached weapon models and this pool.
        /// </summary>
        public void Reset()
        {
            foreach (var pool in pools)
            {
                foreach (var weapon in pool.Value)
                {
                    if (weapon.Item1 != null)
                    {
                        GameObject.Destroy(weapon.Item1.gameObject);
                    }

                    if (weapon.Item2 != null)
                    {
                        GameObject.Destroy(weapon.Item2.gameObject);
                    }
                }
            }

            // Unity defers Destroy to the end of the frame, so the models and the pool object
            // still exist for the rest of this frame.
            GameObject.Destroy(this.gameObject);
        }
    }


    /// <summary>
    /// Class that defines stage UI schema.
    /// </summary>
    public class StageUISchema
    {
        public List<int> bosses;
        public List<int> subBosses;
        public List<int> enemies;

        public StageUISchema()
        {

        }
    }

    /// <summary>
    /// Class defining stage.
    /// </summary>
    public class Stage
    {
        // performance stage scene tag
        public const string PERFORMANCE_STAGE_TAG = "PerformanceStage";

        // stage file directory path (asset bundle folder)
        public const string PREFAB_DIR_PATH = "Assets/AssetBundle/Stages/"; // stage jsons and prefabs
        public const string JSON_DIR_PATH = "Assets/AssetBundle/Stages/"; // stage jsons

        public const string ORIGIN_MAP_DIR_PATH =  "Assets/AssetBundle/Develop/EditStage/OriginMap/";

        // stage file suffix path
        public const string SUFFIX_STAGE_JSON = "_stage";
        public const string SUFFIX_ASSET_JSON = "_assets";
        public const string SUFFIX_GROUND_JSON = "_grounds";
        public const string SUFFIX_RULE_JSON = "_rule";
        public const string SUFFIX_UI_JSON = "_ui";

        public const string PREFIX_ASSET_NAME = "map_";
        private static Action meterAction;
        private static Action enemyAction;
        private static Action goalAction;

        /// <summary>
        /// Get performace stage name from assetName.
        /// </summary>
        /// <param name="assetName">asset name</param>
        public static string GetPerformanceStageName(string assetName)
        {
            // An empty or null name falls back to "001_0".
            string stageName = "001_0";
            if (!string.IsNullOrEmpty(assetName))
            {
                // LastIndexOf gives -1 when there is no underscore, so the start becomes 0 and the
                // whole name is kept. For example, "map_12" gives "12".
                int lastindex = assetName.LastIndexOf("_") + 1;
                stageName = assetName.Substring(lastindex, assetName.Length - lastindex);
            }
            return stageName;
        }

        /// <summary>
        /// Get stage file path with stage json file.
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        /// <param name="suffix">File suffix.</param>
        public static string GetJsonPath(string assetName, string suffix)
        {
            return JSON_DIR_PATH + assetName + suffix + ".json";
        }

        /// <summary>
        /// Get stage file path with stage prefab.
        /// </summary>
        /// <param name="modelName">model name.</param>
        public static string GetPrefabPath(string modelName)
        {
            return PREFAB_DIR_PATH + modelName + ".prefab";
        }

        /// <summary>
        /// Get stage file path with scene.
        /// </summary>
        /// <param name="modelName">model name.</param>
        public static string GetScenePath(string modelName)
        {
            return AssetLoader.GetSceneAssetPath(modelName);
        }

        /// <summary>
        /// Get stage asset bundle path with stage prefab.
        /// </summary>
        /// <param name="modelName">Model name.</param>
        public static string GetAssetBundlePath(string modelName, bool isScene = false)
        {
            // For example, "map_12" gives "stages/map_12.unity3d", and with isScene it gives
            // "scenes/map_12.unity3d".
            return (isScene ? "scenes/" : "stages/") + modelName + ".unity3d";
        }

        /// <summary>
        /// Gets the name of the asset.
        /// </summary>
        /// <returns>The asset name.</returns>
        /// <param name="stageId">Stage identifier.</param>
        public static string GetAssetName(int stageId)
        {
            // Stage 12 gives "map_12". This is both the bundle name and the prefix of the text
            // asset names inside it.
            return PREFIX_ASSET_NAME + stageId;
        }

        /// <summary>
        /// Get the stage local asset bundle path for stage info from stage id.
        /// </summary>
        /// <returns>The asset bundle path of stage info.</returns>
        /// <param name="stageId">Stage identifier.</param>
        public static string GetAssetBundlePathOfStageInfo(int stageId)
        {
            string modelName = GetAssetName(stageId);
            return GetAssetBundlePath(modelName);
        }

        /// <summary>
        /// Get the stage local asset bundle path for development from stage id.
        /// </summary>
        /// <returns>The asset bundle path of debug.</returns>
        /// <param name="stageId">Stage identifier.</param>
        public static string GetDevelopmentAssetBundlePath(int stageId)
        {
            return GetDevelopmentAssetBundlePath(GetAssetName(stageId));
        }

        /// <summary>
        /// Get the stage local asset bundle path for development from model name.
        /// </summary>
        /// <returns>The asset bundle path of debug.</returns>
        /// <param name="modelName">Model name.</param>
        public static string GetDevelopmentAssetBundlePath(string modelName)
        {
            return "development/" + modelName + ".unity3d";
        }

        /// <summary>
        /// Get the development stage path from model name.
        /// </summary>
        /// <returns>The development stage prefab path.</returns>
        /// <param name="modelName">Model name.</param>
        public static string GetDevelopmentStagePath(string modelName)
        {
            return ORIGIN_MAP_DIR_PATH + modelName + ".prefab";
        }

        /// <summary>
        /// Loads the asset bundles of stage info.
        /// </summary>
        /// <param name="stageId">Stage identifier.</param>
        public static void LoadAssetBundlesOfStageInfo(int stageId)
        {
            var paths = new List<string>();

            paths.Add(GetAssetBundlePathOfStageInfo(stageId));

            // Loading is asynchronous. Callers poll IsLoadedAssetBundlesOfStageInfo before reading
            // the JSON.
            AssetLoader.LoadAssets(paths.ToArray(), AssetLoader.AssetType.None, false);
        }

        /// <summary>
        /// Determines whether this instance is loaded asset bundles of stage info.
        /// </summary>
        /// <returns><c>true</c> if this instance is loaded asset bundles of stage info; otherwise, <c>false</c>.</returns>
        public static bool IsLoadedAssetBundlesOfStageInfo()
        {
            // This reports the loader's global ready flag, so it stays false while any other asset
            // load is still in flight.
            return AssetLoader.allAssetsReady;
        }
        /// <summary>
        /// Sets the battle info data.
        /// </summary>
        /// <param name="battleInfo">Battle info.</param>
        public static bool SetBattleInfo(BattleInfo battleInfo)
        {
            if (battleInfo == null)
            {
                Debug.LogError("Battle info is null !!!");
                return false;
            }

            int stageId = battleInfo.GetStageId();

            // Each JSON loader shows an error popup and returns an empty string when its asset is
            // missing. IsCollectData then decides the result, not these calls.
            battleInfo.SetAssetInfo(LoadAssetsJson(stageId));
            battleInfo.SetBattleRule();
            battleInfo.SetBattleGroundData(LoadGroundsJson(stageId));
            battleInfo.SetBattleStageData(LoadStageJson(stageId));

            return battleInfo.IsCollectData();
        }

        public static GameObject GetDevelopmentStageAsset(string stageName)
        {
            GameObject go = AssetLoader.GetLoadedAsset<GameObject>(GetDevelopmentAssetBundlePath(stageName), stageName);
            return go;
        }

        /// <summary>
        /// Instantiate the stage.
        /// </summary>
        /// <param name="stageName">stage name.</param>
        /// <param name="time">stage time.</param>
        public static int Create(string stageName, int time)
        {
            // The scene name is the stage name plus "_" plus the time. For example, "map_12" and 3
            // give "map_12_3".
            return AssetLoader.Instance.LoadScene(stageName + "_" + time);
        }

        /// <summary>
        /// Instantiate the performance stage.
        /// </summary>
        /// <param name="stageName">Stage name.</param>
        /// <param name="time">Stage time.</param>
        public static int CreatePerformanceStage(string stageName, int time)
        {
            // Only the part after the last underscore is used. For example, "map_12" with time 2
            // loads scene "12_2".
            string performanceStageName = GetPerformanceStageName(stageName);
            
            string performance = performanceStageName + "_" + time;

            return AssetLoader.Instance.LoadScene(performance);
        }
        
        /// <summary>
        /// Destroy the stage.
        /// </summary>
        public static void StageDestroy()
        {
            // The stage is found by the object name "Background3D". The scene holding the first
            // match is unloaded, and nothing happens if there is no match.
            GameObject stage = GameObject.Find("Background3D");
            if (stage != null)
            {
                AssetLoader.SceneDestroy(stage.scene.name);
            }
        }

        /// <summary>
        /// Destroy the performance stage.
        /// </summary>
        public static void PerformanceStageDestroy()
        {
            // FindWithTag returns only active objects, so an inactive performance stage is not
            // unloaded.
            GameObject performanceStage = GameObject.FindWithTag(PERFORMANCE_STAGE_TAG);

            if (performanceStage != null)
            {
                AssetLoader.SceneDestroy(performanceStage.scene.name);
            }
        }

        /// <summary>
        ///  Load json file of stage data with the given suffix.
        /// </summary>
        /// <param name="mapId">Map identifier.</param>
        /// <param name="suffix">File suffix.</param>
        public static string LoadJson(int mapId, string suffix)
        {
            string modelName = GetAssetName(mapId);

            TextAsset asset = null;

            // Assets are looked up as "map_<id><suffix>" inside "stages/map_<id>.unity3d". For
            // example, 12 with "_rule" looks up "map_12_rule".
            asset = AssetLoader.GetLoadedAsset<TextAsset>(GetAssetBundlePath(modelName), modelName + suffix);

            if(asset == null) 
            {
                // The second callback restarts the game. The popup does not block, so execution
                // continues to the return below.
                ErrorPopup.Show(ErrorType.Data, 2002, string.Empty,
                    new Action(() => {
                    }),
                    new Action(() => {
                        NoranecoMain.Instance.Restart(false);
                    }),
                    new Action(() => {
                    })
                );
                // Callers get an empty string, never null, when the asset is missing.
                return string.Empty;
            }

            return asset.text;
        }

        /// <summary>
        /// Load json file thaat store stage UI schema.
        /// </summary>
        /// <returns>The assets json.</returns>
        /// <param name="mapId">Map identifier.</param>
        public static string LoadUIJson(int mapId)
        {
            return LoadJson(mapId, SUFFIX_UI_JSON);
        }

        /// <summary>
        /// Load json file that store stage asset infomation.
        /// </summary>
        /// <returns>The assets json.</returns>
        /// <param name="mapId">Map identifier.</param>
        public static string LoadAssetsJson(int mapId)
        {
            return LoadJson(mapId, SUFFIX_ASSET_JSON);
        }

        /// <summary>
        ///  Load json file with stage ground info.
        /// </summary>
        /// <param name="mapId">Map identifier.</param>
        public static string LoadGroundsJson(int mapId)
        {
            return LoadJson(mapId, SUFFIX_GROUND_JSON);
        }

        /// <summary>
        /// Load json file with stage info.
        /// </summary>
        /// <returns>The stage json.</returns>
        /// <param name="mapId">Map identifier.</param>
        public static string LoadStageJson(int mapId)
        {
            return LoadJson(mapId, SUFFIX_STAGE_JSON);
        }
    }
}
