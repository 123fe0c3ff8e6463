/*
 * Shows the guild home 3D background scene, places characters on markers inside it and captures a
 * screenshot of it. Setup runs in stages: Init starts the asset bundle load. Load requests the
 * scene, and IsFinishLoadingScene is polled until it is done. SetCache then keeps the scene's
 * first root object, SetupMarker builds the marker rig and character camera from the scene's
 * HomeData, and SetupCharacters fills loadedCharacterList. Show, ShowCharacters and
 * SetStandingPose work on that shared state, while OnExit and Unload release it.
 */
namespace Jalsato.Service.Noraneco
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.SceneManagement;

	using UnityStandardAssets.ImageEffects;

	public class GuildHome3DManager : Singleton<GuildHome3DManager>
	{
		/// <summary>
		/// Init copies this into assetName, so every load starts from this scene name.
		/// </summary>
		public readonly string homeAssetName = "guild_001_0";

		/// <summary>
		/// Drives the scene lookup, the bundle path, GetInfoPath and SceneDestroy.
		/// </summary>
		public string assetName = "guild_001_0";

		public string assetBundlePath;

		public GameObject loadedScene;

		public CharacterPlacementMarker charaMarker;

		public HomeInfo homeInfo;

		public HomeData homeData;

		GameObject homeRoot;

		Camera refCamera;

		public List<KeyValuePair<string, Transform>> transformList;

		/// <summary>
		/// Stays -1 until Load issues a scene request, and keeps the last request id afterwards.
		/// </summary>
		private int loadingSceneId = -1;

		/// <summary>
		/// Pairs of display name and character, in marker order. SetupCharacters creates the list
		/// lazily, so it is null until that first call.
		/// </summary>
		public List<KeyValuePair<string, UICharacter>> loadedCharacterList;


		public Camera GetCamera() { 
		return refCamera;
		}

		/// <summary>
		/// Grabs the camera again from homeRoot, so SetupMarker must have found homeRoot first.
		/// </summary>
		public void Capture()
		{
			refCamera = homeRoot.GetComponentInChildren<Camera>();
			// Uses 30% of the screen, rounded up, then rounded down to a multiple of 4; e.g. a
			// height of 1334 gives 400.2, then 401, then 400.
			int width = Mathf.CeilToInt(Screen.width * 0.3f) >> 2 << 2;
			int height = Mathf.CeilToInt(Screen.height * 0.3f) >> 2 << 2;
			Sprite sprite = CaptureManager.Instance.Capture(refCamera, width, height, 2, 16);
			CaptureManager.Instance.AddCapture("guildHome", sprite);
			// After the capture, the camera goes back to the pose and field of view stored in
			// HomeInfo.
			if (homeInfo != null)
			{
				refCamera.transform.position = homeInfo.camera.position;
				refCamera.transform.rotation = homeInfo.camera.rotation;
				refCamera.fieldOfView = homeInfo.camera.fieldOfView;
			}
		}

		public Sprite GetCaptureHome()
		{
			return CaptureManager.Instance.GetCapture("guildHome");
		}

		public void Show(bool flag)
		{
			if (loadedScene != null)
			{
				loadedScene.gameObject.SetActive(flag);
				// Assumes charaMarker exists whenever a scene is cached.
				this.charaMarker.gameObject.SetActive(flag);
			}
		}

		public void ShowCharacters(bool flag)
		{
			if (loadedScene != null)
			{
				HomeInfo.StandLocation[] standInfoList = homeInfo != null ? homeInfo.standInfoList : null;
				// With stand locations, only as many characters as there are locations are
				// touched; without HomeInfo, every loaded character is.
				int max = standInfoList != null ? standInfoList.Length : loadedCharacterList.Count;

				for (var i = 0; i < loadedCharacterList.Count; ++i)
				{
					if (i < max)
					{
						// Toggles the marker that holds the character, not the character object
						// itself.
						loadedCharacterList[i].Value.transform.parent.gameObject.SetActive(flag);
						if (flag)
						{
							if (standInfoList != null)
							{
								loadedCharacterList[i].Value.PlayIdle(false);
							}
							// Runs each time characters are shown, so the shadow shader is applied
							// again after every reactivation.
							AdjustShadowShader(loadedCharacterList[i].Value);
						}
					}
				}
			}
		}

		public void ShowWeaponUpgradeBackground()
		{
			if (this.loadedScene != null)
			{
				this.loadedScene.gameObject.SetActive(true);
				// Shows the background alone, with the character marker hidden.
				this.charaMarker.gameObject.SetActive(false);
			}
		}

		public bool IsExistCache()
		{
			return (this.loadedScene != null);
		}

		public string GetInfoPath()
		{
			// E.g. "guild_001_0" gives "Assets/AssetBundle/Scenes/guild_001_0_data.asset".
			return string.Format("Assets/AssetBundle/Scenes/{0}_data.asset", assetName);
		}

		private GameObject GetBackground3D()
		{
			// Returns null while the scene is not loaded or has no root objects.
			Scene scene = SceneManager.GetSceneByName(assetName);

			if (scene.IsValid())
			{
				GameObject[] rootObjs = scene.GetRootGameObjects();
				if (rootObjs.Length > 0)
				{
					return rootObjs[0];
				}
			}
			return null;
		}

		public void Init()
		{
			assetName = homeAssetName;
			// A cached scene skips the bundle load entirely.
			if (loadedScene != null) return;

			assetBundlePath = Map.Stage.GetAssetBundlePath(assetName, true);
			AssetLoader.LoadAsset(assetBundlePath, null, AssetLoader.AssetType.None, 0);
		}

		public void Load()
		{
			if (loadedScene == null)
			{
				// While a scene is cached, no request is made and loadingSceneId keeps its
				// previous value.
				loadingSceneId = SingletonMonoBehaviour<AssetLoader>.Instance.LoadScene(assetName);
			}
		}

		public bool IsFinishLoadingScene()
		{
			return !SingletonMonoBehaviour<AssetLoader>.Instance.IsLoadingScene(loadingSceneId);
		}

		public void SetCache()
		{
			// Call this only after IsFinishLoadingScene is true; before that, GetBackground3D
			// returns null.
			loadedScene = GetBackground3D();
		}

		public void Unload()
		{
			// Characters are released before the scene is destroyed, because they are parented
			// into it.
			DestroyCache();
			AssetLoader.SceneDestroy(assetName);
			loadedScene = null;
		}

		public void ResetCharacters()
		{
			foreach (var marker in charaMarker.markers) marker.Clear();
		}

		public void SetupMarker()
		{
			// The marker rig is instantiated from Resources only once and then reused.
			if (this.charaMarker == null)
			{
				var prefab = Resources.Load<CharacterPlacementMarker>("Prefabs/UI/CharacterPlacementMarker");
				this.charaMarker = GameObject.Instantiate<CharacterPlacementMarker>(prefab);
				this.charaMarker.name = prefab.name;
			}
			if (homeRoot == null)
			{
				// Looked up once by a fixed hierarchy path, whatever assetName is, and cached
				// after that.
				homeRoot = GameObject.Find("Background3D/guild_001_0");
			}
			refCamera = homeRoot.GetComponentInChildren<Camera>();

			this.charaMarker.transform.SetParent(homeRoot.transform);
			this.charaMarker.transform.ResetLocalTransform();
			homeData = homeRoot.GetComponent<HomeData>();
			if (homeData != null)
			{
				this.homeInfo = homeData.homeInfo;

				this.charaMarker.transform.SetParent(homeRoot.transform);
				this.charaMarker.transform.ResetLocalTransform();

				this.charaMarker.characterCamera.fieldOfView = this.homeInfo.camera.fieldOfView;
				this.charaMarker.characterCamera.transform.localPosition = this.homeInfo.camera.position;
				this.charaMarker.characterCamera.transform.localRotation = this.homeInfo.camera.rotation;
				this.charaMarker.characterCamera.transform.localScale = this.homeInfo.camera.scale;

				// Markers beyond the length of HomeInfo.markerList keep their previous local pose.
				Transform[] trList = this.charaMarker.markers;
				for (int i = 0; i < trList.Length; ++i)
				{
					if (homeInfo.markerList.Length <= i)
					{
						break;
					}
					trList[i].localPosition = this.homeInfo.markerList[i].position;
					trList[i].localScale = this.homeInfo.markerList[i].scale;
					trList[i].localRotation = this.homeInfo.markerList[i].rotation;
				}
				var cam = charaMarker.characterCamera;
				// The Antialiasing and FxPro components are added once per camera; later calls
				// set up the same ones again.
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
				aa.mode = AAMode.FXAA1PresetB;
				var f = homeInfo.fxproSettings;
				var fx = cam.gameObject.GetComponent<FxPro>();
				if (fx == null)
				{
					fx = cam.gameObject.AddComponent<FxPro>();
				}
				fx.BloomEnabled = f.BloomEnabled;
				fx.BloomParams = f.BloomParams;
				fx.LensDirtIntensity = f.LensDirtIntensity;
				fx.ChromaticAberration = f.ChromaticAberration;
				fx.ChromaticAberrationPrecise = f.ChromaticAberrationPrecise;
				fx.ChromaticAberrationOffset = f.ChromaticAberrationOffset;
				fx.SCurveIntensity = f.SCurveIntensity;
				fx.LensCurvatureEnabled = f.LensCurvatureEnabled;
				fx.FilmGrainIntensity = f.FilmGrainIntensity;
				fx.FilmGrainTiling = f.FilmGrainTiling;
				fx.VignettingIntensity = f.VignettingIntensity;
				fx.DOFEnabled = f.DOFEnabled;
				fx.BlurCOCTexture = f.BlurCOCTexture;
				fx.DOFParams = f.DOFParams;
				fx.ColorEffectsEnabled = f.ColorEffectsEnabled;
				fx.CloseTint = f.CloseTint;
				fx.FarTint = f.FarTint;
				fx.CloseTintStrength = f.CloseTintStrength;
				fx.FarTintStrength = f.FarTintStrength;
				fx.DesaturateDarksStrength = f.DesaturateDarksStrength;
				fx.DesaturateFarObjsStrength = f.DesaturateFarObjsStrength;
				fx.FogTint = f.FogTint;
				fx.FogStrength = f.FogStrength;
				fx.HalfResolution = f.HalfResolution;
				fx.Init(true);

				// Must run after the components are ensured above, since SetSaveEnergyMode only
				// toggles components that already exist.
				SetSaveEnergyMode(Settings.SharedInstance().AllowedEnegySave());
			}
		}

		private void UnloadCharacters()
		{
			// Before SetupCharacters has run, there is nothing to release.
			if (loadedCharacterList == null) return;
			foreach (var chara in loadedCharacterList)
			{
				UICharacter value = chara.Value;
				if (value != null)
				{
					// Characters go back to the shared UICharacterCache rather than being
					// destroyed here.
					SingletonMonoBehaviour<UICharacterCache>.Instance.Release(value);
				}
			}
			loadedCharacterList.Clear();
		}

		private void DestroyCache()
		{
			UnloadCharacters();

			UICharacterCache cache = UICharacterCache.Instance;
			if (cache != null)
			{
				// Clears everything held in the cache, not just this home's characters.
				cache.DestroyAll();
			}
		}

		public void OnExit()
		{
			// Keeps the scene cached, so returning can skip loading.
			UnloadCharacters();
		}

		public void SetupCharacters(GameData.Guild guild)
		{
			if (loadedCharacterList == null)
			{
				loadedCharacterList = new List<KeyValuePair<string, UICharacter>>();
			}

			UnloadCharacters();
			// Without a real guild, only the current deck's first character is shown, on marker1,
			// and keyed by the player's name.
			if (guild == null || guild.id == 0)
			{
				GameData.ICharacterDeck deck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
				GameData.IMyCharacter leader = deck.GetCharacter(0);

				if (leader != null)
				{
					Master.Asset.Element cmmMasterAsset = Master.Asset.Get(leader.masterObject.masterAssetId);
					if (cmmMasterAsset != null)
					{
						UICharacter uiChara = charaMarker.marker1.GetComponentInChildren<UICharacter>();
						if (uiChara != null)
						{
							// Replaces any character left on marker1 from an earlier call.
							UnityEngine.Object.Destroy(uiChara.gameObject);
						}
						uiChara = UICharacter.CreateForHome(cmmMasterAsset, leader.weapon.masterWeapon.id);
						uiChara.transform.SetParent(charaMarker.marker1);
						charaMarker.marker1.gameObject.SetActive(true);
						uiChara.transform.ResetLocalTransform();
						loadedCharacterList.Add(new KeyValuePair<string, UICharacter>(GameDataManager.Instance.player.name, uiChara));
					}
				}
				return;
			}
			Transform[] markerList = charaMarker.markers;
			int max = markerList.Length;

			// Copies the members so that the reordering does not touch the guild's own list.
			List<GameData.Guild.Member> memberList = new List<GameData.Guild.Member>(guild.members);
			GameData.Guild.Member self = guild.GetMember(NoranecoMain.Instance.UserId);
			if (self != null)
			{
				memberList.Remove(self);
				// Moves the player to the front, so the player takes the first marker.
				memberList.Insert(0, self);
			}

			// Marker i gets member i, and extra markers are hidden; e.g. 3 members and 5 markers
			// leave markers 3 and 4 inactive.
			for (int i = 0; i < max; ++i)
			{
				if (memberList.Count <= i)
				{
					markerList[i].gameObject.SetActive(false);
					continue;
				}

				markerList[i].gameObject.SetActive(true);
				GameData.Guild.Member member = memberList[i];
				Master.Object.Element master = Master.Object.Get(member.masterObjectId);
				// Members whose object or asset master is missing leave an empty active marker and
				// get no list entry, so later entries shift down one index.
				if (master == null)
				{
					continue;
				}

				Master.Asset.Element masterasset = Master.Asset.Get(master.masterAssetId);
				if (masterasset != null)
				{
					UICharacter uiChara = UICharacter.CreateForHome(masterasset, member.masterWeaponId);
					uiChara.transform.SetParent(markerList[i]);
					uiChara.transform.ResetLocalTransform();
					loadedCharacterList.Add(new KeyValuePair<string, UICharacter>(member.name, uiChara));
				}
			}
		}


		/// <summary>キャラのシャドウにMixしたモノを付ける</summary>
		private void AdjustShadowShader(UICharacter uiChar)
		{
			// Characters without children are skipped; otherwise the shadow is expected at a fixed
			// path under the first child.
			if (uiChar.gameObject.transform.childCount == 0)
			{
				return;
			}
			GameObject shadow = uiChar.gameObject.transform.GetChild(0).Find("CharacterShadow/shadow").gameObject;
			// Renderer.material gives this renderer its own material instance, so only this shadow
			// is changed.
			shadow.GetComponent<SpriteRenderer>().material.shader = UnityEngine.Shader.Find("Noraneco/Sprites/Home-Shadow");
		}

		public void SetStandingPose()
		{
			if (homeInfo == null) return;

			HomeInfo.StandLocation[] standInfoList = homeInfo.standInfoList;


			// Plays idle only on the first N characters, where N is the number of stand locations;
			// the rest are left as they are.
			int max = standInfoList.Length;

			for (var i = 0; i < loadedCharacterList.Count; ++i)
			{
				if (i < max)
				{
					loadedCharacterList[i].Value.PlayIdle(false);
					AdjustShadowShader(loadedCharacterList[i].Value);
				}
			}
		}

		public void SetSaveEnergyMode(bool flag)
		{
			if (this.charaMarker != null)
			{
				Camera camera = charaMarker.characterCamera;
				if (camera != null)
				{
					Antialiasing aa = camera.gameObject.GetComponent<Antialiasing>();
					if (aa != null)
					{
						// Energy saving turns off both the antialiasing and the FxPro effects on
						// the character camera; components that are missing are skipped.
						aa.enabled = !flag;
					}
					// ポストプロセスなし
					FxPro fx = camera.gameObject.GetComponent<FxPro>();
					if (fx != null)
					{
						fx.enabled = !flag;
					}
				}
			}
		}
	}
}
