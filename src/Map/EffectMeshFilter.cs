/*
 * Swaps this object's mesh for a precomputed variant. The variant is chosen by an alpha value read
 * from the z of its BoxCollider's center, clamped to 0..1 and rounded by EffectUtility.RoundAlpha.
 * Init supplies the alpha-to-mesh dictionary, Show and Hide from EffectAnimator switch the
 * swapping on and off, and Destroy releases the current mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// 透過メッシュをセットするためのクラス
    /// </summary>
    public class EffectMeshFilter : MonoBehaviour
    {
        #region field

        /// <summary>
        /// 初期化済み
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// The BoxCollider is read only for its center.z, which Update uses as the alpha value.
        /// </summary>
        private BoxCollider meshInfo = null;
        private MeshFilter meshFilter = null;
        /// <summary>
        /// The last alpha handled; Init sets it to -1 so the first Update always looks up a mesh.
        /// </summary>
        private float prevAlpha = 0.0f;
        private Dictionary<float, Mesh> meshes = null;

        /// <summary>
        /// 設定透明値グラデーション数
        /// </summary>
        private int meshAlphaGradation;

        /// <summary>
        /// 表示フラグ
        /// </summary>
        private bool shown = false;

        /// <summary>
        /// 破棄済みフラグ
        /// </summary>
        private bool isDestroied = false;
        #endregion field

        #region public

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(Dictionary<float, Mesh> meshList, int alphaGradation)
        {
            meshes = meshList;

            this.meshInfo = this.gameObject.GetComponent<BoxCollider>();
            this.meshFilter = this.gameObject.GetComponent<MeshFilter>();

            this.meshAlphaGradation = alphaGradation;

            this.prevAlpha = -1;

            shown = true;

            // Without a BoxCollider, a MeshFilter or a dictionary, the helper stays inactive and
            // Update never swaps.
            this.isInitialized = ((this.meshInfo != null) && (meshes != null) && (this.meshFilter != null));
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            if ((isInitialized == true) && (shown == true))
            {
                float newAlpha = EffectUtility.RoundAlpha(Mathf.Clamp01(meshInfo.center.z), meshAlphaGradation);
                // A missing key leaves the current mesh in place but still records the alpha, so
                // the lookup is retried only when the value changes.
                if (prevAlpha != newAlpha)
                {
                    Mesh tempMesh;
                    if (meshes.TryGetValue(newAlpha, out tempMesh) == true)
                    {
                        meshFilter.mesh = tempMesh;
                    }
                    prevAlpha = newAlpha;
                }
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            this.shown = true;
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            // Hiding only pauses swapping; the mesh currently set stays in place.
            this.shown = false;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Destroy()
        {
            if (isDestroied == true)
            {
                return;
            }
            isDestroied = true;
            if (meshFilter != null)
            {
                // ここでメッシュを破棄しても、唐突に透明になるとかは無い
                UnityEngine.Object.Destroy(meshFilter.mesh);
                meshFilter = null;
            }
            meshes = null;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void OnDestroy()
        {
            Destroy();
        }
        #endregion public
    }
}
