/*
 * Turns objects to face the camera each time Effect.Update calls Billboard. In one mode every
 * Renderer below this object is rotated; in the other, only this transform is. Init must run
 * first; until then, or while no MapCamera exists, Billboard does nothing.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// ビルボード操作クラス
    /// <remarks>特定のオブジェクトに付けるコンポーネント。Effect.OneTimeInitで付けられている</remarks>
    /// </summary>
    public class EffectBillboard : MonoBehaviour
    {
        /// <summary>
        /// 自分のTransform
        /// </summary>
        private Transform thisTransform;

        /// <summary>
        /// 子オブジェクトのRenderer配列
        /// </summary>
        private Renderer[] children;

        /// <summary>
        /// Rendererを専用で探す
        /// </summary>
        private bool isFindRenderer;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="findRenderer"></param>
        public void Init(bool findRenderer)
        {
            thisTransform = this.transform;
            this.isFindRenderer = findRenderer;

            if (isFindRenderer == true)
            {
                // Renderers are gathered once here, including any on this object; renderers added
                // later are not turned.
                children = this.GetComponentsInChildren<Renderer>();
            }
        }

        /// <summary>
        /// Bilboard
        /// </summary>
        public void Billboard()
        {
            if ((MapCamera.Instance == null) || (thisTransform == null))
            {
                return;
            }

            if (isFindRenderer == true)
            {
                if (children != null)
                {
                    for (int i = children.Length - 1; 0 <= i; --i)
                    {
                        if (children[i] != null)
                        {
                            // Each renderer's forward axis is set opposite to the camera's
                            // forward, which lines it up with the camera plane.
                            children[i].transform.LookAt(children[i].transform.position - MapCamera.Instance.transform.forward);
                        }
                    }
                }
            }
            else
            {
                thisTransform.LookAt(this.transform.position - MapCamera.Instance.transform.forward);
            }
        }
    }
}
