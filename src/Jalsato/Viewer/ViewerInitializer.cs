/*
 * Prepares the viewer scene. The coroutine Start sets the frame rate and creates the effect and
 * bullet pools. When UseMaster holds, it then waits through server metadata, asset loader setup,
 * master data loading and a bulk asset bundle load before raising Initialized. Other components
 * reach this component through SharedInstance, on the object named ViewerMainCamera, and poll
 * Initialized before doing their own setup. The bundles loaded here combine fixed lists with names
 * built from .prefab files found in project folders, each mapped to a lowercase bundle path by
 * AssetType.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Jalsato.Viewer
{
    /// <summary>
    /// Lives on the ViewerMainCamera object; SharedInstance depends on that object name.
    /// </summary>
    public class ViewerInitializer : MonoBehaviour
    {
        /// <summary>
        /// Picks the folder prefix that LoadAssetBundle puts before each prefab name; Effect serves
        /// all four skill effect folders.
        /// </summary>
        public enum AssetType
        {
            Character,
            Building,
            Weapon,
            Stage,
            Effect,
        }

        /// <summary>
        /// Stays null until the first SharedInstance call fills it.
        /// </summary>
        private static ViewerInitializer instance;
        /// <summary>
        /// ViewerMain.Update reads this every frame and does nothing until it is true.
        /// </summary>
        public bool Initialized;
        /// <summary>
        /// Copied into Application.targetFrameRate when Start runs.
        /// </summary>
        public int FrameRate = 30;
        public bool UseMaster = true;

        //ビューワ用特殊読み込み
        public static readonly string[] viewerLoadAssetBundles =
        {
            "effects/attack0.unity3d",

            //敵モーション用
            "arc/default/eny_0_001_001.unity3d",
            "arc/default/eny_0_002_001.unity3d",
            "arc/default/eny_1_001_001.unity3d",
            "arc/default/eny_1_002_001.unity3d",
            "arc/default/eny_2_001_001.unity3d",
            "arc/default/eny_2_002_001.unity3d",
            "arc/default/eny_3_001_001.unity3d",
            "arc/default/eny_3_002_001.unity3d",
            "arc/default/eny_4_001_001.unity3d",
            "arc/default/eny_4_002_001.unity3d",
        };

        /// <summary>
        /// Finds the component on the GameObject named ViewerMainCamera on first use, then returns
        /// the cached one; if no object has that name, GameObject.Find returns null and the
        /// GetComponent call throws.
        /// </summary>
        public static ViewerInitializer SharedInstance()
        {
            if (instance == null)
            {
                instance = GameObject.Find("ViewerMainCamera").GetComponent<ViewerInitializer>();
            }

            return instance;
        }

        /// <summary>
        /// Start waits on AssetLoader.allAssetsReady after this returns, so nothing here assumes a
        /// bundle has finished loading. The shader bundle is requested before all the others.
        /// </summary>
        private void LoadAssetBundles()
        {
            //マテリアルに必要なやつ
            AssetLoader.LoadAsset<UnityEngine.Object>("dependencies/shader.unity3d", null);

            //ビューワー用アセット読み込み
            AssetLoader.LoadAssets(AssetLoader.alwaysAssetBundles);
            AssetLoader.LoadAssets(AssetLoader.noBattleAssetBundles);

            //戦闘共通
            AssetLoader.LoadAssets(BattleAssetManager.battleCommonAssetBundles);
            AssetLoader.LoadAssets(BattleAssetManager.battleCommonAssetBundlesIgnoreTutorial);

            AssetLoader.LoadAssets(viewerLoadAssetBundles);

            // These folder paths are relative, so Directory.GetFiles resolves them against the
            // process working directory.
            LoadAssetBundle("Assets/AssetBundle/Characters/", AssetType.Character);
            LoadAssetBundle("Assets/AssetBundle/Buildings/",  AssetType.Building);
            LoadAssetBundle("Assets/AssetBundle/Weapons/",    AssetType.Weapon);
            LoadAssetBundle("Assets/AssetBundle/Stages/",     AssetType.Stage);

            // All four skill folders share the effects/ prefix, so a prefab name that appears in
            // two of them gives the same bundle name twice.
            LoadAssetBundle("Assets/AssetBundle/Effects/Skill/Lsw/", AssetType.Effect );
            LoadAssetBundle("Assets/AssetBundle/Effects/Skill/Ham/", AssetType.Effect );
            LoadAssetBundle("Assets/AssetBundle/Effects/Skill/Dsw/", AssetType.Effect );
            LoadAssetBundle("Assets/AssetBundle/Effects/Skill/Knc/", AssetType.Effect );
        }

        /// <summary>
        /// Turns each .prefab file directly inside path into a bundle name by its type prefix and
        /// hands the whole list to AssetLoader in one call; e.g. Characters/foo.prefab becomes
        /// characters/foo.unity3d. Other files, such as .meta, are ignored. A folder that does not
        /// exist makes Directory.GetFiles throw.
        /// </summary>
        private void LoadAssetBundle(string path, AssetType assetType)
        {
            var bundleFiles = new List<string>();

            // Converts to the platform separator before the folder is listed.
            path = ToPath(path);

            foreach(string file in System.IO.Directory.GetFiles(path))
            {
                string extension = System.IO.Path.GetExtension(file);
                if(extension == ".prefab")
                {
                    string assetName = System.IO.Path.GetFileNameWithoutExtension(file);
                    switch(assetType)
                    {
                    case AssetType.Character:
                        bundleFiles.Add("characters/" + assetName + ".unity3d");
                        break;
                    case AssetType.Building:
                        bundleFiles.Add("buildings/" + assetName + ".unity3d");
                        break;
                    case AssetType.Weapon:
                        if(assetName.EndsWith("_left") || assetName.EndsWith("_right"))
                        {
                            assetName = assetName.Substring(0, assetName.Length - 2);
                        }
                        bundleFiles.Add("weapons/" + assetName + ".unity3d");
                        break;
                    case AssetType.Stage:
                        bundleFiles.Add("stages/" + assetName + ".unity3d");
                        break;
                    case AssetType.Effect:
                        bundleFiles.Add("effects/" + assetName + ".unity3d");
                        break;
                    default:
                        break;
                    }
                }
            }
            //// リソース読み込み
            Jalsato.Service.Noraneco.AssetLoader.LoadAssets(bundleFiles.ToArray());
        }

        private string ToPath(string path)
        {
            return path.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Runs as a coroutine: each yield return null waits one frame, so every wait loop below
        /// checks its flag once per frame and has no timeout.
        /// </summary>
        private IEnumerator Start()
        {
            // メインカメラを取得して、viewerのカメラに取り込む
            MapCamera.Instance.UseCapturedTexture();
			
            /// PC 向け
            Application.targetFrameRate = FrameRate;

            // The pools exist before Initialized is raised, so they are in place before
            // ViewerMain.Update sets up the viewer objects.
            EffectPool.CreateInstance();
            BulletPool.CreateInstance();

            UseMaster = false;
            if(!UseMaster)
            {
                // Without master setup, the viewer is marked ready at once and Start never yields.
                Initialized = true;
            }

            /// セットアップ
            if(UseMaster)
            {
                Initialized = false;

                /// MetaAll
                MetaAll metaAll = new MetaAll();
                // The MetaAll response supplies the CDN value that AssetLoader.Init needs, so the
                // loop blocks until a response arrives.
                CommunicationEngine.GetInstance().AddCommand(metaAll);

                while(metaAll.response == null)
                {
                    yield return null;
                }

                /// AssetLoader
                AssetLoader.Instance.Init(metaAll.response.cdn);
                // Two waits in a row: first until the loader is initialized, then until every
                // asset it requested is ready.
                while(!AssetLoader.initialized)
                {
                    yield return null;
                }

                while(!AssetLoader.allAssetsReady)
                {
                    yield return null;
                }

                /// Master
                MasterManager.Instance.Load();

                // LoadAssetBundles is held back until master data reports ready.
                while(!MasterManager.Instance.ready)
                {
                    yield return null;
                }

                LoadAssetBundles();
                // The same readiness flag is checked again so that the bundles just queued are
                // loaded before Initialized turns true.
                while(!AssetLoader.allAssetsReady)
                {
                    yield return null;
                }

                Initialized = true;
            }
            // Runs on both paths, in the same frame as Initialized becoming true and with no yield
            // in between, so it finishes before ViewerMain.Update can see the flag.
            AssetInfoMaster.SharedInstance().Init();
        }
    }
}
