/*
 * Strong-enemy humanoid. Static helpers build the prefab and bundle paths and pick a shadow scale
 * from the asset-name prefix. Init gives every child MeshRenderer with a weapon shader one cloned
 * material. The weapon color, transparency and render-state overrides edit that clone, and
 * OnDestroy destroys it. Appear moves the HP bar to the head bone the first time it runs.
 */
using Jalsato.Service.Noraneco.Map;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Map
{
	public class StrongEnemyModel : HumanModel
	{
		public const string STRONG_ENEMY_PREFAB_DIR_PATH = "Assets/AssetBundle/StrongEnemies/";     		// 強敵プレファブのアセットバンドルのディレクトリパス
		public const string STRONG_ENEMY_PREFIX_ASSET_BUNDLE_PATH = "strongenemies/";     					// 強敵アセットバンドルのパスの接頭語

		private bool hasSetHpBarPosition;                       // HPバーの位置を設定済みか
		private MeshRenderer[] weaponRenderers;                 // 武器部分のレンダラー
		/// <summary>
		/// The clone created in Init, owned and destroyed by this instance; it stays null when no
		/// renderer uses a weapon shader, and every weapon override then does nothing.
		/// </summary>
		private Material renderSharedMaterial;

		public static void LoadAsset(string modelName, out GameObject asset)
		{
			// The asset is looked up only among bundles that are already loaded, in the bundle
			// named after the model.
			asset = AssetLoader.GetLoadedAsset<GameObject>(GetStrongEnemyAssetBundlePath(modelName), modelName);
		}

		public static string GetStrongEnemyPrefabPath(string modelName)
		{
			return (STRONG_ENEMY_PREFAB_DIR_PATH + modelName + ".prefab");
		}

		public static string GetStrongEnemyAssetBundlePath(string modelName)
		{
			// The model name is placed between the prefix and the extension, so "X" gives
			// "strongenemies/X.unity3d".
			return (STRONG_ENEMY_PREFIX_ASSET_BUNDLE_PATH + modelName + ".unity3d");
		}

		public static float GetStrongEnemyShadowScale(string assetName)
		{
			// A name with none of the listed prefixes keeps ENEMY_POWER. For example, "str_003_a"
			// gives ENEMY_RANGE and a scale of 1.75, while an unmatched name gives 5.
			Asset.Type type = Asset.Type.ENEMY_POWER;
			if (assetName.StartsWith("str_001_")) {
				type = Asset.Type.ENEMY_ARMOR;
			} else if (assetName.StartsWith("str_002_")) {
				type = Asset.Type.ENEMY_SPEED;
			} else if (assetName.StartsWith("str_003_")) {
				type = Asset.Type.ENEMY_RANGE;
			} else if (assetName.StartsWith("str_004_")) {
				type = Asset.Type.ENEMY_SUPPORT;
			} else if (assetName.StartsWith("str_005_")) {
				type = Asset.Type.ENEMY_DEBUFF;
			}

			return GetStrongEnemyShadowScale(type);
		}

		public static float GetStrongEnemyShadowScale(Asset.Type assetType)
		{
			// Only ENEMY_POWER and ENEMY_ARMOR get 5; every other type keeps 1.75.
			float baseSize = 1.75f;

			switch(assetType)
			{
				case Asset.Type.ENEMY_POWER:
				case Asset.Type.ENEMY_ARMOR:
					baseSize = 5f;
					break;
			}

			return baseSize;
		}

		public override void Init()
        {
            if (isInitialized)
            {
                return;
            }

            base.Init();

			// All child MeshRenderers are kept here, not only those using weapon shaders, so
			// AppearWeapon and DisappearWeapon switch every one of them.
			weaponRenderers = base.gameObject.GetComponentsInChildren<MeshRenderer>();
			if (weaponRenderers != null)
			{
				for (int i = 0; i < weaponRenderers.Length; ++i)
				{
					if (weaponRenderers[i].sharedMaterial != null && weaponRenderers[i].sharedMaterial.shader != null && WeaponModel.IsWeaponModelShaderName(weaponRenderers[i].sharedMaterial.shader.name))
					{
						if (renderSharedMaterial == null)
						{
							// One copy is shared by every weapon renderer, so a single SetColor
							// changes all of them at once.
							renderSharedMaterial = new Material(weaponRenderers[i].sharedMaterial);
						}
						weaponRenderers[i].sharedMaterial = renderSharedMaterial;
					}
				}
			}
        }

		public override void Appear()
        {
            base.Appear();

            // The HP bar is moved only once per instance, and only after Init and when a pointer
            // exists.
            if (isInitialized && !hasSetHpBarPosition && hpBarPointer != null)
            {
                // 頭のボーンの高さにHPバーを調整する
                hpBarPointer.transform.position = head.position;
                hasSetHpBarPosition = true;
            }
        }

        public override void DamageLarge(int dir)
        {
            // Large hits reuse the normal damage reaction.
            Damage(dir);
        }

        public override void DamageBackLarge(int dir)
        {
            // Large hits from behind likewise reuse the normal back-damage reaction.
            DamageBack(dir);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

			// Only the clone made in Init is destroyed; the material it was copied from is left
			// alone.
			if (renderSharedMaterial != null)
			{
				Destroy(renderSharedMaterial);
			}
			renderSharedMaterial = null;
		}

		protected override void SetWeaponAddColor(Color color)
		{
			if (renderSharedMaterial != null)
			{
				renderSharedMaterial.SetColor("_AddColor", color);
			}
		}

		protected override void SetWeaponMultiplyColor(Color color)
		{
			if (renderSharedMaterial != null)
			{
				renderSharedMaterial.SetColor("_MultiplyColor", color);
			}
		}

		protected override void SetWeaponTransparency(float transparency)
		{
			if (renderSharedMaterial != null)
			{
				renderSharedMaterial.SetFloat("_Transparency", transparency);
			}
		}

		protected override void SetWeaponSilhouetteColor(bool isEnemy)
		{
			if (renderSharedMaterial != null)
			{
				Color color;
				if (isEnemy)
				{
					// Only the RGB comes from the silhouette color; the material's current alpha
					// is kept.
					color = HumanModel.ENEMY_SILHOUETTE_COLOR;
				}
				else
				{
					color = HumanModel.ALLY_SILHOUETTE_COLOR;
				}

				Color baseColor = renderSharedMaterial.GetColor("_BaseColor");
				renderSharedMaterial.SetColor("_BaseColor", new Color(color.r, color.g, color.b, baseColor.a));
			}
		}

		protected override void SetWeaponSillhouetteTransparency(float transparency)
		{
			if (renderSharedMaterial != null)
			{
				Color baseColor = renderSharedMaterial.GetColor("_BaseColor");
				// Only the alpha is replaced, so the silhouette color set earlier is kept.
				renderSharedMaterial.SetColor("_BaseColor", new Color(baseColor.r, baseColor.g, baseColor.b, transparency));
			}
		}

		protected override void ChangeWeaponFadeOutRenderState()
		{
			if (renderSharedMaterial != null)
			{
				renderSharedMaterial.SetOverrideTag("RenderType", "Transparent");
				// The material is moved to the transparent weapon queue for fading;
				// ResetColorWeapon puts it back to opaque.
				renderSharedMaterial.renderQueue = (int)OrgShaderManager.RenderQueue.TRANSPARENT_WEAPON;
			}
		}

		protected override void ResetColorWeapon()
		{
			if (renderSharedMaterial == null)
			{
				return;
			}

			renderSharedMaterial.SetOverrideTag("RenderType", "Opaque");
			renderSharedMaterial.renderQueue = (int)OrgShaderManager.RenderQueue.OPAQUE;

			// Each property is checked first so that weapon shaders lacking one are skipped. The
			// reset values are neutral: add black, multiply white, and alpha and transparency 1.
			if (renderSharedMaterial.HasProperty("_AddColor"))
			{
				renderSharedMaterial.SetColor("_AddColor", Color.black);
			}
			if (renderSharedMaterial.HasProperty("_MultiplyColor"))
			{
				renderSharedMaterial.SetColor("_MultiplyColor", Color.white);
			}
			if (renderSharedMaterial.HasProperty("_BaseColor"))
			{
				Color baseColor = renderSharedMaterial.GetColor("_BaseColor");
				renderSharedMaterial.SetColor("_BaseColor", new Color(baseColor.r, baseColor.g, baseColor.b, 1f));
			}
			if (renderSharedMaterial.HasProperty("_Transparency"))
			{
				renderSharedMaterial.SetFloat("_Transparency", 1f);
			}
		}

		protected override void AppearWeapon()
		{
			if (weaponRenderers != null)
			{
				// Enables every MeshRenderer collected in Init, including any that do not use a
				// weapon shader.
				for (int i = 0; i < weaponRenderers.Length; ++i)
				{
					weaponRenderers[i].enabled = true;
				}
			}
		}

		protected override void DisappearWeapon()
		{
			if (weaponRenderers != null)
			{
				for (int i = 0; i < weaponRenderers.Length; ++i)
				{
					weaponRenderers[i].enabled = false;
				}
			}
		}
	}
}
