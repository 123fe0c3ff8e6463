/*
 * Plays a gacha draw result: sorts the drawn results into a character or a weapon run, preloads
 * their asset bundles behind a loading view, then hands the results to a GachaExec player.
 * OnFinishLotGacha or OnFinishLotGachaTicket is the entry point; it calls InitializeGachaResult,
 * which must run first because it fills currentResult and picks gachaExec and gachaUI, and then
 * starts the PreloadGachaAssets coroutine. The skip button and the OK button both end in OnEnd,
 * which shows a result list (several results) or a duplicate-item window (one character), then
 * exits. The exit path either returns to the gacha index with a fresh gacha info request, or, for
 * tickets, only calls back.
 */
using static Jalsato.Service.Noraneco.GameData.Gacha;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Jalsato.Service.Noraneco
{
	public class GachaExecutionController : NoranecoViewController
	{
		public int loopIndex;

		public GameObject gachaCharacterPlayer;

		public GameObject gachaWeaponPlayer;

		public GachaExec gachaExec;

		public GachaUIElement gachaUI;

		public GachaResult currentResult;

		/// <summary>
		/// Pose sprites keyed by character asset name, filled in PreloadGachaAssets after loading
		/// and emptied by ReleaseSpriteReference.
		/// </summary>
		public Dictionary<string, Sprite> characterSpriteList;

		public Dictionary<string, GameObject> weaponAssetList;

		/// <summary>
		/// Called on exit by both exit paths; only OnFinishLotGachaTicket assigns it here.
		/// </summary>
		public Action onFinishGacha;

		public CommonButtonWidget okButton;

		public CommonButtonWidget detailButton;

		public CanvasGroup buttonsCanvasGroup;

		/// <summary>
		/// Created on first use by SetupWorldCamera and reused; UIUtility.SetupCharaDetailCamera
		/// receives it by ref while a detail view is open.
		/// </summary>
		private Camera cameraUI;

		public SpriteRenderer weaponBgSpriteRenderer;

		public SpriteRenderer charaBgSpriteRenderer;

		/// <summary>
		/// Chooses the exit path in OnEnd: true means ExitTicketGachaExecution, false means the
		/// full return to the gacha index.
		/// </summary>
		private bool isGachaTicket;

		/// <summary>
		/// Bundle paths of the 2D pose and icon assets, kept so UnloadCharacter2DAssets can release
		/// exactly what PreloadCharacter2DAssets requested.
		/// </summary>
		private List<string> characterSpriteAssetNames;

		public int loopNum = 11;

		public void OnDestroy()
		{
			// Restores the home 3D scene that PreloadGachaAssets hid.
			Singleton<Home3DManager>.Instance.Show(true);
			Resources.UnloadUnusedAssets();
		}

		public List<string> PreloadCharacter2DAssets()
		{
			List<string> list = new List<string>();
			this.characterSpriteAssetNames = new List<string>();
			List<string> list2 = new List<string>();
			// Sorting happens before collection, so the returned names follow the same order as
			// characterList when GachaExec plays it.
			this.currentResult.SortCharacterList();
			for (int i = 0; i < this.currentResult.characterList.Count; i++)
			{
				Jalsato.Service.Noraneco.GameData.Gacha.Result result = this.currentResult.characterList[i];
				string assetName = Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(result.masterObject.masterAssetId).assetName;
				string uICharacterPoseAssetBundlePath = UIUtility.GetUICharacterPoseAssetBundlePath(assetName);
				string uICharacterIconAssetBundlePath = UIUtility.GetUICharacterIconAssetBundlePath(assetName);
				this.characterSpriteAssetNames.Add(uICharacterPoseAssetBundlePath);
				this.characterSpriteAssetNames.Add(uICharacterIconAssetBundlePath);
				list.Add(uICharacterPoseAssetBundlePath);
				list.Add(uICharacterIconAssetBundlePath);
				// The home voice bundle is requested only for the last character, and only when
				// voice is allowed and that asset has an entry in playVoiceList.
				if (i == this.currentResult.characterList.Count - 1 && Settings.SharedInstance().AllowedVoice() && Jalsato.Service.Noraneco.Map.AssetInfoMaster.SharedInstance().playVoiceList.ContainsKey(assetName))
				{
					list.Add(Jalsato.Service.Noraneco.Sound.SoundUtility.GetAssetBundleNameOfCharaHomeVoice(assetName));
				}
				// The same character drawn twice is added twice here; the ContainsKey check in
				// PreloadGachaAssets keeps one sprite per name.
				list2.Add(assetName);
			}
			// Starts empty; sprites are taken from the loaded bundles only once AssetLoader
			// reports all assets ready.
			this.characterSpriteList = new Dictionary<string, Sprite>();
			// Only starts loading; callers poll AssetLoader.allAssetsReady to know when the
			// bundles can be read.
			AssetLoader.LoadAssets(list.ToArray(), AssetLoader.AssetType.None, false, 0);
			return list2;
		}

		public void UnloadCharacter2DAssets()
		{
			AssetLoader.UnloadAssets(this.characterSpriteAssetNames.ToArray(), false);
		}

		public void PreloadCharacter3DAssets()
		{
			List<string> list = new List<string>();
			foreach (Jalsato.Service.Noraneco.GameData.Gacha.Result current in this.currentResult.characterList)
			{
				string assetName = Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(current.masterObject.masterAssetId).assetName;
				list.Add(Jalsato.Service.Noraneco.Map.CharacterModel.GetAssetBundlePath(assetName));
				// Unlike the 2D preload, a voice bundle is requested for every character, with no
				// voice setting check.
				list.Add(Jalsato.Service.Noraneco.Sound.SoundUtility.GetAssetBundleNameOfCharaHomeVoice(assetName));
			}
			AssetLoader.LoadAssets(list.ToArray(), AssetLoader.AssetType.None, false, 0);
		}

		public void PreloadWeaponAssets()
		{
			// Sorts before loading so the weapon order matches what InitForWeapon later plays.
			this.currentResult.SortWeaponList();
			List<string> list = new List<string>();
			List<string> list2 = new List<string>();
			foreach (Jalsato.Service.Noraneco.GameData.Gacha.Result current in this.currentResult.weaponList)
			{
				string assetName = current.masterWeapon.assetName;
				list.Add(UIUtility.GetUIWeaponAssetBundlePath(assetName));
				list.Add(Jalsato.Service.Noraneco.Map.WeaponModel.GetAssetBundlePath(assetName));
				list2.Add(assetName);
			}
			AssetLoader.LoadAssets(list.ToArray(), AssetLoader.AssetType.None, false, 0);
		}

		/// <summary>
		/// Coroutine that loads everything the run needs and initializes gachaExec, then calls
		/// onFinish. It waits three times: until every requested bundle is ready, until the loading
		/// view finishes its own animation after being set to 100, and until the background sprite
		/// callback has fired.
		/// </summary>
		public IEnumerator PreloadGachaAssets(Action onFinish = null)
		{
			bool loadedBgImage = false;
			string bgAssetName = "nbg_005_001";
			string bgBundleName = UIUtility.GetSceneBackgroundAssetBundlePath(bgAssetName);
			// The background loads asynchronously alongside the bundles; the loop at the end waits
			// on loadedBgImage before onFinish runs.
			AssetLoader.GetSprite(bgBundleName, bgAssetName, delegate(Sprite sp)
			{
				// Both the character and weapon backgrounds share the one sprite.
				this.charaBgSpriteRenderer.sprite = (this.weaponBgSpriteRenderer.sprite = sp);
				loadedBgImage = true;
			});
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			CommonLoadingController loader = Jalsato.Service.Common.UIManager.instance.AddView("commonLoading", null) as CommonLoadingController;
			loader.gameObject.SetActive(true);
			loader.Init(false);
			// The home 3D scene stays hidden for the whole run; OnDestroy and OnEnterGachaIndex
			// show it again.
			Singleton<Home3DManager>.Instance.Show(false);
			CommonFrameController commonFrame = Jalsato.Service.Common.UIManager.instance.AddView("commonFrame", null) as CommonFrameController;
			if (commonFrame != null)
			{
				commonFrame.gameObject.SetActive(false);
			}
			if (this.currentResult.gachaMode == GachaMode.Character)
			{
				List<string> rawAssetNames = this.PreloadCharacter2DAssets();
				this.PreloadCharacter3DAssets();
				SingletonMonoBehaviour<AssetLoader>.Instance.StartMeasureLoadingProgress();
				loader.gameObject.SetActive(true);
				// Feeds the measured progress into the loading view each frame until every bundle
				// requested above reports ready.
				while (!AssetLoader.allAssetsReady)
				{
					loader.Set(SingletonMonoBehaviour<AssetLoader>.Instance.GetMeasureLoadingProgress());
					yield return null;
				}
				// Forces the bar to full, then waits for the loading view to report that it has
				// finished before revealing the gacha.
				loader.Set(100);
				do
				{
					yield return null;
				}
				while (!loader.IsFinish());
				foreach (string current in rawAssetNames)
				{
					if (!this.characterSpriteList.ContainsKey(current))
					{
						// The sprite name inside the pose bundle is built from the asset name,
						// e.g. asset "abc" reads sprite "charaPose_abc" from that asset's pose
						// bundle path.
						Sprite loadedSprite = AssetLoader.GetLoadedSprite(UIUtility.GetUICharacterPoseAssetBundlePath(current), string.Format("charaPose_{0}", current));
						this.characterSpriteList.Add(current, loadedSprite);
					}
				}
				loader.gameObject.SetActive(false);
				this.gachaExec.InitForCharacter(this.currentResult, this.characterSpriteList);
				// Runs after InitForCharacter has received the sprite dictionary, so the sprites
				// are taken before their 2D bundles are released.
				this.UnloadCharacter2DAssets();
			}
			else
			{
				this.PreloadWeaponAssets();
				SingletonMonoBehaviour<AssetLoader>.Instance.StartMeasureLoadingProgress();
				loader.gameObject.SetActive(true);
				while (!AssetLoader.allAssetsReady)
				{
					loader.Set(SingletonMonoBehaviour<AssetLoader>.Instance.GetMeasureLoadingProgress());
					yield return null;
				}
				loader.Set(100);
				do
				{
					yield return null;
				}
				while (!loader.IsFinish());
				loader.gameObject.SetActive(false);
				this.gachaExec.InitForWeapon(this.currentResult);
			}
			// A load can finish before the background callback fires, so onFinish waits for it
			// too.
			while (!loadedBgImage)
			{
				yield return null;
			}
			if (onFinish != null)
			{
				onFinish();
			}
			yield break;
		}

		private void ShowGachaResultList(Action onFinish)
		{
			// Counts the results of the active mode; more than one shows the full result list,
			// exactly one goes to the duplicate check.
			int num = (this.currentResult.gachaMode == GachaMode.Character) ? this.currentResult.characterList.Count : this.currentResult.weaponList.Count;
			if (num > 1)
			{
				CameraFade.FadeToBlack(0.5f, 0f, delegate
				{
					GachaResultController gachaResultController = Jalsato.Service.Common.UIManager.instance.AddView("gachaResult", null) as GachaResultController;
					// A fixed sorting order is set on the result canvas so it draws over the gacha
					// scene.
					gachaResultController.gameObject.GetComponent<Canvas>().sortingOrder = 9011;
					gachaResultController.Init(this.gachaExec, this.currentResult, delegate
					{
						onFinish();
					});
					gachaResultController.gameObject.SetActive(true);
					// The fade back in starts only after the result view has been added and
					// activated behind the black screen.
					CameraFade.FadeFromBlack(0.5f, 0f, delegate
					{
					});
				});
			}
			else
			{
				this.ShowGachaOverlapWindow(onFinish);
			}
		}

		private void ShowGachaOverlapWindow(Action onFinish)
		{
			// Only a character that is not new counts as a duplicate; weapons and new characters
			// skip the window and continue at once.
			if (this.currentResult.gachaMode == GachaMode.Character && !this.currentResult.characterList[0].isNew)
			{
				int rarity = this.currentResult.characterList[0].masterObject.rarity;
				// The item shown depends only on the duplicate's rarity; the window is given a
				// count of 1 and continues with onFinish when it is done.
				int limitBreakMasterItemIdByCharacterRarity = Jalsato.Service.Noraneco.Master.MasterExchange.GetLimitBreakMasterItemIdByCharacterRarity(rarity);
				ModalWindowSController modalWindowSController = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
				modalWindowSController.SetGachaOverlapMode(limitBreakMasterItemIdByCharacterRarity, 1, onFinish);
			}
			else
			{
				onFinish();
			}
		}

		private void ExitGachaExecution()
		{
			CameraFade.FadeToBlack(0.25f, 0f, delegate
			{
				// The exit coroutine runs on the scene manager rather than this controller because
				// it removes this view partway through.
				SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(GachaExecutionController.OnExitGachaExecution(delegate
				{
					if (this.onFinishGacha != null)
					{
						this.onFinishGacha();
					}
					// Releases sprite references only after onFinishGacha has run.
					this.ReleaseSpriteReference();
					SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				}));
			});
		}

		private void ExitTicketGachaExecution()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(GachaExecutionController.OnExitTicketGachaExecution(delegate
			{
				if (this.onFinishGacha != null)
				{
					this.onFinishGacha();
				}
				this.ReleaseSpriteReference();
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			}));
		}

		private static IEnumerator OnExitGachaExecution(Action onFinish)
		{
			// Removes this view and any result list before asking the server for gacha info; the
			// coroutine waits until the request callback sets finished.
			Jalsato.Service.Common.UIManager.instance.RemoveView("gachaExecution", null);
			GachaResultController gachaResult = Jalsato.Service.Common.UIManager.instance.GetView("gachaResult", null) as GachaResultController;
			if (gachaResult != null)
			{
				Jalsato.Service.Common.UIManager.instance.RemoveView(gachaResult);
			}
			bool finished = false;
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			GameDataManager.Instance.gacha.RequestGachaInfo(delegate
			{
				finished = true;
			});
			while (!finished)
			{
				yield return null;
			}
			// The tutorial branch pauses UI events, advances tutorial progress and preloads them
			// before the index is rebuilt, and turns events back on only after the fade-in has
			// started.
			if (Singleton<TutorialManager>.Instance.IsTutorialGacha())
			{
				// Clears loaded assets, then yields one frame before loading the index.
				AssetLoader.Clear(AssetLoader.AssetType.None);
				yield return null;
				SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				yield return SingletonMonoBehaviour<UIEventManager>.Instance.Preload();
				yield return GachaExecutionController.OnEnterGachaIndex(onFinish);
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
				CameraFade.FadeFromBlack(0.25f, 0f, null);
				SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = true;
			}
			else
			{
				AssetLoader.Clear(AssetLoader.AssetType.None);
				yield return null;
				yield return GachaExecutionController.OnEnterGachaIndex(onFinish);
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
				CameraFade.FadeFromBlack(0.25f, 0f, null);
			}
			yield break;
		}

		/// <summary>
		/// Ticket runs skip the server refresh and index rebuild, so this only invokes the
		/// callback.
		/// </summary>
		private static IEnumerator OnExitTicketGachaExecution(Action onFinish)
		{
			if (onFinish != null)
			{
				onFinish();
			}
			yield break;
		}

		private static IEnumerator OnEnterGachaIndex(Action onFinish)
		{
			GachaIndexController gachaIndex = Jalsato.Service.Common.UIManager.instance.AddView("gachaIndex", null) as GachaIndexController;
			if (gachaIndex != null)
			{
				// Waits for the index view to preload its current gacha before refreshing and
				// showing it.
				yield return gachaIndex.Preload(gachaIndex.currentMasterGachaId);
				gachaIndex.Refresh(false);
				gachaIndex.gameObject.SetActive(true);
			}
			CommonFrameController commonFrame = Jalsato.Service.Common.UIManager.instance.AddView("commonFrame", null) as CommonFrameController;
			if (commonFrame != null)
			{
				commonFrame.gameObject.SetActive(true);
				commonFrame.FadeIn();
			}
			GachaScene gachaScene = SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene as GachaScene;
			if (gachaScene != null)
			{
				gachaScene.SetupWorldCamera();
			}
			Singleton<Home3DManager>.Instance.Show(true);
			if (onFinish != null)
			{
				onFinish();
			}
			yield break;
		}

		/// <summary>
		/// Sets gachaMode from the results, one at a time: a result with no masterObject counts as
		/// a weapon, any other as a character, so in a mixed list the last result decides the mode.
		/// The onFinish parameter is not read here.
		/// </summary>
		private void InitializeGachaResult(List<Jalsato.Service.Noraneco.GameData.Gacha.Result> resultList, Action onFinish = null)
		{
			this.currentResult = new GachaResult();
			this.currentResult.characterList = new List<Jalsato.Service.Noraneco.GameData.Gacha.Result>();
			this.currentResult.weaponList = new List<Jalsato.Service.Noraneco.GameData.Gacha.Result>();
			foreach (Jalsato.Service.Noraneco.GameData.Gacha.Result current in resultList)
			{
				if (current.masterObject == null)
				{
					this.currentResult.gachaMode = GachaMode.Weapon;
					this.currentResult.weaponList.Add(current);
				}
				else
				{
					this.currentResult.gachaMode = GachaMode.Character;
					this.currentResult.characterList.Add(current);
				}
			}
			if (this.currentResult.gachaMode == GachaMode.Character)
			{
				this.gachaCharacterPlayer.gameObject.SetActive(true);
				this.gachaWeaponPlayer.gameObject.SetActive(false);
				this.gachaExec = this.gachaCharacterPlayer.GetComponentInChildren<GachaExec>();
				this.gachaUI = this.gachaCharacterPlayer.GetComponentInChildren<GachaUIElement>();
				// loopNum is one less than the result count, e.g. ten characters give 9 and one
				// character gives 0; the skip logic treats values above 1 as a multi-result run.
				this.gachaExec.loopNum = this.currentResult.characterList.Count - 1;
			}
			else
			{
				this.gachaCharacterPlayer.gameObject.SetActive(false);
				this.gachaWeaponPlayer.gameObject.SetActive(true);
				this.gachaExec = this.gachaWeaponPlayer.GetComponentInChildren<GachaExec>();
				this.gachaUI = this.gachaWeaponPlayer.GetComponentInChildren<GachaUIElement>();
				this.gachaExec.loopNum = this.currentResult.weaponList.Count - 1;
			}
			this.gachaExec.currentState = GachaExecState.OnStart;
			this.gachaExec.gachaUI = this.gachaUI;
			// The skip button is shown but left non-interactive here, and the OK and detail
			// buttons start hidden.
			this.gachaUI.skipButton.gameObject.SetActive(true);
			this.SwitchButtons(false);
			this.gachaUI.skipButton.interactable = false;
			this.gachaUI.skipButton.EnableDoubleClicks();
			this.gachaUI.skipButton.onUpAction = delegate
			{
				switch (this.gachaExec.currentState)
				{
				case GachaExecState.OnInitialize:
					break;
				// Skipping before or during the performance jumps to the end; a multi-result run
				// also ends at once, while a single result stays on its reveal.
				case GachaExecState.OnStart:
					this.gachaExec.SkipToEnd();
					if (this.gachaExec.loopNum > 1)
					{
						this.OnEnd();
					}
					break;
				case GachaExecState.OnPerformance:
					this.gachaExec.SkipToEnd();
					if (this.gachaExec.loopNum > 1)
					{
						this.OnEnd();
					}
					break;
				// During the reveal, a run that is not on its last loop skips ahead. For a run
				// with loopNum of 1 or less that GachaExec says should finish, the OK and detail
				// buttons appear and the state waits for the player.
				case GachaExecState.OnAppearance:
					if (!this.gachaExec.isLastLoop())
					{
						this.gachaExec.SkipToEnd();
					}
					if (this.gachaExec.loopNum > 1)
					{
						this.OnEnd();
					}
					if (this.gachaExec.ShouldFinish() && this.gachaExec.loopNum <= 1)
					{
						this.SwitchButtons(true);
						this.gachaExec.currentState = GachaExecState.OnWaitForEnd;
					}
					break;
				case GachaExecState.OnWaitForEnd:
					break;
				case GachaExecState.OnEnd:
					this.OnEnd();
					break;
				default:
					return;
				}
			}
			;
		}

		/// <summary>
		/// Stops all sound effects before the results are shown, so playback from the performance
		/// does not carry over into the result views.
		/// </summary>
		private void OnEnd()
		{
			NoranecoSoundEngine.GetInstance().StopAll(Jalsato.Service.Noraneco.Sound.SoundParameter.Category.SE, false);
			if (this.isGachaTicket)
			{
				this.ShowGachaResultList(new Action(this.ExitTicketGachaExecution));
			}
			else
			{
				this.ShowGachaResultList(new Action(this.ExitGachaExecution));
			}
		}

		public void OnFinishLotGacha(List<Jalsato.Service.Noraneco.GameData.Gacha.Result> resultList, Action onStart)
		{
			this.isGachaTicket = false;
			this.InitializeGachaResult(resultList, null);
			// Runs as a coroutine on this controller; onStart is called only after assets and the
			// background are ready.
			base.StartCoroutine(this.PreloadGachaAssets(onStart));
		}

		public void OnFinishLotGachaTicket(List<Jalsato.Service.Noraneco.GameData.Gacha.Result> resultList, Action onStart, Action onFinish)
		{
			this.isGachaTicket = true;
			this.onFinishGacha = onFinish;
			// onFinish is stored as onFinishGacha, which ExitTicketGachaExecution invokes.
			this.InitializeGachaResult(resultList, onFinish);
			base.StartCoroutine(this.PreloadGachaAssets(onStart));
		}

		private void SwitchButtons(bool flag)
		{
			// Alpha, raycast blocking and interactivity change together, so the hidden buttons
			// can't be clicked.
			this.buttonsCanvasGroup.alpha = (flag ? 1f : 0f);
			this.buttonsCanvasGroup.blocksRaycasts = flag;
			this.buttonsCanvasGroup.interactable = flag;
			if (flag)
			{
				// Handlers are reassigned on every show; hiding leaves the old handlers in place
				// behind the non-interactive group.
				this.okButton.button.onUpAction = delegate
				{
					this.gachaExec.currentState = GachaExecState.OnEnd;
					this.OnEnd();
				};
				this.detailButton.button.onUpAction = delegate
				{
					if (this.currentResult.gachaMode == GachaMode.Character)
					{
						// Details always show the first result of the list, which is the only
						// result when these buttons are shown from the skip logic.
						this.ShowCharaDetail(this.currentResult.characterList[0].masterObject.id);
					}
					else if (this.currentResult.gachaMode == GachaMode.Weapon)
					{
						this.ShowWeaponDetail(this.currentResult.weaponList[0].masterWeapon.id);
					}
				};
			}
		}

		public void SetupWorldCamera()
		{
			if (this.cameraUI == null)
			{
				GameObject gameObject = new GameObject("CameraUI");
				this.cameraUI = gameObject.AddComponent<Camera>();
			}
			// The UI camera is turned off after a detail view closes, and the scene manager's
			// temporary background is hidden.
			this.cameraUI.gameObject.SetActive(false);
			SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().gameObject.SetActive(false);
		}

		public void ShowCharaDetail(int masterObjectId)
		{
			// The first callback switches to detail mode: it shows the common frame, sets up the
			// detail camera and hides the gacha cameras. The second reverses each step when the
			// detail closes.
			UIUtility.ShowRewardCharaDetail(masterObjectId, delegate
			{
				CommonFrameController commonFrameController = (CommonFrameController)Jalsato.Service.Common.UIManager.instance.GetView("commonFrame", null);
				commonFrameController.gameObject.SetActive(true);
				commonFrameController.SetCharaDetailMode();
				UIUtility.SetupCharaDetailCamera(ref this.cameraUI);
				this.ShowAll(false);
			}, delegate
			{
				CommonFrameController commonFrameController = (CommonFrameController)Jalsato.Service.Common.UIManager.instance.GetView("commonFrame", null);
				commonFrameController.gameObject.SetActive(false);
				commonFrameController.SetGachaMode();
				this.SetupWorldCamera();
				this.ShowAll(true);
			});
		}

		public void ShowWeaponDetail(int masterWeaponId)
		{
			// Same open and close steps as ShowCharaDetail, but through the weapon detail view;
			// the two 1 arguments are passed as they stand.
			UIUtility.ShowWeaponDetail(masterWeaponId, 1, 1, delegate
			{
				CommonFrameController commonFrameController = (CommonFrameController)Jalsato.Service.Common.UIManager.instance.GetView("commonFrame", null);
				commonFrameController.gameObject.SetActive(true);
				commonFrameController.SetCharaDetailMode();
				UIUtility.SetupCharaDetailCamera(ref this.cameraUI);
				this.ShowAll(false);
			}, delegate
			{
				CommonFrameController commonFrameController = (CommonFrameController)Jalsato.Service.Common.UIManager.instance.GetView("commonFrame", null);
				commonFrameController.gameObject.SetActive(false);
				commonFrameController.SetGachaMode();
				this.SetupWorldCamera();
				this.ShowAll(true);
			});
		}

		private void ShowAll(bool flag)
		{
			this.gachaExec.gacha3DCamera.gameObject.SetActive(flag);
			this.gachaExec.gachaCamera.gameObject.SetActive(flag);
			// Buttons follow the cameras only for single-result runs (loopNum of 1 or less),
			// matching when the skip logic shows them.
			if (this.gachaExec.loopNum <= 1)
			{
				this.SwitchButtons(flag);
			}
		}

		private void ReleaseSpriteReference()
		{
			if (this.characterSpriteList != null)
			{
				// Empties the sprite dictionary before collection, so Resources.UnloadUnusedAssets
				// no longer finds these sprites held by this controller.
				this.characterSpriteList.Clear();
			}
			GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}
}
