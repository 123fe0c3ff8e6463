/*
 * Loads and shows the 3D home background. Init and Load bring in the home asset bundle and scene,
 * and SetCache keeps the scene's first root object. SetupMarker puts a character marker rig under
 * "Background3D/Home" and sets its camera, marker transforms and post effects from that object's
 * HomeData. SetupCharacters then places up to three deck characters on the markers. The order the
 * code depends on is Init, Load, polling IsFinishLoadingScene, SetCache, then SetupMarker.
 * SetupMarker must run before SetupCharacters, ShowCharacters, SetStandingPose or Capture, because
 * those read charaMarker and homeInfo. Capture stores three camera snapshots in CaptureManager,
 * and Unload clears the cache so that Init and Load work again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine.SceneManagement;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Map;
using UnityStandardAssets.ImageEffects;

namespace Jalsato.Service.Noraneco
{
public class Home3DManager : Singleton<Home3DManager>
{
	/// <summary>
	/// Reassigned on every GetBackground3D call, so it reflects the last lookup and may be an
	/// invalid scene if no scene with that name is loaded.
	/// </summary>
	private Scene _backgroundScene;

	public Scene backgroundScene
	{
		get { return this._backgroundScene; }
		private set { this._backgroundScene = value; }
	}
	
	/// <summary>
	/// Filled by Init from Stage.GetAssetBundlePath for the current assetName.
	/// </summary>
	public string assetBundlePath = null;
	/// <summary>
	/// The cached root object of the loaded scene. Non-null means the scene is loaded and cached,
	/// which makes Init and Load skip loading and lets Show and ShowCharacters act.
	/// </summary>
	public GameObject loadedScene = null;
	/// <summary>
	/// Created once by SetupMarker from a Resources prefab and then reparented under the home root
	/// on each SetupMarker call.
	/// </summary>
	public CharacterPlacementMarker charaMarker = null;

	public HomeInfo homeInfo = null;
	public HomeData homeData = null;
	private GameObject homeRoot = null;

	public List<GameObject> charList = null;
	/// <summary>
	/// Keys are deck slot indices 0 to 2, mapped to marker1 to marker3. The same keys index
	/// homeInfo.standInfoList. SetupCharacters rebuilds it.
	/// </summary>
	public Dictionary<int, UICharacter> loadedCharacterList = null;

	/// <summary>
	/// These defaults are overwritten by Capture from homeInfo.cameraList before any capture is
	/// taken.
	/// </summary>
	private Vector3 garageCameraPos = new Vector3(-8.4f, 1.5f, 7.1f);
	private Quaternion garageCameraRotation = Quaternion.Euler(new Vector3(0, 180f, 0));
	
	private float garageCameraFOV = 30;
	private float garage2CameraFOV = 30;
	private float gachaCameraFOV = 30;

	private Vector3 garage2CameraPos = new Vector3(-8.4f, 1.5f, 7.1f);
	private Quaternion garage2CameraRotation = Quaternion.Euler(new Vector3(0, 180f, 0));

	private Vector3 gachaCameraPos = Vector3.zero;
	private Quaternion gachaCameraRotation = Quaternion.identity;

	public readonly string homeAssetName = "home_001_0";
	/// <summary>
	/// Init sets this back to homeAssetName on every call, even when the scene is already cached.
	/// </summary>
	public string assetName = "home_001_0";

	/// <summary>
	/// Stays -1 until Load starts a scene load, and keeps the last id once a load is skipped.
	/// </summary>
	private int loadingSceneId = -1;

	/// <summary>
	/// Requires homeInfo, set by SetupMarker, and a cameraList with at least four entries. Index 3
	/// is the gacha view, 1 and 2 are the garage views, and 0 is restored at the end.
	/// </summary>
	public void Capture()
	{
		if (this.homeRoot == null)
		{
			this.homeRoot = GameObject.Find("Background3D/Home");
		}
			
		Camera cam = this.homeRoot.GetComponentInChildren<Camera>();
		// Takes 30% of the screen size, rounds up, then clears the low two bits to get a multiple
		// of 4. For example, a height of 750 gives 225, which becomes 224.
		int width = Mathf.CeilToInt(Screen.width * 0.3f) & ~0x03;
		int height = Mathf.CeilToInt(Screen.height * 0.3f) & ~0x03;

		this.gachaCameraPos = this.homeInfo.cameraList[3].position;
		this.gachaCameraRotation = this.homeInfo.cameraList[3].rotation;
		this.gachaCameraFOV = this.homeInfo.cameraList[3].fieldOfView;
		
		this.garageCameraPos = this.homeInfo.cameraList[1].position;
		this.garageCameraRotation = this.homeInfo.cameraList[1].rotation;
		this.garageCameraFOV = this.homeInfo.cameraList[1].fieldOfView;
		       
		this.garage2CameraPos = this.homeInfo.cameraList[2].position;
		this.garage2CameraRotation = this.homeInfo.cameraList[2].rotation;
		this.garage2CameraFOV = this.homeInfo.cameraList[2].fieldOfView;
		
		cam.fieldOfView = this.gachaCameraFOV;
		cam.transform.position = this.gachaCameraPos;
		cam.transform.rotation   = this.gachaCameraRotation;
		Sprite gachaSprite = CaptureManager.Instance.Capture(cam, width, height, 2, 16);
		CaptureManager.Instance.AddCapture("gacha", gachaSprite);
		
		cam.fieldOfView = this.garageCameraFOV;
		cam.transform.position = this.garageCameraPos;
		cam.transform.rotation   = this.garageCameraRotation;
		Sprite garageSprite = CaptureManager.Instance.Capture(cam, width, height, 0, 16);
		CaptureManager.Instance.AddCapture("garage", garageSprite);
		
		cam.fieldOfView = this.garage2CameraFOV;
		cam.transform.position = this.garage2CameraPos;
		cam.transform.rotation   = this.garage2CameraRotation;
		Sprite garage2Sprite = CaptureManager.Instance.Capture(cam, width, height, 0, 16);
		CaptureManager.Instance.AddCapture("garage2", garage2Sprite);


		// Puts the camera back on home view 0 so the visible scene is unchanged after the three
		// off-screen shots.
		cam.transform.position = this.homeInfo.cameraList[0].position;
		cam.transform.rotation = this.homeInfo.cameraList[0].rotation;
		cam.fieldOfView = this.homeInfo.cameraList[0].fieldOfView;
	}
	
	/// <summary>
	/// Uses homeRoot without looking it up, so Capture or SetupMarker must already have found it,
	/// and index must be within cameraList.
	/// </summary>
	public void ChangeCameraByIndex(int index)
	{
		Camera cam = this.homeRoot.GetComponentInChildren<Camera>();
		cam.transform.position = this.homeInfo.cameraList[index].position;
		cam.transform.rotation = this.homeInfo.cameraList[index].rotation;
		cam.fieldOfView = this.homeInfo.cameraList[index].fieldOfView;
	}
	
	/// <summary>
	/// Reads a sprite from an already loaded bundle whose path UIUtility derives from the location
	/// name.
	/// </summary>
	private Sprite GetSceneBackgroundSprite(string location)
	{
		var sprite = AssetLoader.GetLoadedSprite(UIUtility.GetSceneBackgroundAssetBundlePath(location), location);
		return sprite;
	}

	/// <summary>
	/// Returns a preloaded background sprite rather than a CaptureManager entry. GetCaptureGarage
	/// does the same with "nbg_002_001".
	/// </summary>
	public Sprite GetCaptureHome()
	{
		return this.GetSceneBackgroundSprite("nbg_001_001");
	}
	
	public Sprite GetCaptureGacha()
	{
		return CaptureManager.Instance.GetCapture("gacha");
		
	}
	
	public Sprite GetCaptureGarage2()
	{
		return CaptureManager.Instance.GetCapture("garage2");
	}

	public Sprite GetCaptureGarage()
	{
		return this.GetSceneBackgroundSprite("nbg_002_001");
	}
	
	/// <summary>
	/// Toggles the scene and the marker rig together, so charaMarker must exist whenever
	/// loadedScene does.
	/// </summary>
	public void Show(bool flag)
	{
		if (this.loadedScene != null)
		{
			loadedScene.gameObject.SetActive(flag);
			this.charaMarker.gameObject.SetActive(flag);
		}

	}
	/// <summary>
	/// Toggles each character's parent, which is the marker transform SetupCharacters attached it
	/// to. When showing, it replays the standby pose for that slot and reapplies the shadow shader.
	/// </summary>
	public void ShowCharacters(bool flag)
	{
		if (this.loadedScene != null)
		{
			var standInfoList = this.homeInfo.standInfoList;
			foreach (int i in this.loadedCharacterList.Keys)
			{
				loadedCharacterList[i].transform.parent.gameObject.SetActive(flag);
				if (flag == true)
				{
					this.loadedCharacterList[i].PlayStandbyHome(standInfoList[i], false);
					this.AdjustShadowShader(this.loadedCharacterList[i]);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the background with the marker rig, and therefore the characters, hidden.
	/// </summary>
	public void ShowWeaponUpgradeBackground()
	{
		if (this.loadedScene != null)
		{
			loadedScene.gameObject.SetActive(true);
			this.charaMarker.gameObject.SetActive(false);
		}
	}
	
	public bool IsExistCache()
	{
		return this.loadedScene != null;
	}

	/// <summary>
	/// For example, assetName "home_001_0" gives "Assets/AssetBundle/Scenes/home_001_0_data.asset".
	/// </summary>
	public string GetInfoPath()
	{
		string ret = string.Format("Assets/AssetBundle/Scenes/{0}_data.asset", this.assetName);
		return ret;
	}

	/// <summary>
	/// Returns null when no scene named assetName is loaded or when it has no root objects.
	/// </summary>
	private GameObject GetBackground3D()
	{
		this.backgroundScene = SceneManager.GetSceneByName(this.assetName);
		if (this.backgroundScene.IsValid())
		{
			GameObject[] gameObjects = backgroundScene.GetRootGameObjects();
			if (gameObjects.Length > 0)
			{
				return gameObjects[0];
			}
		}

		return null;
	}

	public void Init()
	{
		this.assetName = this.homeAssetName;

		// Returning here after the reset means a cached scene is reused without loading the bundle
		// or preloading characters again.
		if (this.loadedScene != null) return;

		this.assetBundlePath = Jalsato.Service.Noraneco.Map.Stage.GetAssetBundlePath(this.assetName, true);
		AssetLoader.LoadAsset( this.assetBundlePath, null, AssetLoader.AssetType.None, 0 );
		// Queues the deck's character and weapon bundles right after the home bundle so
		// SetupCharacters can use them later.
		this.PreloadAsset();
	}

		
	public void Load()
	{
		if (this.loadedScene == null)
		{
			// The returned id is what IsFinishLoadingScene polls.
			this.loadingSceneId = SingletonMonoBehaviour<AssetLoader>.Instance.LoadScene(this.assetName);
		}
	}

	public bool IsFinishLoadingScene()
	{
		// True once the loader no longer reports the recorded id as loading. This includes the
		// initial -1 if Load never started a load.
		return !SingletonMonoBehaviour<AssetLoader>.Instance.IsLoadingScene(this.loadingSceneId);
	}

	public void SetCache()
	{
		// Call only after loading finishes. Otherwise GetBackground3D yields null and the cache
		// stays empty.
		this.loadedScene = GetBackground3D();
	}

	public void Unload()
	{
		AssetLoader.SceneDestroy(this.assetName);
		// Clearing the cache lets the next Init and Load calls go through their loading paths
		// again.
		this.loadedScene = null;
	}

	public void ResetCharacters()
	{
		this.charaMarker.marker1.Clear();
		this.charaMarker.marker2.Clear();
		this.charaMarker.marker3.Clear();
	}

	/// <summary>
	/// True turns off antialiasing and FxPro on the character camera, and false turns them back on.
	/// A missing marker, camera or component is skipped.
	/// </summary>
	public void SetSaveEnergyMode(bool flag)
	{
		if (this.charaMarker != null)
		{
			var cam = this.charaMarker.characterCamera;
			if (cam != null)
			{
				var aa = cam.gameObject.GetComponent<Antialiasing>();
				if (aa != null)
				{
					aa.enabled = !flag;
				}

				var fxpro = cam.gameObject.GetComponent<FxPro>();
				if (fxpro != null)
				{
					fxpro.enabled = !flag;
				}
			}
		}
		
	}

	/// <summary>
	/// The marker is created only once. The camera, marker layout and effects are applied only when
	/// the home root carries a HomeData. Without one, homeInfo keeps its previous value.
	/// </summary>
	public void SetupMarker()
	{
		if (this.charaMarker == null)
		{
			var markerPrefab = Resources.Load<CharacterPlacementMarker>("Prefabs/UI/CharacterPlacementMarker");
			this.charaMarker = GameObject.Instantiate(markerPrefab);
			this.charaMarker.name = markerPrefab.name;
		}

		if (this.homeRoot == null)
		{
			this.homeRoot = GameObject.Find("Background3D/Home");
		}
		
		this.charaMarker.transform.SetParent(this.homeRoot.transform);
		this.charaMarker.transform.ResetLocalTransform();

		this.homeData = this.homeRoot.GetComponent<HomeData>();
		if (this.homeData != null)
		{
			this.homeInfo = this.homeData.homeInfo;
			
			this.charaMarker.transform.SetParent(this.homeRoot.transform);
			this.charaMarker.transform.ResetLocalTransform();
			
			// These are local values relative to the marker rig, which was just reset under the
			// home root.
			this.charaMarker.characterCamera.fieldOfView = this.homeInfo.camera.fieldOfView;
			this.charaMarker.characterCamera.transform.localPosition = this.homeInfo.camera.position;
			this.charaMarker.characterCamera.transform.localRotation = this.homeInfo.camera.rotation;
			this.charaMarker.characterCamera.transform.localScale = this.homeInfo.camera.scale;

			// markerList must hold at least three entries, one per marker.
			this.charaMarker.marker1.transform.localPosition = this.homeInfo.markerList[0].position;
			this.charaMarker.marker1.transform.localScale = this.homeInfo.markerList[0].scale;
			this.charaMarker.marker1.transform.localRotation = this.homeInfo.markerList[0].rotation;
			
			this.charaMarker.marker2.transform.localPosition = this.homeInfo.markerList[1].position;
			this.charaMarker.marker2.transform.localScale = this.homeInfo.markerList[1].scale;
			this.charaMarker.marker2.transform.localRotation = this.homeInfo.markerList[1].rotation;
			
			this.charaMarker.marker3.transform.localPosition = this.homeInfo.markerList[2].position;
			this.charaMarker.marker3.transform.localScale = this.homeInfo.markerList[2].scale;
			this.charaMarker.marker3.transform.localRotation = this.homeInfo.markerList[2].rotation;

			//Antialiasingスクリプト追加
			var cam = this.charaMarker.characterCamera;
			// A component is added only when it is missing, so repeated SetupMarker calls reuse
			// and reconfigure the same one.
			var aa = cam.gameObject.GetComponent<Antialiasing>();
			if (aa == null)
			{
				aa = cam.gameObject.AddComponent<Antialiasing>();
			}
			aa.shaderFXAAPreset2 = Shader.Find("Hidden/FXAA Preset 2");
			aa.shaderFXAAPreset3 = Shader.Find("Hidden/FXAA Preset 3");
			aa.shaderFXAAII = Shader.Find("Hidden/FXAA II");
			aa.shaderFXAAIII = Shader.Find("Hidden/FXAA III (Console)");
			aa.nfaaShader = Shader.Find("Hidden/NFAA");
			aa.ssaaShader = Shader.Find("Hidden/SSAA");
			aa.dlaaShader = Shader.Find("Hidden/DLAA");
			// All shader slots are filled by name, and FXAA1PresetB is the mode actually selected.
			aa.mode = AAMode.FXAA1PresetB;

			//FxProスクリプト追加
			var hfs = this.homeInfo.fxproSettings;
			var fxpro = cam.gameObject.GetComponent<FxPro>();
			if (fxpro == null)
			{
				fxpro = cam.gameObject.AddComponent<FxPro>();
			}

			//bloom
			fxpro.BloomEnabled = hfs.BloomEnabled;
			fxpro.BloomParams = hfs.BloomParams;
			
			fxpro.LensDirtIntensity = hfs.LensDirtIntensity;
			fxpro.ChromaticAberration = hfs.ChromaticAberration;
			fxpro.ChromaticAberrationPrecise = hfs.ChromaticAberrationPrecise;
			fxpro.ChromaticAberrationOffset = hfs.ChromaticAberrationOffset;
			fxpro.SCurveIntensity = hfs.SCurveIntensity;
			fxpro.LensCurvatureEnabled = hfs.LensCurvatureEnabled;
			fxpro.FilmGrainIntensity = hfs.FilmGrainIntensity;
			fxpro.FilmGrainTiling = hfs.FilmGrainTiling;
			fxpro.VignettingIntensity = hfs.VignettingIntensity;

			fxpro.DOFEnabled = hfs.DOFEnabled;
			fxpro.BlurCOCTexture = hfs.BlurCOCTexture;
			fxpro.DOFParams = hfs.DOFParams;

			//Color effects
			fxpro.ColorEffectsEnabled = hfs.ColorEffectsEnabled;
			
			fxpro.CloseTint = hfs.CloseTint;
			fxpro.FarTint = hfs.FarTint;
			fxpro.CloseTintStrength = hfs.CloseTintStrength;
			fxpro.FarTintStrength = hfs.FarTintStrength;
			fxpro.DesaturateDarksStrength = hfs.DesaturateDarksStrength;
			fxpro.DesaturateFarObjsStrength = hfs.DesaturateFarObjsStrength;
			fxpro.FogTint = hfs.FogTint;
			fxpro.FogStrength = hfs.FogStrength;
			
			fxpro.HalfResolution = hfs.HalfResolution;

			// Runs after every parameter has been copied from homeInfo.fxproSettings, so Init sees
			// the final values.
			fxpro.Init(true);
			
			//省エネ
			this.SetSaveEnergyMode(Settings.SharedInstance().AllowedEnegySave() == true);
		}
	}
	
	/// <summary>
	/// Collects two bundle paths per non-null deck slot, the character model then its weapon, and
	/// loads them in one batch. For example, a full three-character deck gives six paths.
	/// </summary>
	public void PreloadAsset()
	{
		List<string> bundleUrlList = new List<string>();
		var charDeck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
		var charCount = charDeck.Count();
		for (int i = 0; i < charCount; i++)
		{
			var myObject = charDeck.GetCharacter(i);
			if(myObject==null) continue;
			
			var masterObject = myObject.masterObject;
			var assetData = Jalsato.Master.MasterWrapperBase<Asset, Asset.Element, int>.Get(masterObject.masterAssetId);
			var charAssetBundlePath = Jalsato.Service.Noraneco.Map.CharacterModel.GetAssetBundlePath(assetData.assetName);
			bundleUrlList.Add(charAssetBundlePath);
						
			var weaponAssetName = WeaponModel.GetWeaponAssetNameByWeaponId(myObject.weapon.masterWeapon.id);
			var weaponAssetBundlePath = WeaponModel.GetAssetBundlePath(weaponAssetName);
			bundleUrlList.Add(weaponAssetBundlePath);
		}
		AssetLoader.LoadAssets(bundleUrlList.ToArray(), AssetLoader.AssetType.None, false, 0);
	}

	/// <summary>
	/// Builds a new dictionary on each call. Only slots 0 to 2 are placed. Slots that are empty,
	/// have no asset data, or are past 2 are skipped and get no key.
	/// </summary>
	public void SetupCharacters()
	{
		var charDeck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
		
		this.loadedCharacterList = new Dictionary<int, UICharacter>();
		
		for (int i = 0; i < charDeck.Count(); i++)
		{
			var myObject = charDeck.GetCharacter(i);
			if(myObject==null) continue;

			var assetData = Jalsato.Master.MasterWrapperBase<Asset, Asset.Element, int>.Get(myObject.masterObject.masterAssetId);
			if (assetData != null)
			{
				if (i == 0)
				{
					// Destroys the character left on this marker from an earlier setup so that
					// only one remains.
					UICharacter prevCharacter = this.charaMarker.marker1.GetComponentInChildren<UICharacter>();
					if (prevCharacter != null)
					{
						GameObject.Destroy(prevCharacter.gameObject);
					}
					UICharacter uiChar = UICharacter.CreateForHome(assetData, myObject.weapon.masterWeapon.id);
					uiChar.transform.SetParent(this.charaMarker.marker1);
					uiChar.transform.ResetLocalTransform();
					this.loadedCharacterList.Add(i, uiChar);
				}
				else if (i == 1)
				{
					UICharacter prevCharacter = this.charaMarker.marker2.GetComponentInChildren<UICharacter>();
					if (prevCharacter != null)
					{
						GameObject.Destroy(prevCharacter.gameObject);
					}
					UICharacter uiChar = UICharacter.CreateForHome(assetData, myObject.weapon.masterWeapon.id);
					uiChar.transform.SetParent(this.charaMarker.marker2);
					uiChar.transform.ResetLocalTransform();
					this.loadedCharacterList.Add(i, uiChar);
				}
				else if (i == 2)
				{
					UICharacter prevCharacter = this.charaMarker.marker3.GetComponentInChildren<UICharacter>();
					if (prevCharacter != null)
					{
						GameObject.Destroy(prevCharacter.gameObject);
					}
					UICharacter uiChar = UICharacter.CreateForHome(assetData, myObject.weapon.masterWeapon.id);
					uiChar.transform.SetParent(this.charaMarker.marker3);
					uiChar.transform.ResetLocalTransform();
					this.loadedCharacterList.Add(i, uiChar);
				}
			}
		}
	}
	
	private void AdjustShadowShader(UICharacter uiChar)
	{
		// Expects the character's first child to contain "CharacterShadow/shadow". Characters with
		// no children are left as they are.
		if(uiChar.gameObject.transform.childCount == 0 ) return;
				
		GameObject shadow = uiChar.gameObject.transform.GetChild(0).Find("CharacterShadow/shadow").gameObject;
		SpriteRenderer spriteRenderer = shadow.GetComponent<SpriteRenderer>();
		// Accessing material gives this renderer its own material instance, so the shader change
		// does not touch the shared material.
		spriteRenderer.material.shader = Shader.Find("Noraneco/Sprites/Home-Shadow");
	}

	/// <summary>
	/// Every loaded slot index must also be a valid index into standInfoList.
	/// </summary>
	public void SetStandingPose()
	{
		var standInfoList = this.homeInfo.standInfoList;
		
		foreach (int i in this.loadedCharacterList.Keys)
		{
			loadedCharacterList[i].PlayStandbyHome(standInfoList[i], false);
			this.AdjustShadowShader(this.loadedCharacterList[i]);
		}
	}
}
}
