/*
 * Keeps one shared, reference-counted cache of FTMesh materials with their textures, shaders
 * looked up by name, offline rendered meshes and meshes built from MeshInfo. Each Load or
 * successful TryGetCached call takes a reference on a cache entry. Each matching Unload drops one,
 * and when Unref reports zero or less the entry's resources are destroyed and the entry removed.
 * Materials and meshes the cache creates are also recorded in two retain sets, so UnloadAll and
 * UnloadCachedMesh can destroy them in bulk. Callers reach the cache through SharedInstance, and
 * Destroy drops that instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Ville
{
    public class FTMeshResourceCache
    {
        private static FTMeshResourceCache s_instance;
        /// <summary>
        /// Texture entries keyed by cacheName, each holding a material plus the callback that frees
        /// its texture.
        /// </summary>
        private Dictionary<string, LWF.UnityRenderer.CacheItem<TextureContext2>> m_textureCache;
        private Dictionary<string, Shader> m_shaderCache;
        private Dictionary<string, LWF.UnityRenderer.CacheItem<OfflineRenderedMesh>> m_renderedMeshCache;
        private Dictionary<MeshInfo, LWF.UnityRenderer.CacheItem<Mesh>> m_meshCache;
        /// <summary>
        /// Used as a set: the value is always 1, so retaining twice does not stack and one Release
        /// removes the mesh.
        /// </summary>
        private Dictionary<Mesh, int> m_cachedMeshes;
        /// <summary>
        /// Same set semantics as m_cachedMeshes, for materials.
        /// </summary>
        private Dictionary<Material, int> m_cachedMaterials;

        private FTMeshResourceCache()
        {
            m_textureCache = new Dictionary<string, LWF.UnityRenderer.CacheItem<TextureContext2>>();
            m_shaderCache = new Dictionary<string, Shader>();
            m_renderedMeshCache = new Dictionary<string, LWF.UnityRenderer.CacheItem<OfflineRenderedMesh>>();
            m_meshCache = new Dictionary<MeshInfo, LWF.UnityRenderer.CacheItem<Mesh>>();
            m_cachedMeshes = new Dictionary<Mesh, int>();
            m_cachedMaterials = new Dictionary<Material, int>();
        }

        public bool IsRetained(Mesh mesh)
        {
            int count;
            // A null mesh reports false without touching the dictionary.
            return mesh != null && m_cachedMeshes.TryGetValue(mesh, out count);
        }

        private void Retain( Mesh mesh )
        {
            if (IsRetained(mesh) == false) {
                m_cachedMeshes[mesh] = 1;
            }
        }

        private void Release( Mesh mesh )
        {
            if (IsRetained(mesh)) {
                m_cachedMeshes.Remove(mesh);
            }
        }

        public bool IsRetained(Material material)
        {
            int count;
            return material != null && m_cachedMaterials.TryGetValue(material, out count);
        }

        private void Retain( Material material )
        {
            if (IsRetained(material) == false) {
                m_cachedMaterials[material] = 1;
            }
        }

        private void Release( Material material )
        {
            if (IsRetained(material)) {
                m_cachedMaterials.Remove(material);
            }
        }

        /// <summary>
        /// Builds the instance lazily on first call; after Destroy the next call builds a fresh,
        /// empty cache.
        /// </summary>
        public static FTMeshResourceCache SharedInstance()
        {
            if (s_instance == null) {
                s_instance = new FTMeshResourceCache();
            }

            return s_instance;
        }

        /// <summary>
        /// A hit takes a reference, so it must be paired with UnloadTextures; a miss takes none and
        /// creates nothing.
        /// </summary>
        public bool TryGetCachedTexture(string cacheName, out Material material)
        {
            LWF.UnityRenderer.CacheItem<TextureContext2> textureCache = null;

            if (m_textureCache.TryGetValue(cacheName, out textureCache)) {
                textureCache.Ref();

                material = textureCache.Entity().material;
                return true;
            }
            material = null;
            return false;
        }

        /// <summary>
        /// Registers a material built elsewhere under cacheName and takes its first reference. If
        /// the name is already cached nothing happens and no reference is taken, so that call needs
        /// no matching UnloadTextures.
        /// </summary>
        public void CacheTextures(string cacheName, Material material, Action<Material> textureUnloader)
        {
            if (m_textureCache.ContainsKey(cacheName) == false) {
                var textureContext2 = new TextureContext2(material, textureUnloader);

                var cacheItem = new LWF.UnityRenderer.CacheItem<TextureContext2>(textureContext2);

                m_textureCache[cacheName] = cacheItem;

                Retain(material);

                cacheItem.Ref();
            }
        }

        /// <summary>
        /// The loader receives (filename, cacheName, filePath) in that order. The reference is
        /// taken on both the hit and the miss path, so every call needs one UnloadTextures.
        /// </summary>
        public Material LoadTextures(string cacheName, string filename, string filePath, int format, Func<string, string, string, Texture2D> textureLoader, Action<Material> textureUnloader)
        {
            LWF.UnityRenderer.CacheItem<TextureContext2> textureCache;

            if (m_textureCache.TryGetValue(cacheName, out textureCache) == false) {
                var material = new Material(GetShader("FTMesh"));
                material.DisableKeyword("MULTI_TEXTURE");
                material.EnableKeyword("PREMULTIPLIED_ALPHA");

                Retain(material);

                // The loader may return null; the material is still cached, but its names are left
                // unset and UnloadTextures will skip the unloader.
                material.mainTexture = textureLoader(filename, cacheName, filePath);

                if (material.mainTexture != null) {
                    // Naming the texture and material after cacheName ties them back to their
                    // cache entry.
                    material.mainTexture.name = cacheName;
                    material.name = material.mainTexture.name;
                }
                    
                var textureContext2 = new TextureContext2(material, textureUnloader);

                textureCache = new LWF.UnityRenderer.CacheItem<TextureContext2>(textureContext2);

                m_textureCache[cacheName] = textureCache;
            }

            textureCache.Ref();

            return textureCache.Entity().material;
        }

        public void UnloadTextures(string cacheName)
        {
            LWF.UnityRenderer.CacheItem<TextureContext2> textureCache;

            if (m_textureCache.TryGetValue(cacheName, out textureCache)) {
                // For example, after two loads the first unload leaves the entry alive; only the
                // second reaches zero and tears it down.
                if (textureCache.Unref() <= 0) {
                    var textureContext2 = textureCache.Entity();

                    if (textureContext2.material.mainTexture != null) {
                        textureContext2.unloader(textureContext2.material);
                    }
                    Release(textureContext2.material);
                    UnityEngine.Object.Destroy(textureContext2.material);

                    m_textureCache.Remove(cacheName);
                }
            }
        }

        /// <summary>
        /// The result of Shader.Find is stored whatever it is, so each name is searched only once
        /// until UnloadAll clears the table.
        /// </summary>
        public Shader GetShader(string filename)
        {
            Shader shader;

            if (m_shaderCache.TryGetValue(filename, out shader) == false) {
                shader = Shader.Find(filename);

                m_shaderCache[filename] = shader;
            }

            return shader;
        }

        public bool TryGetCachedOfflineRenderedMesh(string cacheName, out OfflineRenderedMesh offlineRenderedMesh)
        {
            LWF.UnityRenderer.CacheItem<OfflineRenderedMesh> cacheItem = null;

            if (m_renderedMeshCache.TryGetValue(cacheName, out cacheItem)) {
                cacheItem.Ref();

                offlineRenderedMesh = cacheItem.Entity();
                return true;
            }
            offlineRenderedMesh = null;
            return false;    
        }

        /// <summary>
        /// If no loader is given, or it returns null, nothing is cached, no reference is taken and
        /// null is returned. The bytes are passed by ref to the OfflineRenderedMesh constructor
        /// together with textureLayer.
        /// </summary>
        public OfflineRenderedMesh LoadOfflineRenderedMesh(string cacheName, string filename, string filePath, Func<string, string, string, byte[]> loader = null, Action<string> postLoader = null, int textureLayer = -1)
        {
            LWF.UnityRenderer.CacheItem<OfflineRenderedMesh> cacheItem = null;

            if (m_renderedMeshCache.TryGetValue(cacheName, out cacheItem) == false) {
                byte[] data = loader != null ? loader(filename, cacheName, filePath) : null;
                if (data == null) {
                    return null;
                }

                OfflineRenderedMesh offlineRenderedMesh = new OfflineRenderedMesh(ref data, textureLayer);

                cacheItem = new LWF.UnityRenderer.CacheItem<OfflineRenderedMesh>(offlineRenderedMesh);
                m_renderedMeshCache[cacheName] = cacheItem;

                // postLoader runs only when a new entry is created, and only after it is stored,
                // so a TryGetCached call made inside it will find the entry.
                if (postLoader != null) {
                    postLoader(cacheName);
                }
            }

            cacheItem.Ref();

            return cacheItem.Entity();
        }

        public void UnloadOfflineRenderedMesh(string cacheName)
        {
            LWF.UnityRenderer.CacheItem<OfflineRenderedMesh> cacheItem;

            if (m_renderedMeshCache.TryGetValue(cacheName, out cacheItem)) {
                if (cacheItem.Unref() <= 0) {
                    cacheItem.Entity().Destroy();
                    m_renderedMeshCache.Remove(cacheName);
                }
            }
        }

        /// <summary>
        /// Ignores the reference count: the mesh is destroyed even while other holders still refer
        /// to it.
        /// </summary>
        public void ForceUnloadOfflineRenderedMesh(string cacheName)
        {
            LWF.UnityRenderer.CacheItem<OfflineRenderedMesh> cacheItem;

            if (m_renderedMeshCache.TryGetValue(cacheName, out cacheItem)) {
                cacheItem.Entity().Destroy();
                m_renderedMeshCache.Remove(cacheName);
            }
        }

        /// <summary>
        /// Lookup depends on MeshInfo's own equality; a hit takes a reference that UnloadMesh must
        /// drop.
        /// </summary>
        public bool TryGetCachedMesh(MeshInfo meshInfo, out Mesh mesh)
        {
            LWF.UnityRenderer.CacheItem<Mesh> meshCache = null;

            if (m_meshCache.TryGetValue(meshInfo, out meshCache)) {
                meshCache.Ref();

                mesh = meshCache.Entity();
                return true;
            }
            mesh = null;
            return false;
        }

        public Mesh LoadMesh(MeshInfo meshInfo)
        {
            LWF.UnityRenderer.CacheItem<Mesh> meshCache = null;

            if (m_meshCache.TryGetValue(meshInfo, out meshCache) == false) {
                var mesh = new Mesh();

                Retain(mesh);
                    
                mesh.vertices  = meshInfo.vertices;
                mesh.uv        = meshInfo.uv;
                mesh.uv2       = meshInfo.uv2;
                mesh.colors    = meshInfo.color;

                // meshInfo.normals must not be null, because its Length sizes both extra UV
                // arrays.
                Vector3[] normals = meshInfo.normals;

                // https://forum.unity3d.com/threads/custom-shader-with-vertex-normal-attribute.336832/
                Vector2[] uv3 = new Vector2[normals.Length];
                // Each normal is split across two UV channels: for a normal (0, 0.6, 0.8), uv3
                // gets (0, 0.6) and uv4 gets (0.8, 0).
                Vector2[] uv4 = new Vector2[normals.Length];
                for ( int i = 0; i < normals.Length; i++ ) {
                    Vector3 n = normals[i];
                    uv3[i] = new Vector2(n.x, n.y);
                    uv4[i] = new Vector2(n.z, 0);
                }
                mesh.uv3 = uv3;
                mesh.uv4 = uv4;

                // Triangles are set after every vertex attribute, since their indices are checked
                // against the vertices already on the mesh.
                mesh.triangles = meshInfo.triangles;

                meshCache = new LWF.UnityRenderer.CacheItem<Mesh>(mesh);

                m_meshCache[meshInfo] = meshCache;
            }

            meshCache.Ref();

            return meshCache.Entity();
        }

        public void UnloadMesh(MeshInfo meshInfo)
        {
            LWF.UnityRenderer.CacheItem<Mesh> meshCache;

            if (m_meshCache.TryGetValue(meshInfo, out meshCache)) {
                if (meshCache.Unref() <= 0) {
                    Release(meshCache.Entity());

                    UnityEngine.Object.Destroy(meshCache.Entity());

                    m_meshCache.Remove(meshInfo);
                }
            }
        }

        /// <summary>
        /// Tears everything down without regard to reference counts, in this order: retained
        /// materials, texture entries (running each unloader whose material is non-null), shader
        /// lookups, offline rendered meshes, then meshes.
        /// </summary>
        public void UnloadAll()
        {
            foreach (var material in m_cachedMaterials.Keys) {
                UnityEngine.Object.Destroy(material);
            }
            m_cachedMaterials.Clear();

            foreach (var textureCache in m_textureCache.Values) {
                var textureContext2 = textureCache.Entity();

                if (textureContext2.material != null) {
                    textureContext2.unloader(textureContext2.material);
                }

                UnityEngine.Object.Destroy(textureContext2.material);
            }
            m_textureCache.Clear();

            m_shaderCache.Clear();

            foreach (var item in m_renderedMeshCache) {
                item.Value.Entity().Destroy();
            }
            m_renderedMeshCache.Clear();

            UnloadCachedMesh();
        }

        /// <summary>
        /// Meshes built by LoadMesh appear both in the retain set and in the mesh cache, so both
        /// collections are walked before each is cleared.
        /// </summary>
        public void UnloadCachedMesh()
        {
            foreach (var mesh in m_cachedMeshes.Keys) {
                UnityEngine.Object.Destroy(mesh);
            }
            m_cachedMeshes.Clear();

            foreach (var meshCache in m_meshCache.Values) {
                UnityEngine.Object.Destroy(meshCache.Entity());
            }
            m_meshCache.Clear();
        }

        /// <summary>
        /// Only drops the static reference; the old instance's dictionaries and the resources they
        /// hold are left as they are.
        /// </summary>
        public void Destroy()
        {
            s_instance = null;
        }

        /// <summary>
        /// Lists cached texture names, then shader names, then offline rendered mesh names, each on
        /// its own line indented by two spaces.
        /// </summary>
        public string Dump()
        {
            string str = string.Empty;

            str += "Texture:\n";
            foreach (var key in m_textureCache.Keys) {
                str += "  " + key + "\n";
            }

            str += "Shader:\n";
            foreach (var key in m_shaderCache.Keys) {
                str += "  " + key + "\n";
            }

            foreach (var key in m_renderedMeshCache.Keys) {
                str += "  " + key + "\n";
            }

            return str;
        }
    }
}
