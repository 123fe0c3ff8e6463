/*
 * Loads the game's master data tables from one asset bundle into wrapper objects, spreading the
 * work over several frames and reporting progress and readiness. Load reads the bundle's source
 * hash and creates the Loader enumerator, and Update then advances it one step per frame until
 * ready becomes true. Each step loads one or more tables through Load<T>, and yields when the time
 * since the last yield exceeds the per-frame allowance. The plugin master text is handed to
 * NoranecoPlugin in the middle of the sequence, and after every table is loaded each wrapper is
 * notified and the bundle is unloaded. Restart destroys the wrappers and clears all load state so
 * that Load can run again. MasterInfo holds the per-platform version and hash record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master {

    /// <summary>
    /// Information of master data per platform.
    /// </summary>
    public class MasterInfo {

        /// <summary>
        /// Record for Android builds; the ios field below has the same shape.
        /// </summary>
        public Target android;
        public Target ios;

        /// <summary>
        /// Master data information of one platform.
        /// </summary>
        public class Target {
            /// <summary>
            /// Checksum, version and the two hashes for one platform's master data. Nothing in this
            /// file reads or writes them.
            /// </summary>
            public uint crc;
            public int version;
            public string dataHash;
            public string schemaHash;
        }
    }

    /// <summary>
    /// This class manages master data.
    /// </summary>
    public class MasterManager : SingletonMonoBehaviour<MasterManager> {

        /// <summary>
        /// Path data of master data files.
        /// </summary>
        public const string BUNDLE = "master/master.unity3d";

        /// <summary>
        /// Name prefix of master data files.
        /// </summary>
        private const string PREFIX = "master_";

        /// <summary>
        /// Folder path of asset bundle files.
        /// </summary>
        private const string DIRECTORY = "Assets/AssetBundle/Master/";

        /// <summary>
        /// Maximum allowance time for one frame of master data loading process.
        /// </summary>
        private const float LOADING_ALLOWANCE_TIME = 0.016f;

        /// <summary>
        /// Master data Dictionary.
        /// </summary>
        Dictionary<string, IMasterWrapper> dictionary;

        /// <summary>
        /// Enumerator for Coroutine.
        /// </summary>
        IEnumerator loader;

        /// <summary>
        /// Loading process from 0% to 100%.
        /// </summary>
        public int loadProgress = 0;

        /// <summary>
        /// Get "filePath" for AssetMasterAccessor.
        /// </summary>
        public static string GetMasterFilePath(string fileName) {
            // Joins directory, name and extension with no separator checks. For example,
            // "master_Quest" gives "Assets/AssetBundle/Master/master_Quest.asset".
            return DIRECTORY+fileName+".asset";
        }

        /// <summary>
        /// Get "filePath" for AssetPluginMasterAccessor.
        /// </summary>
        public static string GetPluginMasterFilePath(string fileName) {
            // Same directory as GetMasterFilePath, but with a ".txt" extension.
            return DIRECTORY+fileName+".txt";
        }

        /// <summary>
        /// Try to get an AssetBundle hash of master data files.
        /// </summary>
        public static bool TryGetAssetBundleHash(out string assetBundleHash) {
            // The out value is set to null first, so it is null whenever the method returns false.
            assetBundleHash = null;
            // Any missing link in the chain (loader instance, bundle manager or manifest) means no
            // hash can be read yet. The method then returns false instead of throwing.
            if((AssetLoader.instance == null) ||
               (AssetLoader.instance.bundleManager == null) ||
               (AssetLoader.instance.bundleManager.manifest == null)) {
                return false;
            }
            // Reads the manifest's hash for the master bundle path and turns it into a string.
            assetBundleHash = AssetLoader.instance.bundleManager.manifest.GetAssetBundleHash(BUNDLE).ToString();
            return true;
        }

        /// <summary>
        /// Reset MasterManager's singleton.
        /// </summary>
        public static void Restart() {
            // The dictionary is null until Loader has run its first step, so Restart before any
            // load skips the teardown.
            if(Instance.dictionary != null) {
                foreach(var wrapper in Instance.dictionary.Values) {
                    // Each wrapper is destroyed before the dictionary is emptied, so no wrapper is
                    // dropped without its Destroy call.
                    wrapper.Destroy();
                }
                Instance.dictionary.Clear();
            }
            // Clears the static source hash set by Load.
            hash = null;
            // Skill level maxima are reset through a static MasterExchange call, separately from
            // the wrappers destroyed above.
            MasterExchange.ResetSkillLevelMax();
            Instance.loadProgress = 0;
            // Dropping the enumerator and clearing ready lets a later Load start over. Load does
            // not reset ready itself, so Restart has to come between two loads; otherwise Update
            // would discard the new loader after its first step.
            Instance.loader = null;
            Instance.ready = false;
        }

        /// <summary>
        /// Get whether the loading of master data is completed.
        /// </summary>
        public bool ready { private set; get; }

        /// <summary>
        /// Do something in each frame.
        /// </summary>
        void Update() {
            // Drives Loader by hand, one MoveNext per frame, instead of through StartCoroutine.
            if(loader != null) {
                loader.MoveNext();
                // Loader sets ready just before its final yield, so the step that finishes the
                // load is also the one after which the enumerator is released, and it never
                // resumes.
                if(ready) {
                    loader = null;
                }
            }
        }

        /// <summary>
        /// Start loading master data.
        /// </summary>
        public void Load() {
            // The hash text asset comes from the same bundle as the tables. It must be read here,
            // before Loader unloads that bundle at the end.
            var hash = AssetLoader.GetLoadedAsset(BUNDLE, "source_hash") as TextAsset;
            if(hash == null) {
                // When the hash asset is missing, only a warning is logged and MasterManager.hash
                // keeps whatever value it had before.
                Debug.LogWarning("no master hash");
            }
            else {
                // The local variable shadows the static property, so the class name is needed to
                // assign the static hash.
                MasterManager.hash = hash.text;
            }
            // Only the local TextAsset reference is cleared here; the static hash set above is
            // kept.
            hash = null;
            // Creating the iterator runs none of its body. The dictionary and the loading start on
            // the next Update.
            loader = Loader();
            loadProgress = 0;
        }

        /// <summary>
        /// Text of the bundle's "source_hash" asset. It is set by Load and cleared by Restart.
        /// </summary>
        public static string hash { get; private set; }

        /// <summary>
        /// Progress goes from 5 to 8 over the first three tables and jumps by 20 for the
        /// MasterExchange and plugin step, giving 28. The next 54 single-unit tables bring it to
        /// 82. It is then set to 99 before the wrapper callbacks and to 100 when ready.
        /// </summary>
        private IEnumerator Loader() {

            // A fresh dictionary replaces any earlier one on every run, so all tables are looked
            // up again.
            dictionary = new Dictionary<string, IMasterWrapper>();

            loadProgress = 5;

            // Yields once so the 5% value can be shown before any table is loaded.
            yield return null;

            // Start of the current frame's time slice. Each later check compares against it and
            // moves it forward only when a yield happens.
            float progressTime = Time.realtimeSinceStartup;

            // Each check after a table yields only once more than LOADING_ALLOWANCE_TIME (0.016 s)
            // has passed since the last yield. Several small tables can share one frame, while a
            // slow table still runs to completion before the check.
            Load<MasterAsset>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterAttackMotion>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterBattleParameter>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            // Unconditional frame break before the step that loads MasterExchange and sends the
            // plugin master.
            yield return null;

            Load<MasterExchange>();
            // Runs right after Load<MasterExchange>() in the same step, because it reads
            // MasterExchange's skill level maxima before passing the plugin text on.
            LoadPluginMaster();

            // This step counts as 20 units: 5 + 3 tables + 20 gives 28.
            loadProgress += 20;

            yield return null;

            Load<MasterBuff>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterCastName>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterCharacterActiveSkill>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterCharacterDialogue>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterCharacterEnhancement>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterCharacterSpecialAttack>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterDropItem>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterEventParameter>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterFieldEffect>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGacha>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGachaService>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGachaSpec>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGachaItem>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGameEvent>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterHugeBoss>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterItem>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterBoostItem>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterLevelParameter>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterLoginBonus>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterMilitaryProjectile>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterMission>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterObject>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterParameter>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterPassiveSkill>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterQuest>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterQuestMission>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterScenario>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterSkitAsset>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterSpawnPoint>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterStoryChapter>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterStoryEpisode>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterStoryPart>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterStoryRegion>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterStoryReward>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterStoryRewardSet>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterStoryStage>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterSound>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterText>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterWeapon>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterTips>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterTicket>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterWorldTips>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterItemShop>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterHcShop>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGuildShopItem>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGuildShopLineup>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGuildRankIcon>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGuildBattleReward>();
            ++loadProgress;
            if(Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterGuildBattleTerm>();

            loadProgress++;

            if (Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterEnableCharaTips>();

            loadProgress++;

            if (Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterLoadingTips>();

            loadProgress++;

            if (Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterTutorialMiniSerif>();

            loadProgress++;

            if (Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterHit>();

            loadProgress++;

            if (Time.realtimeSinceStartup - progressTime > LOADING_ALLOWANCE_TIME) {
                yield return null;
                progressTime = Time.realtimeSinceStartup;
            }

            Load<MasterHomeBanner>();

            loadProgress++;

            // The counter is 82 here after the last table; it is set straight to 99 whatever the
            // table count.
            loadProgress = 99;
            yield return null;

            // Callbacks run only after every table that loaded successfully is in the dictionary.
            // Tables whose asset was missing have no wrapper and get no call.
            foreach(var wrapper in dictionary.Values) {
                wrapper.OnFinishMasterLoad();
            }
            
            // Unloads the master bundle once the hash, every table and the plugin text have been
            // read from it.
            AssetLoader.UnloadAssets(new string[]{BUNDLE}, false);

            // ready is set before the final yield so that Update sees it after this step and
            // releases the loader.
            ready = true;
            loadProgress = 100;
            yield return null;
        }

        /// <summary>
        /// The asset name comes from stripping the first six characters of the class name. For
        /// example, MasterQuest reads "master_Quest" from the bundle and is stored under the key
        /// "MasterQuest".
        /// </summary>
        private void Load<T>() where T : IMasterWrapper, new() {
            var className = typeof(T).Name;
            var name = className.Substring("Master".Length);
            // The wrapper is created before the asset lookup, so a missing asset leaves it
            // discarded.
            var wrapper = new T();
            var scriptableObject = AssetLoader.GetLoadedAsset(BUNDLE, PREFIX+name) as ScriptableObject;
            // A missing table is only logged. Loader still counts progress for it, and the
            // dictionary gets no entry under that class name.
            if(scriptableObject == null) {
                Debug.LogError("MasterData is null: "+name);
                return;
            }
            wrapper.SetData(scriptableObject);
            // Indexer assignment overwrites any wrapper already stored under the same class name.
            dictionary[className] = wrapper;
        }

        /// <summary>
        /// Load a master data for plugin.
        /// </summary>
        private void LoadPluginMaster() {
            // Loaded from the same bundle under a fixed name rather than through the "master_"
            // naming used by Load<T>.
            var asset = AssetLoader.GetLoadedAsset(BUNDLE, "master_plugin") as TextAsset;
            // Without the plugin text, the plugin receives neither the skill level maxima nor any
            // master data.
            if(asset == null) {
                Debug.LogError("no plugin master");
                return;
            }

            var characterPassiveSkillLevelMax = MasterExchange.GetCharacterPassiveSkillLevelMax();
            var weaponSkillLevelMax = MasterExchange.GetWeaponSkillLevelMax();
            // The level maxima are set on the plugin before LoadMaster is given the text.
            NoranecoPlugin.SetPassiveSkillMaxLevel(
                    characterPassiveSkillLevelMax,
                    weaponSkillLevelMax);

            int result = NoranecoPlugin.LoadMaster(asset.text);
            // A non-zero result is only logged; loading of the other tables continues.
            if(result != 0) {
                Debug.LogError("failed to load master data to plugin");
            }
            // Reached on success and on failure alike, so the text asset is released in both cases
            // once the plugin has been given it.
            Resources.UnloadAsset(asset);
        }
    }
}
