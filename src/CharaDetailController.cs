/*
 * Shows one character in a detail view that toggles between a spinnable 3D model and a pannable,
 * pinch-scalable 2D full-body image. Preload loads the character's asset bundles and keeps them,
 * together with the asset record, in static fields. Unload and Terminate later use those fields.
 * Each Init variant builds the model, saves the common frame's view mode and switches it to detail
 * mode, pushes the back callback, fills the widgets and starts in 3D. OnUpdate applies the damped
 * spin that drags add. Terminate restores the saved frame mode and releases the model and images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco
{
	public class CharaDetailController : NoranecoViewController
	{
		/// <summary>
		/// These are static, so they hold whatever the most recent Preload call set, across all
		/// instances.
		/// </summary>
		private static List<string> preloadAssets;
		private static Master.Asset.Element masterAsset;

		public CharaDetailBgWidget bgWidget;
		public CharaDetailCharaWidget charaWidget;
		public CharaDetailCharaNameWidget charaNameWidget;
		public CharaDetailCharaStatusWidget charaStatusWidget;
		public CharaDetailDescriptionWidget descriptionWidget;

		private GameObject root3D;
		private UICharacter chara3D;
		public Camera cameraUI;
		private CommonFrameController.ViewMode saveViewMode;
		public UIButton switch2d3d;
		public UIText switchButtonLabel;
		public UIImage charaImageL;
		public Canvas bgCanvas;

		public ScrollPinchRect pinch;

		public GameObject homeBase;
		public GameObject auraParticle;
		public UIText expeditionDescription;
		public GameObject expedition;

		/// <summary>
		/// A drag adds to spinSpeed. Each OnUpdate multiplies it by regist and turns the model by
		/// the result, until it falls to 0.01 or below.
		/// </summary>
		float spinSpeed = 0f;	//!< スピン速度.
		float rotation = 0f;	//!< スピン角度.
		float accel = 0.25f;	//!< 加速値.
		float regist = 0.6f;	//!< 減速値.
		float max = 30f;		//!< 加速限界.

		/// <summary>
		/// These are shared by the pinch setup and the image reset in every Init variant.
		/// </summary>
		const float defaultScale = 1.15f;
		const float minScale = 1f;
		const float maxScale = 1.7f;
		private bool isCurrentViewMode3D = true;

		public static void Preload(int masterObjectId, int masterWeaponId)
		{
			var element = MasterObject.Get(masterObjectId);
			// This static asset record is read again by Terminate to name the voice bundle it
			// releases, so Preload has to run before Terminate.
			masterAsset = MasterAsset.Get(element.masterAssetId);

			preloadAssets = new List<string>()
			{
				UIUtility.GetSceneBackgroundAssetBundlePath("nbg_002_001"),
				SoundUtility.GetAssetBundleNameOfCharaHomeVoice(masterAsset.assetName),
			};

			string assetPath;

			assetPath = CharacterModel.GetAssetBundlePath(masterAsset.assetName);
			preloadAssets.Add(assetPath);

			string weaponAssetName = WeaponModel.GetWeaponAssetNameByWeaponId(masterWeaponId);
			assetPath = WeaponModel.GetAssetBundlePath(weaponAssetName);
			preloadAssets.Add(assetPath);

			// The list holds the background, home voice, character model and weapon bundles.
			AssetLoader.LoadAssets(preloadAssets.ToArray());
		}

		public static void Unload()
		{
			// If Preload has never run, nothing is unloaded.
			if (preloadAssets != null && preloadAssets.Count > 0)
			{
				AssetLoader.UnloadAssets(preloadAssets.ToArray());
			}
		}

		public void Init(ICharacter character, Action onFinish)
		{
			rotation = 0f;
			spinSpeed = 0f;

			// The model is built first because SwitchViewMode at the end of Init needs root3D to
			// exist.
			SetupCharacterModel(character.masterObject.id, character.weapon.masterWeapon.id);

			this.gameObject.SetActive(true);

			var common = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			// The mode is saved before switching so Terminate can restore it. A second Init
			// without Terminate would save the detail mode itself.
			saveViewMode = common.GetViewMode();
			common.SetCharaDetailMode();

			UIUtility.PushBackButtonCallback( onFinish );

			SetCharaImage(character.masterObject.id);

			charaNameWidget.Init(
				character.masterObject,
				character.weapon.masterWeapon
			);

			descriptionWidget.descriptionValue.text = character.masterObject.description.Localize();

			charaStatusWidget.Init(
				character
			);

			expedition.gameObject.SetActive(false);

			InitializePinchRect();

			charaImageL.transform.localPosition = Vector3.zero;
			charaImageL.transform.localScale = new Vector3(defaultScale, defaultScale, 1.0f);

			// The handler is reassigned rather than added to, so repeated Init calls leave exactly
			// one toggle handler.
			switch2d3d.onUpAction = () =>
			{
				isCurrentViewMode3D = !isCurrentViewMode3D;
				SwitchViewMode(isCurrentViewMode3D);
			};

			isCurrentViewMode3D = true;
			SwitchViewMode(isCurrentViewMode3D);
		}

		/// <summary>
		/// 3D mode shows the model, base, aura and info widgets. 2D mode shows only the full-body
		/// image.
		/// </summary>
		public void SwitchViewMode(bool is3DMode)
		{
			charaImageL.gameObject.SetActive( !is3DMode );
			charaWidget.gameObject.SetActive( is3DMode );
			root3D.gameObject.SetActive(  is3DMode );
			homeBase.SetActive( is3DMode );
			auraParticle.SetActive (is3DMode);

			// The label names the mode the button switches to, not the current one.
			switchButtonLabel.text = is3DMode ? "2D" : "3D";

			charaNameWidget.gameObject.SetActive( is3DMode );
			charaStatusWidget.gameObject.SetActive( is3DMode );
			descriptionWidget.gameObject.SetActive( is3DMode );
			expeditionDescription.gameObject.SetActive( is3DMode );

			// Input is reset so a drag or pinch in progress does not carry over into the other
			// mode.
			pinch.ResetInput();
		}


		public void InitForHelper( Helper helper, Action onFinish )
		{
			// A local Character is filled from the helper's stats so the same Init path can show
			// it.
			Character characterEx = new Character();
			characterEx.SetMasterObjectId( helper.character.masterObjectId );
			characterEx.SetLevel( helper.character.level );
			characterEx.SetActiveSkillLevel( helper.character.activeSkillLevel );
			characterEx.SetPassiveSkillLevel( helper.character.passiveSkillLevel );
			characterEx.SetHp( helper.character.hp );
			characterEx.SetSpCharge( helper.character.spCharge );
			characterEx.SetAttack( helper.character.attack );
			characterEx.SetDefense( helper.character.defense );
			characterEx.SetCritical( helper.character.critical );
			characterEx.SetWeapon( helper.character.weapon );

			Init(characterEx, onFinish);
		}

		public void InitRewardCharacter(int masterObjectId, Action onFinish)
		{
			rotation = 0f;
			spinSpeed = 0f;

			Master.Object.Element masterObject = MasterObject.Get( masterObjectId );
			Master.Weapon.Element weapon = MasterWeapon.Get( masterObject.masterWeaponId );

			SetupCharacterModel(masterObjectId, masterObject.masterWeaponId);

			this.gameObject.SetActive(true);

			var common = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			saveViewMode = common.GetViewMode();
			common.SetCharaDetailMode();

			UIUtility.PushBackButtonCallback(onFinish);

			SetCharaImage(masterObjectId);

			charaNameWidget.Init(
				masterObject,
				weapon
			);

			descriptionWidget.descriptionValue.text = masterObject.description.Localize();

			// The reward preview passes fixed 1s for the numeric arguments next to the weapon id,
			// instead of owned stats.
			charaStatusWidget.Init(
				masterObject,
				1,
				1,
				1,
				masterObject.masterWeaponId,
				1
			);

			expedition.gameObject.SetActive(false);

			InitializePinchRect();

			charaImageL.transform.localPosition = Vector3.zero;
			charaImageL.transform.localScale = new Vector3(defaultScale, defaultScale, 1.0f);

			switch2d3d.onUpAction = () =>
			{
				isCurrentViewMode3D = !isCurrentViewMode3D;
				SwitchViewMode(isCurrentViewMode3D);
			};

			isCurrentViewMode3D = true;
			SwitchViewMode(isCurrentViewMode3D);
		}

		public void InitExpeditionCharacter(Character chara, Action onFinish)
		{
			rotation = 0f;
			spinSpeed = 0f;

			Master.Object.Element masterObject = chara.masterObject;
			Master.Weapon.Element weapon = chara.weapon.masterWeapon;

			SetupCharacterModel(masterObject.id, weapon.id);
			this.gameObject.SetActive(true);

			var common = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			saveViewMode = common.GetViewMode();
			common.SetCharaDetailMode();

			UIUtility.PushBackButtonCallback(onFinish);

			SetCharaImage(masterObject.id);

			charaNameWidget.Init(
				masterObject,
				weapon
			);

			descriptionWidget.descriptionValue.text = masterObject.description.Localize();

			charaStatusWidget.Init(
				masterObject,
				chara.level,
				chara.masterObject.GetCharacterEnhancement().GetLevelMax(),
				chara.hp,
				chara.attack,
				chara.defense,
				chara.spCharge,
				chara.critical,
				chara.activeSkillLevel,
				chara.passiveSkillLevel,
				0,
				chara.weapon.masterWeapon.id,
				chara.weapon.level,
				chara.weapon.attack,
				chara.weapon.defense,
				chara.weapon.critical
			);

			// Only the expedition variant shows the expedition panel and its notice text.
			expedition.gameObject.SetActive(true);
			expeditionDescription.text = "ui_expedition_common_attention".Localize();

			InitializePinchRect();

			charaImageL.transform.localPosition = Vector3.zero;
			charaImageL.transform.localScale = new Vector3(defaultScale, defaultScale, 1.0f);

			switch2d3d.onUpAction = () =>
			{
				isCurrentViewMode3D = !isCurrentViewMode3D;
				SwitchViewMode(isCurrentViewMode3D);
			};

			isCurrentViewMode3D = true;
			SwitchViewMode(isCurrentViewMode3D);
		}

		public void Terminate()
		{
			// ビューの表示モードを戻す.
			var common = UIManager.instance.AddView("commonFrame") as CommonFrameController;
			common.SetViewMode( saveViewMode );

			// The bundle name comes from the static asset record, so it matches the most recent
			// Preload call.
			var assetbundlePath = string.Format("sounds/home_{0}.unity3d", masterAsset.assetName);
			SoundUtility.ReleaseCacheAndAssetBundle(assetbundlePath);

			DestoryModel();
			UnloadAssets();

			if (this != null)
			{
				this.gameObject.SetActive(false);
			}
		}

		public void DestoryModel()
		{
			// Both references are nulled, so a second call does nothing.
			if (root3D != null)
			{
				if (chara3D != null) Destroy(chara3D);
				Destroy(root3D);
				root3D = null;
				chara3D = null;
			}
		}

		protected override void OnUpdate()
		{
			if (chara3D != null)
			{
				// Decay runs before rotation. For example, a drag with move.x = -40 adds 40 × 0.25
				// = 10, capped at ±30. From 30 the speed falls to 18 and then 10.8, and it reaches
				// zero after about 16 frames.
				spinSpeed *= regist;

				if (Math.Abs(spinSpeed) > 0.01f)
				{
					rotation = rotation + spinSpeed;
					// C# % keeps the sign of the dividend, so the angle stays within (-360, 360).
					rotation %= 360.0f;

					float rot = rotation % 360.0f;
					chara3D.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, rot, 0.0f));
				}
				else
				{
					spinSpeed = 0f;
				}
			}
			base.OnUpdate();
		}

		// キャラクター表示処理
		void SetupCharacterModel(int masterObjectId, int masterWeaponId)
		{
			Master.Object.Element masterObject = MasterObject.Get(masterObjectId);

			// The root and camera are created once and reused; later calls only replace the model.
			if (root3D == null)
			{
				root3D = new GameObject("root3D");
				root3D.transform.SetParent(transform, false);
			}

			// カメラ変更
			if (cameraUI == null)
			{
				// The camera is built only when none is assigned. The background canvas is bound
				// to it only in that case.
				GameObject cameraObject = new GameObject("CameraUI(charaDetail)");
				cameraUI = cameraObject.AddComponent<Camera>();
				cameraUI.transform.SetParent(transform, false);
				cameraUI.transform.position = new Vector3(-8.4f, 1.5f, 7.1f);
				cameraUI.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
				cameraUI.fieldOfView = 30.0f;
				cameraUI.orthographic = false;
				cameraUI.farClipPlane = 1000.0f;
				cameraUI.depth = 1;
				cameraUI.backgroundColor = Color.black;
				cameraUI.clearFlags = CameraClearFlags.SolidColor;
				// The camera renders only the UIOverlayObject layer. The model is moved onto that
				// layer in its load callback below.
				cameraUI.cullingMask = 1 << LayerMask.NameToLayer ("UIOverlayObject");

				bgCanvas.planeDistance = 1000f;
				bgCanvas.renderMode = RenderMode.ScreenSpaceCamera;
				bgCanvas.worldCamera = cameraUI;
			}

			var buildInfo = MasterAsset.Get( masterObject.masterAssetId );

			if (chara3D != null)
			{
				// The previous model is destroyed so each Init shows exactly one.
				Destroy(chara3D.gameObject);
			}
			chara3D = UICharacter.Create(buildInfo.assetName, buildInfo.referenceName,
				masterWeaponId,
				()=>
				{
					// The layer is set once the model has loaded, so the model's children are on
					// the layer the camera renders.
					UIUtility.SetLayerRecursively(chara3D.gameObject, LayerMask.NameToLayer("UIOverlayObject"));
				});
			chara3D.transform.SetParent(root3D.transform, false);
			chara3D.transform.localPosition = new Vector3( -8.4f, 0.6f, 1.3f );
			chara3D.transform.localScale = Vector3.one;
			chara3D.transform.localRotation = Quaternion.identity;
			chara3D.PlayStandby(false);
		}

		void SetCharaImage(int masterObjectId)
		{
			string charName = MasterObject.GetAssetName(masterObjectId);
			string abPath = UIUtility.GetUICharacterPoseAssetBundlePath(charName);

			// charName is a string, so the D3 specifier has no effect and the name is inserted as
			// is.
			charaWidget.charaPose.imageName = string.Format("charaPose_{0:D3}", charName);
			charaWidget.charaPose.LoadAssetBundleImageWithLoading(charName, abPath);

			//! [charaImageL] キャラクター全身2Dイメージ表示.
			charaImageL.imageName = string.Format("charaPose_{0:D3}", charName);
			charaImageL.LoadAssetBundleImageWithLoading(charName, abPath);
		}

		void OnIconPush(IWeapon weapon)
		{
			this.gameObject.SetActive(false);
			WeaponDetailController detail = (WeaponDetailController)UIManager.instance.AddView("weaponDetail");
			detail.Init(
				weapon,
				() =>
				{
					this.gameObject.SetActive(true);
				}
			);
		}

		public void UnloadAssets()
		{
			charaWidget.charaPose.UnloadAssetBundleImage();
			charaImageL.UnloadAssetBundleImage();
			// This runs after both images are released so their assets can be freed.
			Resources.UnloadUnusedAssets();
		}

		// ピンチイン.
		void InitializePinchRect()
		{
			// The pinch rect and the image share the same default and limits, so a reset image
			// matches the pinch state.
			pinch.Initialize(defaultScale, minScale, maxScale);
			pinch.ResetInput();

			pinch.onPinched = (float scale) => {

				// The scale is clamped again here, between 1 and 1.7.
				float modifiedScale = Mathf.Clamp( scale, minScale, maxScale );

				charaImageL.transform.localScale = new Vector3( modifiedScale, modifiedScale, 1.0f );
			};

			// ドラッグ開始.
			pinch.onDrag = ( Vector2 pos, Vector2 move ) => {

				// 3Dならスピン、2Dならスクロールに.
				if( isCurrentViewMode3D )
				{
					// 方向決定 + 加速を加える.
					spinSpeed -= move.x * accel;

					// スピードの調整.
					if( spinSpeed > max ) { spinSpeed = max; }
					else if( spinSpeed < -max ) { spinSpeed = -max; }
				}
				else
				{
					Vector3 lp = charaImageL.transform.localPosition;

					lp.x += move.x;
					lp.y += move.y;

					// Panning is limited to 300 local units in each direction from the centre that
					// Init resets the image to.
					lp.x = Mathf.Clamp( lp.x, -300, 300 );
					lp.y = Mathf.Clamp( lp.y, -300, 300 );

					charaImageL.transform.localPosition = lp;
				}
			};
		}

	};
}
