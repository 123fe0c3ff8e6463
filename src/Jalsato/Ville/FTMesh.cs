/*
 * Loads each group of mesh sources in `meshSources` into material and mesh pairs, stored in
 * `data`, with one renderer and filter pair per slot on this object and its child objects. Items
 * come from the shared `FTMeshResourceCache`. `Start` and `Restart` both run `StartCommon`. It
 * sizes the arrays and takes whatever the cache already holds. It then loads the rest through the
 * cache with the loader callbacks below, and calls `OnLoad` once every source is filled. Every
 * cache name this instance takes is recorded so that `Destroy` can release it. Static helpers
 * release cache entries by source path and keep a scene-wide list of meshes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalsato.Ville
{
    public class FTMesh : MonoBehaviour
    {
        /// <summary>
        /// One mesh file inside an archive. Before cache names are built, the archive path is
        /// rewritten with the same replacement everywhere.
        /// </summary>
        public class MeshSource
        {
            public string archivePath;
            public string meshFileName;
            public MeshSource(string archivePath, string meshFileName)
            {
                this.archivePath = archivePath;
                this.meshFileName = meshFileName;
            }
        }
        /// <summary>
        /// The material and mesh that fill one slot of a group.
        /// </summary>
        protected class Data
        {
            public Material material;
            public OfflineRenderedMesh renderedMesh;
            public Data(Material material, OfflineRenderedMesh renderedMesh)
            {
                this.material = material;
                this.renderedMesh = renderedMesh;
            }
        }
        /// <summary>
        /// Keyed by group name. The index of a source in its list is its slot index in the matching
        /// `data` array.
        /// </summary>
        protected Dictionary<string, List<MeshSource>> meshSources = new Dictionary<string, List<MeshSource>>();
        /// <summary>
        /// Set by `StartCommon` and cleared by `Destroy`. When it is false, pending loads stop and
        /// a second `Destroy` only destroys the game object.
        /// </summary>
        public bool isAlive;
        /// <summary>
        /// Cache names of the meshes this instance took. Each entry is released once in `Destroy`,
        /// so a name listed twice is released twice.
        /// </summary>
        protected List<string> loadedMeshes;
        protected List<string> loadedTextures;
        /// <summary>
        /// The first group key met during the first start. Once set, it is kept on later restarts.
        /// </summary>
        protected string defaultName;
        /// <summary>
        /// Rebuilt on every start, with one array per group. A slot stays null until its source is
        /// taken from the cache or loaded.
        /// </summary>
        protected Dictionary<string, Data[]> data;
        /// <summary>
        /// Index 0 lives on this game object. Higher indices live on child objects.
        /// </summary>
        protected MeshRenderer[] meshRenderers;
        protected MeshFilter[] meshFilters;

        public virtual void Start()
        {
            StartCommon(false);
        }

        public virtual void Restart()
        {
            StartCommon(true);
        }

        /// <summary>
        /// The order matters: the arrays must exist before either initializer writes into
        /// `data[group][index]`.
        /// </summary>
        public void StartCommon(bool isRestart)
        {
            isAlive = true;

            // The lists are kept across a restart, so names taken before it are still released by
            // `Destroy`.
            loadedMeshes = loadedMeshes ?? new List<string>();
            loadedTextures = loadedTextures ?? new List<string>();
            data = new Dictionary<string, Data[]>();

            // フィルター、レンダラー生成用
            int maxMeshCount = 0;
            // 背景３個用
            foreach (var groupName in meshSources)
            {
                var nm = groupName.Key;
                if (defaultName == null)
                {
                    defaultName = nm;
                }
                var cnt = groupName.Value.Count;
                data[nm] = new Data[cnt];
                // Example: groups with 3 and 2 sources give a count of 3, which makes three
                // renderer objects.
                maxMeshCount = (cnt > maxMeshCount) ? cnt : maxMeshCount;
            }
            // Renderers are only created on the first start. A restart reuses the arrays sized by
            // the largest group at that time.
            if (isRestart == false)
            {
                InitFiltersAndRenderes(maxMeshCount);
            }
            // loaded済みの物と未loadの物を分割して
            var or = InitializeCachedData();
            // 未loadの物をinitializeする
            InitializeFromMeshSources(or);
        }

        /// <summary>
        /// The child objects at renderer index 1 and 2, kept so their z position can be changed
        /// later.
        /// </summary>
        private GameObject add1;
        private GameObject add2;

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnLoad()
        {
        }

        public virtual void Update()
        {
        }

        protected virtual void OnApplicationPause(bool paused)
        {
        }

        /// <summary>
        /// Skips the release when `Destroy` has already run, so cache references are not released
        /// twice.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (isAlive)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Releases in this order: textures, meshes, components, child objects, then the object
        /// itself.
        /// </summary>
        public virtual void Destroy()
        {
            if (!isAlive)
            {
                if (gameObject != null)
                {
                    GameObject.Destroy(gameObject);
                }
                return;
            }
            // Cleared first, so that a second call (for example from `OnDestroy`) and any load
            // still in progress both see the instance as dead.
            isAlive = false;

            if (loadedTextures != null)
            {
                foreach (var name in loadedTextures)
                {
                    FTMeshResourceCache.SharedInstance().UnloadTextures(name);
                }
                loadedTextures = null;
            }

            if (loadedMeshes != null)
            {
                foreach (var name in loadedMeshes)
                {
                    // Unloadはかならずしも成功しないのでここの結果は無視する
                    FTMeshResourceCache.SharedInstance().UnloadOfflineRenderedMesh(name);
                }
                loadedMeshes = null;
            }

            if (meshRenderers != null)
            {
                int cnt = meshRenderers.Length;
                for (int i = 0; i < cnt; ++i)
                {
                    GameObject.Destroy(meshRenderers[i]);
                }
                meshRenderers = null;
            }
            if (meshFilters != null)
            {
                int cnt = meshFilters.Length;
                for (int i = 0; i < cnt; ++i)
                {
                    GameObject.Destroy(meshFilters[i]);
                }
                meshFilters = null;
            }
            if (add1 != null)
            {
                GameObject.Destroy(add1);
                add1 = null;
            }
            if (add2 != null)
            {
                GameObject.Destroy(add2);
                add2 = null;
            }
            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Only z is changed. This does nothing when fewer than two renderer objects were made.
        /// </summary>
        public void SetPositionZForAdd1(float z)
        {
            if (add1 != null)
            {
                add1.transform.localPosition = new Vector3(add1.transform.localPosition.x, add1.transform.localPosition.y, z);
            }
        }
        public void SetPositionZForAdd2(float z)
        {
            if (add2 != null)
            {
                add2.transform.localPosition = new Vector3(add2.transform.localPosition.x, add2.transform.localPosition.y, z);
            }
        }

        /// <summary>
        /// Index 0 adds components to this object. Each higher index gets a new child object with a
        /// reset transform. For example, an object named "Bg" gets children "Bg_1" and "Bg_2".
        /// </summary>
        private void InitFiltersAndRenderes (int size)
        {
            // 背景とビル建設中用に追加でnameを作る
            if (size <= 0) {
                size = 1;
            }
            meshFilters = new MeshFilter[size];
            meshRenderers = new MeshRenderer[size];

            var i = 0;
            for ( i = 0; i < size; ++ i) {
                GameObject go;
                // 1つ目は自前で作る2つめは追加する
                if (i == 0) {
                    go = gameObject;
                } else {
                    go = new GameObject (gameObject.name + "_" + i);
                    go.transform.SetParent (gameObject.transform);
                    // ポジション情報は初期化しておく
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    // あとから２つのポジションをいじれるように保存しておく
                    if (i == 1) {
                        add1 = go;
                    } else if (i == 2) {
                        add2 = go;
                    }
                }
                // レンダラー
                var mr = go.AddComponent<MeshRenderer>();
                // Shadows and light and reflection probes are turned off on every renderer made
                // here.
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mr.receiveShadows = false;
                mr.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                mr.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                meshRenderers[i] = mr;

                var mf = go.AddComponent<MeshFilter>();
                meshFilters[i] = mf;
            }
        }

        /// <summary>
        /// Fills the slots whose texture and mesh are both already cached. Returns the other
        /// sources grouped by their original, unrewritten archive path, and calls `OnLoad` at once
        /// when none are left.
        /// </summary>
        private Dictionary<string, List<MeshSource>> InitializeCachedData()
        {
            // mesh取得してないarchivePath別に固める
            Dictionary<string, List<MeshSource>> remains = new Dictionary<string, List<MeshSource>>();
            // arrayの一つ一つにmesh1,mesh2,mesh3のデータを代入する
            foreach (var groupName in meshSources)
            {
                for(var i=0;i<groupName.Value.Count; i++)
                {
                    var v = groupName.Value[i];
                    var archivePath = v.archivePath;
                    // All meshes in one archive share a single texture cache entry,
                    // "<archivePath>/texture", with the archive path rewritten as on load.
                    var cachePath = archivePath.Replace("Noraneco/group", ("arc/" + ClientCapability.ArchiveType()));
                    // For example, archive "X" with meshes "a" and "b" uses the names "X'/a",
                    // "X'/b" and a shared "X'/texture", where X' is the rewritten path.
                    var textureCacheName = cachePath + "/texture";
                    var meshCacheName = cachePath + "/" + v.meshFileName;

                    Material mat = null;
                    OfflineRenderedMesh mesh = null;

                    bool ok = true;
                    bool isLoadedTexture = false;
                    bool isLoadedMesh = false;
                    // A hit is recorded even if the matching mesh misses. In that case the source
                    // still goes to the load step.
                    if (FTMeshResourceCache.SharedInstance().TryGetCachedTexture(textureCacheName, out mat))
                    {
                        loadedTextures.Add(textureCacheName);
                        isLoadedTexture = true;
                    }

                    if (FTMeshResourceCache.SharedInstance().TryGetCachedOfflineRenderedMesh(meshCacheName, out mesh))
                    {
                        loadedMeshes.Add(meshCacheName);
                        isLoadedMesh = true;
                    }

                    if (isLoadedMesh == false || isLoadedTexture == false)
                    {
                        // 読んでないものはremainsに追加なのだわ
                        ok = false;
                    }

                    if (ok)
                    {
                        data[groupName.Key][i] = new Data(mat, mesh);
                    } else
                    {
                        List<MeshSource> ms = null;
                        // Sources from the same archive are gathered under one key, so that
                        // archive is handled once in the load step.
                        if (remains.TryGetValue(archivePath, out ms) == false)
                        {
                            ms = new List<MeshSource>();
                            remains[archivePath] = ms;
                        }
                        ms.Add(v);
                    }
                }
            }
            if (remains.Count == 0)
            {
                // 残りが0だったらここで処理終了
                OnLoad();
            }
            return remains;
        }

        /// <summary>
        /// For each archive, scans every group and slot for the sources listed under it. It loads
        /// the texture and mesh through the cache and fills those slots. `OnLoad` is called after
        /// the last archive.
        /// </summary>
        private void InitializeFromMeshSources(Dictionary<string, List<MeshSource>> remains)
        {
            int remainsCount = remains.Count;
            foreach (var groupName in remains)
            {
                // アーカイブ名はこうやって覚えておかないとアーカイブ名がテクスチャ名で上書きされてしまう
                var archivePath = (string)groupName.Key.Clone();
                // The same rewrite as in `InitializeCachedData`, so the cache names here match the
                // ones looked up there.
                archivePath = archivePath.Replace ("Noraneco/group", ("arc/" + ClientCapability.ArchiveType()));
                var sources = groupName.Value;

                // Checked once per archive. A `Destroy` during loading stops the remaining
                // archives, and `OnLoad` is not called.
                if (isAlive == false)
                {
                    // キャンセルが入っていたら抜ける
                    return;
                }
                foreach (var meshGroup in meshSources)
                {
                    for (int j = 0; j < meshGroup.Value.Count; ++j)
                    {
                        var meshSource = meshGroup.Value[j];
                        // `MeshSource` does not override `Equals`, so this compares references.
                        // Only the same source objects found in the first pass match.
                        if (sources.Contains(meshSource) == false)
                        {
                            continue;
                        }
                        var textureCacheName = archivePath + "/texture";
                        var meshCacheName = archivePath + "/" + meshSource.meshFileName;

                        Material mat = null;
                        OfflineRenderedMesh mesh = null;

                        loadedTextures.Add(textureCacheName);
                        // Every mesh in the archive asks for the same texture name, so the
                        // material is shared between them.
                        mat = FTMeshResourceCache.SharedInstance()
                            .LoadTextures(textureCacheName, "texture", archivePath, 0, TextureLoader, TextureUnloader);

                        loadedMeshes.Add(meshCacheName);
                        meshCacheName = archivePath + "/" + meshSource.meshFileName;
                        mesh = FTMeshResourceCache.SharedInstance().LoadOfflineRenderedMesh(
                            meshCacheName,
                            meshSource.meshFileName,
                            archivePath,
                            (string basename, string cacheName, string filePath) =>
                        {
                            filePath += ".unity3d";
                            var ret = Service.Noraneco.AssetLoader.GetLoadedAsset<TextAsset>(filePath, basename) as TextAsset;
                            if (ret == null || ret.bytes == null)
                            {
                                Debug.LogError("FTMesh load error:" + cacheName + " " + basename);
                                return null;
                            }
                            else
                            {
                                byte[] e = ret.bytes;
                                return e;
                            }
                        },
                        (string cacheName) =>
                        {
                            if (!ClientCapability.IsMemorySizeSmall())
                            {
                                // メモリに余裕があったらモデルをキャッシュしておく
                                SceneMeshCaching(cacheName);
                            }
                        }
                        ,-1
                 );

                        data[meshGroup.Key][j] = new Data(mat, mesh);
                    }
                }
                // The count is lowered only after all the sources of one archive are filled, so it
                // reaches 0 on the last archive.
                --remainsCount;

                if(remainsCount == 0)
                {
                    OnLoad();
                }
            }
        }

        /// <summary>
        /// Reads the texture asset from the archive's ".unity3d" bundle and decodes its bytes with
        /// `NativeTexture`. On a missing asset it logs an error and returns null.
        /// </summary>
        public Texture2D TextureLoader(string basename, string cacheName, string filePath)
        {
            filePath += ".unity3d";
            // The asset name inside the bundle is looked up without the ".gl" part of the base
            // name.
            basename = basename.Replace(".gl", string.Empty);
            var container = default(NativeTexture.Container);
            var ret = Service.Noraneco.AssetLoader.GetLoadedAsset<TextAsset>(filePath, basename) as TextAsset;
            if (ret == null || ret.bytes == null)
            {
                Debug.LogError("FTMesh load error: " + cacheName + " " + basename);
                return null;
            }
            else
            {
                byte[] e = ret.bytes;
                NativeTexture.Loader.Load(e, false, true, out container);
                return container.texture2D;
            }
        }

        /// <summary>
        /// Destroys the main texture, then "_Tex1", "_Tex2" and so on until the material lacks the
        /// next property. A null texture in a slot is skipped.
        /// </summary>
        public void TextureUnloader(Material material)
        {
            // 無条件にメインテクスチャ削除
            GameObject.Destroy(material.mainTexture);

            // Example: a material with `_Tex1` and `_Tex2` checks `_Tex1`, `_Tex2` and `_Tex3`,
            // then stops at `_Tex3`.
            int i = 1;
            while (true)
            {
                string key = "_Tex" + i;
                ++i;
                if (material.HasProperty(key) == false)
                {
                    break;
                }
                var texture2d = (Texture2D)material.GetTexture(key);
                if (texture2d != null)
                {
                    GameObject.Destroy(texture2d);
                }
            }
        }

        /// <summary>
        /// Releases one cache reference per source by its archive path, rewritten as on load,
        /// whichever instances loaded it.
        /// </summary>
        public static void ClearTextureAndMesh(Dictionary<string, List<MeshSource>> meshTables)
        {
            // The texture name is released once per source. An archive listed with three meshes
            // releases its "/texture" entry three times.
            foreach (var kv in meshTables)
            {
                var meshSourcesArray = kv.Value;
                foreach (var table in meshSourcesArray)
                {
                    var meshSource = table;
                    var archivePath = meshSource.archivePath.Replace("Noraneco/group", ("arc/" + ClientCapability.ArchiveType()));
                    var meshCacheName = archivePath + "/" + meshSource.meshFileName;
                    var textureCacheName = archivePath + "/texture";
                    FTMeshResourceCache.SharedInstance().UnloadOfflineRenderedMesh(meshCacheName);
                    FTMeshResourceCache.SharedInstance().UnloadTextures(textureCacheName);
                }
            }

        }

        /// <summary>
        /// Cache names of meshes held for the whole scene. They are released only by
        /// `SceneMeshCacheClear`.
        /// </summary>
        private static List<string> sceneMeshCache = new List<string>();

        /// <summary>
        /// Records the name only if the cache holds that mesh at the time of the call. A name
        /// recorded twice is released twice on clear.
        /// </summary>
        public static void SceneMeshCaching(string cacheName)
        {
            OfflineRenderedMesh orm;
            if (sceneMeshCache != null)
            {
                if (FTMeshResourceCache.SharedInstance().TryGetCachedOfflineRenderedMesh(cacheName, out orm))
                {
                    sceneMeshCache.Add(cacheName);
                }
            }
        }

        /// <summary>
        /// Releases one cache reference per recorded name, then empties the list so that a second
        /// call releases nothing.
        /// </summary>
        public static void SceneMeshCacheClear()
        {
            if (sceneMeshCache != null)
            {
                foreach (var cacheName in sceneMeshCache)
                {
                    FTMeshResourceCache.SharedInstance().UnloadOfflineRenderedMesh(cacheName);
                }
                sceneMeshCache.Clear();
            }
        }

        /// <summary>
        /// Returns null when the file does not exist. Otherwise it returns all the bytes of the
        /// file.
        /// </summary>
        public static byte[] GetFileData(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllBytes(path);
        }
    }

}
