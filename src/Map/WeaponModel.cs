/*
 * Derives a weapon's category, bundle paths, motion controller and motion IDs from its asset-name
 * prefix, loads and instantiates weapon assets, and sets material properties on the weapon's
 * renderer. Double-sword and knuckle names have separate right and left assets, found by stripping
 * and re-adding the _right/_left suffixes; other weapons load only a right asset. Creation runs
 * from name to loaded assets to instances, each of which gets a WeaponModel whose Init must run
 * first, because the appearance and color methods act only through the renderer that Init caches
 * and do nothing while it is null.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Map
{
	public class WeaponModel : MonoBehaviour
	{

		public const string PREFAB_DIR_PATH = @"Assets/AssetBundle/Weapons/";
		public const string PREFIX_ASSET_BUNDLE_PATH = @"weapons/";

		public const string LEFT_SUFFIX = @"_left";
		public const string RIGHT_SUFFIX = @"_right";

		/// <summary>
		/// Category is decided by these prefixes; a name matching none of them is treated as a
		/// large sword by the category, motion-name and motion-ID lookups.
		/// </summary>
		public const string PREFIX_LARGE_SWORD = @"lsw_";
		public const string PREFIX_DOUBLE_SWORD = @"dsw_";
		public const string PREFIX_HAMMER = @"ham_"; 
		public const string PREFIX_KNUCKLE = @"knc_"; 


		/// <summary>
		/// First Renderer found under the object, cached by Init.
		/// </summary>
		private Renderer modelRenderer;

		public static bool IsWeaponModelShaderName(string shaderName)
		{
			return shaderName == @"Noraneco/WeaponPulseWave";
		}

		public static bool IsLargeSword(string assetName)
		{
			if(string.IsNullOrEmpty(assetName))
			{
				return false;
			}
			return assetName.StartsWith(PREFIX_LARGE_SWORD);
		}

		public static bool IsDoubleSword(string assetName)
		{
			if(string.IsNullOrEmpty(assetName))
			{
				return false;
			}
			return assetName.StartsWith(PREFIX_DOUBLE_SWORD);
		}
		
		public static bool IsHammer(string assetName)
		{
			if(string.IsNullOrEmpty(assetName))
			{
				return false;
			}
			return assetName.StartsWith(PREFIX_HAMMER);
		}

		public static bool IsKnuckle(string assetName)
		{
			if(string.IsNullOrEmpty(assetName))
			{
				return false;
			}
			return assetName.StartsWith(PREFIX_KNUCKLE);
		}

		/// <summary>
		/// Only double swords and knuckles have a separate asset for each hand.
		/// </summary>
		public static bool IsExistAssetOfBothHands(string assetName)
		{
			if(string.IsNullOrEmpty(assetName))
			{
				return false;
			}
			return assetName.StartsWith(PREFIX_DOUBLE_SWORD) || assetName.StartsWith(PREFIX_KNUCKLE);
		}
		#region Assetの取得
		/// <summary>
		/// Both outputs start as null. For a two-hand name such as "dsw_x_right", the base "dsw_x"
		/// loads dsw_x_right and dsw_x_left from weapons/dsw_x.unity3d; single-hand weapons come
		/// back in rightAsset only.
		/// </summary>
		public static void LoadWeaponAssets(string modelName, out GameObject rightAsset, out GameObject leftAsset)
		{
			rightAsset = null;
			leftAsset = null;
			if(IsExistAssetOfBothHands(modelName))
			{
				string baseName=GetAssetNameWithoutPartsSuffix(modelName);
				LoadWeaponAsset(baseName + RIGHT_SUFFIX,baseName,out rightAsset);
				LoadWeaponAsset(baseName + LEFT_SUFFIX,baseName,out leftAsset);
			}
			else
			{
				LoadWeaponAsset(modelName,modelName,out rightAsset);
			}
		}

		private static void LoadWeaponAsset( string modelName,string baseName, out GameObject asset )
		{
			asset =AssetLoader.GetLoadedAsset<GameObject>(GetAssetBundlePath(baseName),modelName);
		}
		
		/// <summary>
		/// Defaults to the large-sword controller, then checks hammer, double sword and knuckle in
		/// that order; isFemale appends "2", so a female hammer gives "ham_character_motion2".
		/// </summary>
		public static string GetMotionControllerName( string weaponName, bool isFemale)
		{
			string motionName = "lsw_character_motion";
			if( IsHammer(weaponName) == true )
			{
				motionName = "ham_character_motion";
			}
			else if( IsDoubleSword(weaponName) == true )
			{
				motionName = "dsw_character_motion";
			}
			else if( IsKnuckle(weaponName) == true )
			{
				//knuckle
				motionName = "knc_character_motion";
			}
			if( isFemale == true )
			{
				motionName = motionName + "2";
			}
			return motionName;
		}

		public static string GetAssetBundlePathOfMotionController( string assetName )
		{
			return "dependencies/characters/motions/"+assetName+".unity3d";
		}

		private static void LoadMotionController( string weaponName, bool isFemale, out RuntimeAnimatorController asset )
		{
			string assetName = GetMotionControllerName( weaponName,isFemale );
			asset =AssetLoader.GetLoadedAsset<RuntimeAnimatorController>(GetAssetBundlePathOfMotionController(assetName),assetName);
		}
		
		#endregion Assetの取得
		
		#region WBEのIDからアセットを取得
		
		/// <summary>
		/// Both callbacks are always invoked; for a single-hand weapon the left one gets null at
		/// once, without waiting for the right asset's load.
		/// </summary>
		public static void LoadAsyncWeaponAssets(string modelName, System.Action<UnityEngine.Object> loadedRightFunc, System.Action<UnityEngine.Object> loadedLeftFunc)
		{
			
			if(IsExistAssetOfBothHands(modelName))
			{
				string baseName=GetAssetNameWithoutPartsSuffix(modelName);
				LoadAsyncWeaponAsset(baseName + RIGHT_SUFFIX,baseName,loadedRightFunc);
				LoadAsyncWeaponAsset(baseName + LEFT_SUFFIX,baseName,loadedLeftFunc);
			}
			else
			{
				LoadAsyncWeaponAsset(modelName,modelName,loadedRightFunc);
				loadedLeftFunc(null);
			}
		}
		
		private static void LoadAsyncWeaponAsset( string modelName, string baseName, System.Action<UnityEngine.Object> loadedFunc)
		{
			AssetLoader.GetAsset(GetAssetBundlePath(baseName), modelName, (asset)=>
				{
					loadedFunc(asset);
				}
			);
		}
		
		
		
		/// <summary>
		/// Removes every occurrence of either suffix anywhere in the name, not only at the end.
		/// </summary>
		public static string GetAssetNameWithoutPartsSuffix(string assetName)
		{
			return assetName.Replace(LEFT_SUFFIX, string.Empty).Replace(RIGHT_SUFFIX, string.Empty);
		}
		
		#endregion WBEのIDからアセットを取得


		#region Manualに記述されたID(武器ID)からアセットを取得
		public static string GetWeaponAssetNameByWeaponId(int weaponId)
		{
			return MasterWeapon.GetAssetName(weaponId);
		}
		#endregion Manualに記述されたID(武器ID)からアセットを取得
		
		#region 武器の作成
		
		public static void CreateWeapons(int weaponId, out WeaponModel rightWeapon, out WeaponModel leftWeapon)
		{
			CreateWeapons ( GetWeaponAssetNameByWeaponId(weaponId), out rightWeapon, out leftWeapon );
		}
		/// <summary>
		/// A null loaded asset simply leaves the matching output null.
		/// </summary>
		public static void CreateWeapons(string weaponName, out WeaponModel rightWeapon, out WeaponModel leftWeapon)
		{		
			GameObject rightWeaponOriginAsset;
			GameObject leftWeaponOriginAsset;
			LoadWeaponAssets(weaponName, out rightWeaponOriginAsset, out leftWeaponOriginAsset);
			CreateWeapons ( rightWeaponOriginAsset, leftWeaponOriginAsset, out rightWeapon, out leftWeapon);
		}
		
		/// <summary>
		/// Instances are created with no parent; the caller attaches them.
		/// </summary>
		public static void CreateWeapons(GameObject rightWeaponOriginAsset, GameObject leftWeaponOriginAsset, out WeaponModel rightWeapon, out WeaponModel leftWeapon)
		{
			rightWeapon = null;
			leftWeapon = null;
			
			if (rightWeaponOriginAsset != null)
			{
				GameObject goWeapon = BaseModel.InitAsset(rightWeaponOriginAsset, null, string.Empty);
				rightWeapon = goWeapon.AddComponent<WeaponModel>();
				rightWeapon.Init();
			}
			
			if (leftWeaponOriginAsset != null)
			{
				GameObject goWeapon = BaseModel.InitAsset(leftWeaponOriginAsset, null, string.Empty);
				leftWeapon = goWeapon.AddComponent<WeaponModel>();
				leftWeapon.Init();
			}
			
		}

		#endregion

		public static string GetPrefabPath(string modelName)
		{
			return PREFAB_DIR_PATH + modelName + ".prefab";
		}
		
		public static string GetAssetBundlePath(string modelName)
		{
			return PREFIX_ASSET_BUNDLE_PATH + modelName + ".unity3d";
		}

		public class ModelNames
		{
			public string left;
			public string right;
		}

		/// <summary>
		/// Uses Contains rather than a prefix test and adds the suffixes: "knc_a" gives left
		/// "knc_a_left" and right "knc_a_right"; other names set only right, leaving left null.
		/// </summary>
		public static ModelNames GetModelNames(string modelName)	
		{
			ModelNames modelNames = new ModelNames();
			modelNames.right = modelName;
			if (modelName.Contains(PREFIX_DOUBLE_SWORD) 
			    || modelName.Contains(PREFIX_KNUCKLE))
			{
				modelNames.left = modelName + LEFT_SUFFIX;
				modelNames.right = modelName + RIGHT_SUFFIX;
			}
			
			return modelNames;
		}
		

		
		
		/// <summary>
		/// Returns null if the asset, the parent or the new instance is null; otherwise the
		/// instance sits under parent with its renderer enabled or disabled according to isActive.
		/// </summary>
		public static WeaponModel Init(GameObject asset, Transform parent,  bool isActive)
		{
			if (asset == null || parent == null)
			{
				return null;
			}
			
			GameObject newInstance = BaseModel.InitAsset(asset, parent, string.Empty);
			if (newInstance == null)
			{
				return null;
			}

			WeaponModel weaponModel = newInstance.AddComponent<WeaponModel>();
			weaponModel.Init();
			
			if(isActive)
			{
				weaponModel.Appear();
			}
			else
			{
				weaponModel.Disappear();
			}
			
			return weaponModel;			
		}

		public Renderer GetRenderer()
		{
			return modelRenderer;
		}
		

		public void Init()
		{
			modelRenderer = gameObject.GetComponentInChildren<Renderer>();
		}

		public void Appear()
		{
			if (modelRenderer != null)
			{
				modelRenderer.enabled = true;
			}
		}
		
		public void Disappear()
		{
			if (modelRenderer != null)
			{
				modelRenderer.enabled = false;
			}
		}
		
		/// <summary>
		/// Renderer.material gives this renderer its own material instance, so these changes do not
		/// reach other objects using the asset; only the alpha of _BaseColor changes and its rgb is
		/// kept.
		/// </summary>
		public void SetSillhouetteTransparency(float transparency)
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				if (modelRenderer.material.HasProperty(@"_BaseColor"))
				{
					Color originColor = modelRenderer.material.GetColor(@"_BaseColor");
					modelRenderer.material.SetColor(@"_BaseColor", new Color(originColor.r, originColor.g, originColor.b, transparency));
				}
			}
		}
		public void SetTransparency(float transparency)
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				if (modelRenderer.material.HasProperty(@"_Transparency"))
				{
					modelRenderer.material.SetFloat(@"_Transparency", transparency);
				}
			}
		}

		public void ChangeFadeOutRenderState()
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				// Sets the RenderType tag used by shader replacement; the render queue is 2500
				// both here and in ChangeOriginRenderState.
				modelRenderer.material.SetOverrideTag("RenderType", "Transparent");
				modelRenderer.material.renderQueue = 2500;
			}
		}

		public void ChangeOriginRenderState()
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				modelRenderer.material.SetOverrideTag("RenderType", "Opaque");
				modelRenderer.material.renderQueue = 2500;
			}
		}

		public void SetAddColor(Color color)
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				if (modelRenderer.material.HasProperty("_AddColor"))
				{
					modelRenderer.material.SetColor("_AddColor",color);
				}
			}
		}

		public void SetMultiplyColor(Color color)
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				if (modelRenderer.material.HasProperty("_MultiplyColor"))
				{
					modelRenderer.material.SetColor("_MultiplyColor",color);
				}
			}
		}

		public void SetSilhouetteColor(Color color)
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				if (modelRenderer.material.HasProperty("_BaseColor"))
				{
					modelRenderer.material.SetColor("_BaseColor",color);
				}
			}
		}

		/// <summary>
		/// Restores defaults for each property present: transparency 1, base alpha 1, black add
		/// color and white multiply color, which leave the shading untinted.
		/// </summary>
		public void ResetColor()
		{
			if (modelRenderer != null && modelRenderer.material != null)
			{
				if (modelRenderer.material.HasProperty("_Transparency"))
				{
					modelRenderer.material.SetFloat("_Transparency",1);
				}
				if (modelRenderer.material.HasProperty("_BaseColor"))
				{
					Color originColor = modelRenderer.material.GetColor("_BaseColor");
					modelRenderer.material.SetColor("_BaseColor",new Color(originColor.r,originColor.g,originColor.b,1));
				}
				if (modelRenderer.material.HasProperty("_AddColor"))
				{
					modelRenderer.material.SetColor("_AddColor",Color.black);
				}
				if (modelRenderer.material.HasProperty("_MultiplyColor"))
				{
					modelRenderer.material.SetColor("_MultiplyColor",Color.white);
				}
			}
		}
		
		/// <summary>
		/// The renderer's material instance is destroyed separately because destroying the object
		/// may not free it.
		/// </summary>
		public void Destroy()
		{
			if (modelRenderer != null)
			{
				// リフレクションのマテリアルも生成されているため明示的に削除しないと削除されないことがある
				UnityEngine.Object.Destroy(modelRenderer.material);
			}

			UnityEngine.Object.Destroy(gameObject);
		}

		public static RuntimeAnimatorController GetMotionController(string weaponName, bool isFemale)
		{
			RuntimeAnimatorController controller;
			LoadMotionController( weaponName,isFemale,out controller);

			return controller;
		}

		#region モーションIDからアセットを取得
		/// <summary>
		/// The special motion ID is 2000 plus the category base: 12000 for large sword, 22000 for
		/// double sword, 32000 for hammer and 42000 for knuckle.
		/// </summary>
		public static int GetSpecialMotionIdByAssetName(string assetName)
		{
			int specialMotionId = 2000;
			if (IsDoubleSword(assetName))
			{
				return specialMotionId + 20000;
			}
			if (IsHammer(assetName))
			{
				return specialMotionId + 30000;
			}
			if(IsKnuckle(assetName))
			{
				return specialMotionId + 40000;
			}

			return specialMotionId + 10000;
		}

		/// <summary>
		/// Category bases: 10000 for large sword or no match, 20000 for double sword, 30000 for
		/// hammer and 40000 for knuckle.
		/// </summary>
		public static int GetSkillMotionIdByAssetName(string assetName)
		{ 
			if (IsDoubleSword(assetName))
			{
				return 20000;
			}
			if (IsHammer(assetName))
			{
				return 30000;
			}
			if(IsKnuckle(assetName))
			{
				return 40000;
			}
			return 10000;
		}
		#endregion モーションIDからアセットを取得

		#region カテゴリIDからアセットを取得
		/// <summary>
		/// Looks up the category by master ID rather than by asset name.
		/// </summary>
		public static Jalsato.Service.Noraneco.Master.Weapon.Category GetCategoryById(int id)
		{
			return MasterWeapon.GetGategory(id);
		}
		#endregion		
		#region カテゴリIDからアセットを取得
		public static Jalsato.Service.Noraneco.Master.Weapon.Category GetCategoryByAssetName(string assetName)
		{
			if (IsDoubleSword(assetName))
			{
				return Jalsato.Service.Noraneco.Master.Weapon.Category.DoubleSword;
			}
			if (IsHammer(assetName))
			{
				return Jalsato.Service.Noraneco.Master.Weapon.Category.Hammer;
			}
			if(IsKnuckle(assetName))
			{
				return Jalsato.Service.Noraneco.Master.Weapon.Category.Knuckle;
			}
			return Jalsato.Service.Noraneco.Master.Weapon.Category.LargeSword;
		}
		#endregion		

		/// <summary>
		/// The element ID is the last character after the hand suffixes are removed: "dsw_a3_left"
		/// becomes "dsw_a3" and gives 3. A non-digit there makes int.Parse throw, and an empty name
		/// makes Substring throw.
		/// </summary>
		public static int GetElementIdByWeaponAssetName(string assetName)
		{
			assetName = assetName.Replace(LEFT_SUFFIX, string.Empty).Replace(RIGHT_SUFFIX, string.Empty);
			return int.Parse(assetName.Substring(assetName.Length-1));
		}
		
	}
}
