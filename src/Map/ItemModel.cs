/*
 * Shows, hides and places one map item. Init caches the item's renderers and attaches or reuses an
 * EffectPlayer, and should run before Appear or Disappear, which switch those renderers and the
 * shadow on or off together. SetShadow creates the shadow object that SetShadowScale, Appear,
 * Disappear and Refresh then act on. Refresh destroys that shadow, stops effects and hides the
 * item, so SetShadow has to be called again before a shadow shows. Moves go through the map root's
 * grid placement.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class ItemModel : ObjectModel
    {
        private Renderer mainRenderer;
        private Renderer[] childRenderers;

        private const string SHADOW_ASSET_NAME = "ItemShadow";
        public const string PREFAB_DIR_PATH       = "Assets/AssetBundle/Items/";

        private GameObject shadow;

        public ItemModel() : base()
        {
        }

        /// <summary>
        /// The model name is placed between the folder and the extension, so "X" gives
        /// "Assets/AssetBundle/Items/X.prefab".
        /// </summary>
        public static string GetPrefabPath(string modelName) {
            return (PREFAB_DIR_PATH + modelName + ".prefab");
        }

        /// <summary>
        /// Takes no model name: the same bundle path is returned for every item.
        /// </summary>
        public static string GetAssetBundlePath() {
            return ("items/item.unity3d");
        }
        
        //--------------------------------------------------
        // 基本処理
        //--------------------------------------------------
        public void Init(GameObject parentObj)
        {
            mainRenderer = GetComponent<Renderer>();
            // Unity's GetComponentsInChildren also returns a Renderer on this object itself, so
            // mainRenderer is normally in this array as well and is switched twice.
            childRenderers = GetComponentsInChildren<Renderer>();

            effectPlayer = base.gameObject.GetComponent<EffectPlayer>();

            // An existing EffectPlayer is reused, and is given the new parent object on each Init.
            if (effectPlayer == null)
            {
                effectPlayer = base.gameObject.AddComponent<EffectPlayer>();
            }
            effectPlayer.Init(parentObj, this);
        }
        public void SetShadow(Transform parent)
        {
            // The shadow prefab path is built from a fixed folder and the shadow asset constant.
            string shadowPath = "Assets3D/Others/" + SHADOW_ASSET_NAME;
            // 一度のみ生成するものなので 汎用Pool に入れない
            shadow = BaseModel.InitPrefab(shadowPath, parent, string.Empty);

        }
        public void SetShadowScale(float offset)
        {
            // Before SetShadow or after Refresh there is no shadow, and the call does nothing.
            if (shadow != null)
            {
                // The scale shrinks linearly as offset grows: offset 0 gives 0.925, and offset 0.5
                // gives 0.925 - 0.375 = 0.55, on all three axes.
                float shadowSize = 0.925f - (offset * 0.75f);
                shadow.transform.localScale = new Vector3(shadowSize, shadowSize, shadowSize);
            }
        }
        public void Move(Vector3 gridPos)
        {
            MapRootObject3D.Instance.PlaceObject(this.gameObject, gridPos);
        }
        public void Appear()
        {
            if (mainRenderer != null)
            {
                mainRenderer.enabled = true;
            }
            if (shadow != null)
            {
                if (!shadow.activeSelf)
                {
                    shadow.SetActive(true);
                }
            }
            if (childRenderers != null)
            {
                // Each renderer is set independently, so walking the array backwards gives the
                // same result as walking it forwards.
                for (int i = (childRenderers.Length - 1); 0 <= i; --i)
                {
                    childRenderers[i].enabled = true;
                }
            }
        }
        public void Disappear()
        {
            if (mainRenderer != null)
            {
                mainRenderer.enabled = false;
            }
            if (shadow != null)
            {
                if (shadow.activeSelf)
                {
                    shadow.SetActive(false);
                }
            }
            if (childRenderers != null)
            {
                for (int i = (childRenderers.Length - 1); 0 <= i; --i)
                {
                    childRenderers[i].enabled = false;
                }
            }
        }
        public void Refresh()
        {
            if (shadow != null)
            {
                // Unity's Destroy takes effect later in the frame, so the field is cleared now to
                // stop later calls from touching the dying object.
                Destroy(shadow);
                this.shadow = null;
            }
            if (effectPlayer != null)
            {
                effectPlayer.StopAllEffects();
            }

            // The shadow is already gone at this point, so this only hides the renderers.
            Disappear();
        }


        //--------------------------------------------------
        // エフェクトパーツ
        //--------------------------------------------------
        public override GameObject GetPartsObject(EffectParameter.PlayPartsId partsId)
        {
            // Items have no separate parts, so effects for every parts id attach to the item's own
            // object.
            return this.gameObject;
        }
    }
}
