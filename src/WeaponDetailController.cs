/*
 * Shows one weapon's detail screen: a 3D model that slowly turns, plus name and status widgets.
 * Preload can be called first to queue the background and weapon asset bundles. Init builds the
 * camera, the model and the widgets, then saves the shared common frame's visibility and view mode
 * before switching it to detail mode. OnUpdate turns the model each frame. Terminate puts the
 * saved frame state back and destroys the model container, so each Init should be paired with one
 * Terminate.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class WeaponDetailController : NoranecoViewController
	{
		private const float WEAPON_MODEL_ROTATE_TIME_IN_SECONDS = 20f;

		public WeaponDetailWeaponStatusWidget weaponStatusWidget;

		public WeaponDetailWeaponNameWidget weaponNameWidget;

		/// <summary>
		/// Common frame view mode captured by Init and restored by Terminate; it only holds a
		/// meaningful value after an Init that got past the master lookup.
		/// </summary>
		private CommonFrameController.ViewMode saveViewMode;

		/// <summary>
		/// Whether the common frame was active before Init forced it on, so Terminate can return it
		/// to the same state.
		/// </summary>
		private bool saveVisibility;

		private UIWeapon uiWeapon;

		/// <summary>
		/// Container for the weapon model, parented under modelRoot; it is created on first need,
		/// reused by later Init calls and destroyed by Terminate.
		/// </summary>
		private GameObject root3D;

		public GameObject modelRoot;

		/// <summary>
		/// Dedicated camera built once by SetupCamera and kept as a child of this view across
		/// Terminate and later Init calls.
		/// </summary>
		private Camera cameraUI;

		/// <summary>
		/// Current yaw of the model in degrees, reset to 0 on each Init and kept within [0, 360) by
		/// RotateWeaponModel.
		/// </summary>
		private float modelDirection;

		private Sprite spriteBase;

		public UIText expeditionDescription;

		public GameObject expedition;

		/// <summary>
		/// Queues the screen background bundle and the bundle for this weapon's model in a single
		/// LoadAssets call, so both can be ready before Init needs them.
		/// </summary>
		public static void Preload(int masterWeaponId)
		{
			List<string> list = new List<string>
			{
				UIUtility.GetSceneBackgroundAssetBundlePath("nbg_002_001")
			};
			string weaponAssetNameByWeaponId = WeaponModel.GetWeaponAssetNameByWeaponId(masterWeaponId);
			string assetBundlePath = WeaponModel.GetAssetBundlePath(weaponAssetNameByWeaponId);
			list.Add(assetBundlePath);
			string[] assetNames = list.ToArray();
			AssetLoader.LoadAssets(assetNames, AssetLoader.AssetType.None, false, 0);
		}

		/// <summary>
		/// Convenience overload that reads the master id and stats from the owned weapon and passes
		/// the weapon itself on to the status widget.
		/// </summary>
		public void Init(Jalsato.Service.Noraneco.GameData.IWeapon weapon, Action onFinish)
		{
			this.Init(weapon, weapon.masterWeapon.id, weapon.level, weapon.skillLevel, weapon.attack, weapon.defense, weapon.critical, onFinish);
		}

		/// <summary>
		/// Expedition variant: it passes no IWeapon, only the master id and raw stats, and then
		/// shows the expedition notice.
		/// </summary>
		public void InitForExpedition(Jalsato.Service.Noraneco.GameData.Weapon weapon, Action onFinish)
		{
			this.Init(null, weapon.masterWeaponId, weapon.level, weapon.skillLevel, weapon.attack, weapon.defense, weapon.critical, onFinish);
			// This must come after Init, because Init always hides the expedition object.
			this.expedition.gameObject.SetActive(true);
			this.expeditionDescription.text = Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_expedition_common_attention");
		}

		public void Init(Jalsato.Service.Noraneco.GameData.IWeapon weapon, int masteWeaponId, int level, int passiveSkillLevel, int attack, int defense, int critical, Action onFinish)
		{
			Jalsato.Service.Noraneco.Master.Weapon.Element element = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Weapon, Jalsato.Service.Noraneco.Master.Weapon.Element, int>.Get(masteWeaponId);
			// An unknown master id returns before anything is built, so the camera, model, widgets
			// and common frame are left as they were and the saved frame state is not refreshed.
			if (element == null)
			{
				return;
			}
			this.modelDirection = 0f;
			this.SetupCamera();
			// The container is only created when missing, so repeated Init calls reuse one root
			// with an identity local transform under modelRoot.
			if (this.root3D == null)
			{
				this.root3D = new GameObject("root");
				this.root3D.transform.SetParent(this.modelRoot.transform, false);
				this.root3D.transform.localPosition = Vector3.zero;
				this.root3D.transform.localRotation = Quaternion.identity;
				this.root3D.transform.localScale = Vector3.one;
			}
			// The field is passed by ref so CreateMesh can destroy the previous model and store
			// the new one in its place.
			this.CreateMesh(ref this.uiWeapon, this.root3D, masteWeaponId);
			this.weaponNameWidget.Init(element);
			this.weaponStatusWidget.Init(masteWeaponId, level, passiveSkillLevel, attack, defense, critical, weapon);
			this.expedition.gameObject.SetActive(false);
			CommonFrameController commonFrameController = UIManager.instance.GetView("commonFrame", null) as CommonFrameController;
			// Visibility is read before the frame is forced active; reading it afterwards would
			// make Terminate always leave the frame shown.
			this.saveVisibility = commonFrameController.gameObject.activeSelf;
			commonFrameController.gameObject.SetActive(true);
			// The mode is saved before SetCharaDetailMode overwrites it, for the same reason.
			this.saveViewMode = commonFrameController.GetViewMode();
			commonFrameController.SetCharaDetailMode();
			// The caller's finish action becomes the back-button handler for this screen.
			UIUtility.PushBackButtonCallback(onFinish);
		}

		/// <summary>
		/// Undoes Init in reverse: it restores the frame mode and visibility, resets the temporary
		/// background, destroys the model container and hides this view.
		/// </summary>
		public void Terminate()
		{
			CommonFrameController commonFrameController = UIManager.instance.GetView("commonFrame", null) as CommonFrameController;
			commonFrameController.SetViewMode(this.saveViewMode);
			commonFrameController.gameObject.SetActive(this.saveVisibility);
			TemporaryBackgroundController temporaryBackground = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
			temporaryBackground.SetBackground(this.spriteBase);
			this.spriteBase = null;
			if (this.root3D != null)
			{
				// Destroying the container also removes the weapon model created under it.
				UnityEngine.Object.Destroy(this.root3D.gameObject);
				this.root3D = null;
			}
			base.gameObject.SetActive(false);
		}

		protected override void OnUpdate()
		{
			this.RotateWeaponModel();
		}

		/// <summary>
		/// Builds the perspective camera once; later calls return immediately because the field is
		/// already set.
		/// </summary>
		private void SetupCamera()
		{
			if (this.cameraUI != null)
			{
				return;
			}
			GameObject gameObject = new GameObject("CameraUI(weaponDetail)");
			this.cameraUI = gameObject.AddComponent<Camera>();
			this.cameraUI.transform.SetParent(base.transform, false);
			this.cameraUI.orthographic = false;
			this.cameraUI.fieldOfView = 30f;
			this.cameraUI.transform.position = new Vector3(-8.4f, 1.5f, 7.1f);
			this.cameraUI.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
			this.cameraUI.nearClipPlane = 0.01f;
			this.cameraUI.farClipPlane = 1000f;
			this.cameraUI.depth = 1f;
			this.cameraUI.backgroundColor = Color.black;
			// With clear flags set to Nothing and depth 1, this camera draws on top of the cameras
			// that ran before it without erasing their output.
			this.cameraUI.clearFlags = CameraClearFlags.Nothing;
			// Only objects on the UIOverlayObject layer are rendered, which is the layer
			// CreateMesh gives the weapon model.
			this.cameraUI.cullingMask = 1 << LayerMask.NameToLayer("UIOverlayObject");
		}

		/// <summary>
		/// Replaces the model under root with one for the given master id, applies a fixed tilt,
		/// then positions the left and right model roots by weapon category.
		/// </summary>
		public void CreateMesh(ref UIWeapon model, GameObject root, int masterWeaponId)
		{
			Jalsato.Service.Noraneco.Master.Weapon.Element element = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Weapon, Jalsato.Service.Noraneco.Master.Weapon.Element, int>.Get(masterWeaponId);
			if (element == null)
			{
				return;
			}
			// Any existing model is destroyed first, so at most one model lives under the root.
			if (model != null)
			{
				model.DestroyModel();
				model = null;
			}
			model = UIWeapon.Create(root.transform, masterWeaponId, LayerMask.NameToLayer("UIOverlayObject"));
			GameObject modelRotate = model.GetModelRotate();
			modelRotate.transform.localRotation = Quaternion.Euler(new Vector3(318f, 218f, 138f));
			List<GameObject> list = new List<GameObject>
			{
				model.GetModelRootLeft(),
				model.GetModelRootRight()
			};
			this.SetWeaponPosition(element, root, list);
		}

		/// <summary>
		/// Element 0 of modelList is treated as the left hand and every other element as the right.
		/// The root's scale and position depend only on the category, so each pass writes the same
		/// values to the root.
		/// </summary>
		public void SetWeaponPosition(Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon, GameObject go, List<GameObject> modelList)
		{
			for (int i = 0; i < modelList.Count; i++)
			{
				GameObject gameObject = go;
				GameObject gameObject2 = modelList[i];
				bool isLeft = i == 0;
				gameObject2.transform.localPosition = UIWeapon.GetDefaultWeaponPosition((Jalsato.Service.Noraneco.Master.Weapon.Category)masterWeapon.category, isLeft);
				gameObject2.transform.localRotation = UIWeapon.GetDefaultWeaponRotation((Jalsato.Service.Noraneco.Master.Weapon.Category)masterWeapon.category);
				gameObject.transform.localScale = UIWeapon.GetDefaultRootScale((Jalsato.Service.Noraneco.Master.Weapon.Category)masterWeapon.category);
				gameObject.transform.localPosition = UIWeapon.GetDefaultRootPosition((Jalsato.Service.Noraneco.Master.Weapon.Category)masterWeapon.category);
			}
		}

		private void RotateWeaponModel()
		{
			if (this.uiWeapon == null)
			{
				return;
			}
			GameObject modelRoot = this.uiWeapon.GetModelRoot();
			if (modelRoot != null)
			{
				modelRoot.transform.rotation = Quaternion.Euler(new Vector3(modelRoot.transform.rotation.x, this.modelDirection, modelRoot.transform.rotation.z));
				// The model turns 18 degrees per second, so one full turn takes 360 / 18 = 20
				// seconds; for example, at 60 fps each frame adds about 0.3 degrees.
				this.modelDirection += 18f * Time.deltaTime;
				// Wrapping keeps the angle small; for example, 359.9 + 0.3 becomes 0.2.
				this.modelDirection %= 360f;
			}
		}
	}
}
