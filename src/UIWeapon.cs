/*
 * Builds and shows a weapon model for UI use. Create reuses or adds a UIWeapon on the given root
 * and calls CreateModel. CreateModel destroys any previous Rotate node, builds a new Rotate node
 * with left and right children, maps the weapon id to an asset name and loads each side's mesh
 * through asynchronous callbacks. Double swords load separate _left and _right assets, knuckles
 * load only the _right asset, and other weapons load the base asset into the right side.
 * LoadRotateMotionController adds a rotation Animator to the Rotate node on demand, and the static
 * helpers give per-category default scale, position and rotation.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Map;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// UI用の武器を表示するスクリプト
	/// -右と左の武器情報を持ちます。
	/// -WeaponのPrefabには元からWeaponModelが付いているので、使う際に付け直し不要
	/// </summary>
	public class UIWeapon : MonoBehaviour
	{
		/// <summary>
		/// The root passed to Create, so DestroyModel removes that whole object and not just the
		/// model.
		/// </summary>
		GameObject modelRoot;
		/// <summary>
		/// Parent of both sides; it is destroyed and rebuilt on each CreateModel and carries the
		/// rotation Animator.
		/// </summary>
		GameObject modelRotate;
		GameObject modelRootLeft;
		GameObject modelRootRight;
		/// <summary>
		/// Set inside the load callbacks, so it stays null until an asset has arrived.
		/// </summary>
		public MeshRenderer meshLeft;	// left weapon
		public MeshRenderer meshRight;	// right weapon

		Animator rotateAnimator;

		/// <summary>
		/// Creates a new instance.武器作成
		/// </summary>
		/// <returns>The create.</returns>
		/// <param name="root">Root.</param>
		/// <param name="weaponId">Weapon Identifier.</param>
		/// <param name="layer">Layer.</param>
		public static UIWeapon Create(Transform root, int weaponId, int layer = 0)
		{
			// Reusing an existing component keeps its fields, which lets CreateModel find and
			// destroy the previous Rotate node.
			UIWeapon _uiWeapon = root.gameObject.GetComponent<UIWeapon>();
			if (_uiWeapon == null)
			{
				_uiWeapon = root.gameObject.AddComponent<UIWeapon>();
			}
			_uiWeapon.CreateModel(root, weaponId, layer);

			return _uiWeapon;
		}


		/// <summary>
		/// 作成する
		/// </summary>
		/// <param name="weaponId">Weapon Id</param>
		/// <param name="layer">Layer</param>
		private void CreateModel(Transform root, int weaponId, int layer)
		{
			// modelRoot is the root passed in, so only the previous Rotate node and its children
			// are destroyed here; the root and this component stay.
			if(modelRoot != null && modelRotate != null)
				GameObject.Destroy (modelRotate);
			
			// ルート
			modelRoot = root.gameObject;
			// 回転用
			modelRotate = new GameObject("Rotate");
			// Passing false keeps the new node's identity local transform under the root.
			modelRotate.transform.SetParent(root.transform, false);
			// データ用
			modelRootLeft = new GameObject("left");
			modelRootLeft.transform.SetParent(modelRotate.transform, false);
			modelRootRight = new GameObject("right");
			modelRootRight.transform.SetParent(modelRotate.transform, false);

			// Neco：Weapon ID	→	Asset ID
			string assetName = WeaponModel.GetWeaponAssetNameByWeaponId(weaponId);
			// An unknown id leaves the empty Rotate, left and right nodes in place and loads
			// nothing.
			if (assetName == null) {
				Debug.LogWarning("failed to GetWeaponAssetNameByWeaponId. id = " + weaponId);
				return;
			}
			string assetBundlePath = WeaponModel.GetAssetBundlePath(assetName);

			string assetNameRight = assetName;
			// 双剣と拳は二種類
			if (assetName.Contains("dsw_"))
			{
				// For a double sword the left side gets "<name>_left" and the right-side load
				// below uses "<name>_right"; e.g. "dsw_01" loads "dsw_01_left" and "dsw_01_right".
				assetNameRight = assetName + "_left";
				LoadAsset(assetBundlePath, assetNameRight, delegate(UnityEngine.Object asset){
					if(asset != null)
					{
						WeaponModel.Init(asset as GameObject, modelRootLeft.transform, true);
						meshLeft = modelRootLeft.GetComponentInChildren<MeshRenderer>();
						// Layer 0, the default, skips the recursive layer change.
						if(layer > 0)
							meshLeft.gameObject.SetLayerRecursively(layer);
					}
				});
				assetNameRight = assetName + "_right";
			}
			else if (assetName.Contains ("knc_"))
			{
				// For a knuckle only the right asset is loaded, and the left node stays empty.
				assetNameRight = assetName + "_right";
			}

			// Loads the right side using the base name, unless a branch above replaced it with a
			// suffixed name.
			LoadAsset(assetBundlePath, assetNameRight, delegate(UnityEngine.Object asset){
				if(asset != null)
				{
					WeaponModel.Init(asset as GameObject, modelRootRight.transform, true);
					meshRight = modelRootRight.GetComponentInChildren<MeshRenderer>();
					if(layer > 0)
						meshRight.gameObject.SetLayerRecursively(layer);
				}
			});
		}

		void OnDestroy()
		{
			// Destroying this component also destroys the root object it tracks.
			DestroyModel ();
		}

		//　回転させる時だけ
		public void LoadRotateMotionController()
		{
			// Adds the Animator only once; later calls keep the first one.
			if (rotateAnimator != null)
				return;

			// Needs CreateModel to have run first so that modelRotate exists.
			rotateAnimator = this.modelRotate.AddComponent<Animator>();
			rotateAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("UIAnimations/gachaExec/_gachaMainWeapon/weaponRotation");
		}
			
		/// <summary>
		/// 武器を破棄します。SetActiveだとメモリが残ったりする
		/// </summary>
		public void DestroyModel()
		{
			if (modelRoot != null)
			{
				// When built through Create, this root holds this component, so destroying it also
				// removes this UIWeapon.
				GameObject.Destroy (modelRoot);
				modelRoot = null;
			}
		}

		public GameObject GetModelRoot()
		{
			return this.modelRoot;
		}

		public GameObject GetModelRotate()
		{
			return this.modelRotate;
		}

		public GameObject GetModelRootLeft()
		{
			return this.modelRootLeft;
		}

		public GameObject GetModelRootRight()
		{
			return this.modelRootRight;
		}

		private void LoadAsset(string assetBundlePath, string assetName, System.Action<UnityEngine.Object> callBack)
		{
			AssetLoader.GetAsset(assetBundlePath, assetName, callBack);
		}

		/// <summary>
		/// Neco:属性ごとの既定スケール
		/// </summary>
		/// <param name="category"></param>
		public static Vector3 GetDefaultRootScale(Master.Weapon.Category category)
		{
			switch (category)
			{
			case Master.Weapon.Category.LargeSword:
				return Vector3.one * 0.9f;
			case Master.Weapon.Category.DoubleSword:
				return Vector3.one * 1.2f;
			case Master.Weapon.Category.Hammer:
				return Vector3.one * 0.9f;
			case Master.Weapon.Category.Knuckle:
				return Vector3.one * 1.8f;
			default:
				return Vector3.one;
			}
		}


		public static Vector3 GetDefaultRootPosition(Master.Weapon.Category category)
		{
			switch (category)
			{
			case Master.Weapon.Category.LargeSword:
				return Vector3.zero;
			case Master.Weapon.Category.DoubleSword:
				return new Vector3(0f, 0.2f, 0f);
			case Master.Weapon.Category.Hammer:
				return new Vector3(0f, 0.05f, 0f);
			case Master.Weapon.Category.Knuckle:
				return new Vector3(0f, 0.2f, 0f);
			default:
				return Vector3.zero;
			}
		}

		/// <summary>
		/// Only DoubleSword has separate offsets for each side; isLeft has no effect for any other
		/// category.
		/// </summary>
		public static Vector3 GetDefaultWeaponPosition(Master.Weapon.Category category, bool isLeft)
		{
			switch (category)
			{
			case Master.Weapon.Category.LargeSword:
				return Vector3.zero;
			case Master.Weapon.Category.DoubleSword:
				if(isLeft == true)
					return new Vector3(0.3f, 0.15f, -0.2f);
				else
					return new Vector3(-0.34999996f, -0.15f, -0.4f);
			case Master.Weapon.Category.Hammer:
				return Vector3.zero;
			case Master.Weapon.Category.Knuckle:
				return Vector3.zero;
			default:
				return Vector3.zero;
			}
		}


		/// <summary>
		/// Knuckle is the only category that gets a non-identity rotation.
		/// </summary>
		public static Quaternion GetDefaultWeaponRotation(Master.Weapon.Category category)
		{
			switch (category)
			{
			case Master.Weapon.Category.LargeSword:
				return Quaternion.identity;
			case Master.Weapon.Category.DoubleSword:
				return Quaternion.identity;
			case Master.Weapon.Category.Hammer:
				return Quaternion.identity;
			case Master.Weapon.Category.Knuckle:
				return Quaternion.Euler(new Vector3(180f, 270f, 0f));
			default:
				return Quaternion.identity;
			}
		}
	}
}
