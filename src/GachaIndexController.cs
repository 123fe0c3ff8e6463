/*
 * Drives the gacha selection screen. It builds one GachaDataSet per gacha from the list
 * UIUtility.GetGachaInfoList returns for the server time, then shows the current gacha in a
 * five-slot banner carousel, a three-panel info row and a preview of a featured character or
 * weapon. currentGachaIndex is the shared state every view reads; Preload (a coroutine) or Init
 * chooses it, and Init must run before Refresh because it creates the banner and info clones and
 * wires the buttons. Swipes and arrows run StartSlide, whose completion callback moves the index
 * with wraparound and redraws everything through Refresh. Purchases go through OnUpAction into
 * TryToLotGacha, and ticket draws go through TryToLotGachaByTicket.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using static Jalsato.Service.Noraneco.GameData.Gacha;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.Master.Asset;
using static Jalsato.Service.Noraneco.Master.Gacha;
using static Jalsato.Service.Noraneco.Master.GachaItem;
using static Jalsato.Service.Noraneco.Master.GachaSpec;
using static Jalsato.Service.Noraneco.Master.Object;
using static Jalsato.Service.Noraneco.Master.Weapon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class GachaIndexController : NoranecoViewController
    {
        private const float SLIDE_MENU_DISTANCE = 410f;

        private const float SLIDE_INFO_DISTANCE = 970f;

        private const float SLIDE_ANIMATION_TIME_IN_SEC = 0.5f;

        private const float ALPHA_ANIMATION_TIME_IN_SEC = 0.2f;

        private const float ALPHA_ANIMATION_DELAY_IN_SEC = 0.1f;

        /// <summary>
        /// The banner carousel holds five slots, and slot 2 is its centre. InitGachaMenu creates
        /// five clones, and UpdateGachaMenu shows the current gacha in slot 2.
        /// </summary>
        private const int GACHA_BANNER_ITEM_NUM = 5;

        private const int CENTER_BANNER_INDEX = 2;

        private const float WEAPON_MODEL_ROTATE_TIME_IN_SECONDS = 20f;

        private const LeanTweenType SLIDE_ANIMATION_TYPE = LeanTweenType.easeOutQuad;

        /// <summary>
        /// Master gacha id treated as the tutorial gacha. FindTutorialGacha looks for it, and
        /// ValidateGachaData rejects its entries once the basic tutorial has ended. It is static
        /// and writable, so a change affects every instance.
        /// </summary>
        public static int TUTORIAL_GACHA_ID = 1;

        public GachaCharacterWidget characterWidget;

        public GachaFeatureInfoWidget featureInfoWidget;

        public GachaGachaInfoWidget gachaInfoWidget;

        public GachaMenuWidget gachaMenuWidget;

        public GachaTitleWidget titleWidget;

        /// <summary>
        /// Provides the wrapper transforms the 3D preview is parented under (charaWrapper for
        /// characters, weaponWrapper for weapons) and plays the change animations for both.
        /// </summary>
        public GachaIndex3DCharacter mock;

        /// <summary>
        /// Parent of the three info panels cloned in InitGachaInfo. StartSlide moves it
        /// horizontally, and the slide callbacks snap it back to infoBasePosition.
        /// </summary>
        public RectTransform gachaInfoRoot;

        /// <summary>
        /// Init maps a left swipe to the next gacha and a right swipe to the previous one.
        /// </summary>
        public UISwipe swipe;

        /// <summary>
        /// Parent of the current 3D preview. Each SetupCharacterModel or SetupWeaponModel call
        /// destroys it with its children and creates a new one, so at most one preview model hangs
        /// under it at a time.
        /// </summary>
        private GameObject root3D;

        /// <summary>
        /// Last created character preview. HideCharacterModel uses it to turn off its renderers in
        /// 2D mode.
        /// </summary>
        private UICharacter chara3D;

        private UIWeapon weapon3D;

        /// <summary>
        /// Resting anchored positions captured in Init. StartSlide tweens add their offset to
        /// these, and the slide-finish callbacks restore them.
        /// </summary>
        private Vector2 menuBasePosition;

        private Vector2 infoBasePosition;

        /// <summary>
        /// One entry per gacha, in the order GetGachaInfoList returns, rebuilt by LoadGachaData.
        /// All index arithmetic in this class wraps modulo its count.
        /// </summary>
        private List<GachaIndexController.GachaDataSet> gachaList = new List<GachaIndexController.GachaDataSet>();

        /// <summary>
        /// The five banner clones made by InitGachaMenu, left to right. Slot i shows gacha
        /// currentGachaIndex - 2 + i, wrapped.
        /// </summary>
        private List<UIGachaItem> gachaMenuItems = new List<UIGachaItem>();

        /// <summary>
        /// Index into gachaList of the shown gacha. -1 means none has been chosen yet, which Init
        /// uses to detect that Preload did not run.
        /// </summary>
        private int currentGachaIndex = -1;

        /// <summary>
        /// Seconds between automatic feature switches. Init replaces the default 10 with the master
        /// parameter gacha_feature_switch_time.
        /// </summary>
        private float featureSwitchInterval = 10f;

        /// <summary>
        /// Seconds since the last feature change. SwitchFeatureItem accumulates it, and
        /// UpdateFeatureInfo resets it.
        /// </summary>
        private float featureSwitchTimer;

        /// <summary>
        /// Whether character features show as a 3D model (true) or as a 2D pose image. The switch
        /// button toggles it. Weapon features ignore it and are always 3D.
        /// </summary>
        private bool is3DMode = true;

        /// <summary>
        /// Detail callbacks supplied by Init or InitForTicket. OpenDetail passes them the featured
        /// object or weapon id.
        /// </summary>
        private Action<int> onCharaDetail;

        private Action<int> onWeaponDetail;

        /// <summary>
        /// Tutorial overlay, added only when the tutorial gacha is active. TryToLotGacha removes it
        /// before sending the request.
        /// </summary>
        private TutorialFrameController tutorialFrame;

        /// <summary>
        /// TryToLotGachaByTicket sets this to true and TryToLotGacha sets it to false. While it is
        /// true, OnUpdate stops the automatic feature rotation.
        /// </summary>
        private bool isTicket;

        /// <summary>
        /// Three info panels showing the previous, current and next gacha, in that order.
        /// </summary>
        private List<GachaGachaInfoWidget> gachaInfoWidgetList;

        public int currentMasterGachaId
        {
            // Indexes gachaList with currentGachaIndex, so the value is valid only after Preload
            // or Init has chosen an index and gachaList is non-empty.
            get
            {
                return this.gachaList[this.currentGachaIndex].masterGachaId;
            }
        }

        /// <summary>
        /// Coroutine that runs before Init. It loads the gacha list and selects the gacha with
        /// masterGachaId, or index 0 when no gacha has that id. It then waits for the assets of
        /// that gacha's first feature. Because it leaves currentGachaIndex at 0 or above, Init
        /// afterwards skips its own loading.
        /// </summary>
        public IEnumerator Preload(int masterGachaId = -1)
        {
            this.LoadGachaData();
            int num = this.FindGachaIndex(masterGachaId);
            if (num < 0)
            {
                this.currentGachaIndex = 0;
            }
            else
            {
                this.currentGachaIndex = num;
            }
            // Hands on to the first-feature preload, which polls each frame until AssetLoader
            // reports its assets ready.
            yield return this.gachaList[this.currentGachaIndex].PreloadFirstFeatureAssets();
            yield break;
        }

        public void Init(int masterGachaId, Action<int> onCharaDetail, Action<int> onWeaponDetail)
        {
            // 10f is passed alongside the key as the fallback interval.
            this.featureSwitchInterval = MasterParameter.GetValue<float>("gacha_feature_switch_time", 10f);
            this.onCharaDetail = onCharaDetail;
            this.onWeaponDetail = onWeaponDetail;
            // These must be captured before any StartSlide call, because the tween callbacks add
            // offsets to them and the slide-finish callbacks reset the rows to them.
            this.menuBasePosition = this.gachaMenuWidget.banners.anchoredPosition;
            this.infoBasePosition = this.gachaInfoRoot.anchoredPosition;
            // currentGachaIndex is still -1 only if Preload did not run. In that case an unknown
            // id falls back to index 0, as in Preload.
            if (this.currentGachaIndex < 0)
            {
                this.LoadGachaData();
                int num = this.FindGachaIndex(masterGachaId);
                if (num >= 0)
                {
                    this.currentGachaIndex = num;
                }
                else
                {
                    this.currentGachaIndex = 0;
                }
            }
            // Queues feature assets for the shown gacha first, then for every other gacha. Nothing
            // here waits, so loads for later swipes are already requested.
            this.gachaList[this.currentGachaIndex].PreloadFeatureAssets();
            for (int i = 0; i < this.gachaList.Count; i++)
            {
                if (i != this.currentGachaIndex)
                {
                    this.gachaList[i].PreloadFeatureAssets();
                }
            }
            // Order matters. InitGachaMenu and InitGachaInfo create the clone lists that
            // UpdateGachaMenu, UpdateGachaInfo and the tutorial loop below read.
            // UpdateFeatureInfo(false) builds the first preview without the change animation.
            this.InitGachaMenu();
            this.InitGachaInfo();
            this.UpdateFeatureInfo(false);
            this.UpdateGachaTitle();
            // Flips the mode and labels the button with the mode it would switch to next: in 3D
            // mode it reads 2D, and in 2D mode it reads 3D. The preview is then rebuilt with
            // animation.
            this.characterWidget.switch2d3d.onUpAction = delegate
            {
                this.is3DMode = !this.is3DMode;
                this.characterWidget.switchValue.text = ((!this.is3DMode) ? "3D" : "2D");
                this.UpdateFeatureInfo(true);
            };
            // Back and next step through the current gacha's features with wraparound.
            // UpdateFeatureInfo also restarts the auto-switch countdown.
            this.featureInfoWidget.featureInfoBack.onUpAction = delegate
            {
                this.gachaList[this.currentGachaIndex].SetPrevFeature();
                this.UpdateFeatureInfo(true);
            };
            this.featureInfoWidget.featureInfoNext.onUpAction = delegate
            {
                this.gachaList[this.currentGachaIndex].SetNextFeature();
                this.UpdateFeatureInfo(true);
            };
            // Swipe directions other than Left and Right do nothing.
            this.swipe.SetOnSwipeAction(delegate(UISwipe.SwipeDirection dir)
            {
                if (dir == UISwipe.SwipeDirection.Left)
                {
                    this.SetNextGacha();
                }
                else if (dir == UISwipe.SwipeDirection.Right)
                {
                    this.SetPrevGacha();
                }
            });
            this.featureInfoWidget.openDetail.button.onUpAction = delegate
            {
                this.OpenDetail();
            };
            // During the tutorial gacha, the escape key stays disabled until the overlay's gacha
            // button is pressed. That button buys the tutorial gacha's single-draw spec through
            // OnUpAction, and every info panel is switched into tutorial mode.
            if (Singleton<TutorialManager>.Instance.IsTutorialGacha())
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
                this.tutorialFrame = (UIManager.instance.AddView("tutorialFrame") as TutorialFrameController);
                this.tutorialFrame.gachaButton.onUpAction = delegate
                {
                    this.OnUpAction(this.FindTutorialGacha());
                    SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
                };
                for (int j = 0; j < this.gachaInfoWidgetList.Count; j++)
                {
                    this.gachaInfoWidgetList[j].SetTutorialGachaMode();
                }
            }
        }

        /// <summary>
        /// Ticket entry point. It stores the detail callbacks, hides the gachaIndex child by
        /// setting its CanvasGroup alpha to 0, and hides the 3D preview. It neither loads gachaList
        /// nor sets currentGachaIndex.
        /// </summary>
        public void InitForTicket(int ticketMasterItemId, Action<int> onCharaDetail, Action<int> onWeaponDetail)
        {
            this.onCharaDetail = onCharaDetail;
            this.onWeaponDetail = onWeaponDetail;
            base.transform.FindChild("gachaIndex").GetComponent<CanvasGroup>().alpha = 0f;
            this.mock.gameObject.SetActive(false);
        }

        /// <summary>
        /// Linear search that returns the position of the first dataset with that master gacha id,
        /// or -1 when there is none.
        /// </summary>
        private int FindGachaIndex(int masterGachaId)
        {
            for (int i = 0; i < this.gachaList.Count; i++)
            {
                if (this.gachaList[i].masterGachaId == masterGachaId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A character feature takes precedence over a weapon feature. When both ids are 0, no
        /// callback runs.
        /// </summary>
        public void OpenDetail()
        {
            GachaIndexController.GachaDataSet gachaDataSet = this.gachaList[this.currentGachaIndex];
            GachaIndexController.FeatureInfo currentFeature = gachaDataSet.GetCurrentFeature();
            if (currentFeature.masterObjectId > 0)
            {
                this.onCharaDetail(currentFeature.masterObjectId);
            }
            else if (currentFeature.masterWeaponId > 0)
            {
                this.onWeaponDetail(currentFeature.masterWeaponId);
            }
        }

        /// <summary>
        /// Redraws every part from currentGachaIndex. playChangeAnime only affects the feature
        /// preview.
        /// </summary>
        public void Refresh(bool playChangeAnime)
        {
            this.UpdateGachaTitle();
            this.UpdateGachaMenu();
            this.UpdateGachaInfo();
            this.UpdateFeatureInfo(playChangeAnime);
        }

        /// <summary>
        /// Automatic feature rotation is paused while isTicket is true.
        /// </summary>
        protected override void OnUpdate()
        {
            if (!this.isTicket)
            {
                this.SwitchFeatureItem();
            }
        }

        /// <summary>
        /// Adds the frame time and moves to the next feature once the interval has passed. Example:
        /// with an interval of 10 at 60 frames per second, about 600 frames pass between switches.
        /// A gacha with zero or one feature returns at once without touching the timer.
        /// </summary>
        private void SwitchFeatureItem()
        {
            GachaIndexController.GachaDataSet gachaDataSet = this.gachaList[this.currentGachaIndex];
            if (gachaDataSet.features.Count <= 1)
            {
                return;
            }
            this.featureSwitchTimer += Time.deltaTime;
            if (this.featureSwitchTimer >= this.featureSwitchInterval)
            {
                gachaDataSet.SetNextFeature();
                this.UpdateFeatureInfo(true);
                // UpdateFeatureInfo has already zeroed the timer, so either way the next switch is
                // a full interval away.
                this.featureSwitchTimer = 0f;
            }
        }

        /// <summary>
        /// Replaces the preview with the character's model under the mock's character wrapper,
        /// holding the default weapon named in the object master. The change animation is requested
        /// inside the callback handed to UICharacter.Create, and only when playChangeAnime is true.
        /// </summary>
        private void SetupCharacterModel(Jalsato.Service.Noraneco.Master.Object.Element masterObject, int masterWeaponId, bool playChangeAnime)
        {
            // Destroying root3D also destroys the previous character or weapon model under it.
            if (this.root3D != null)
            {
                UnityEngine.Object.Destroy(this.root3D.gameObject);
            }
            this.root3D = new GameObject("root3D");
            this.root3D.transform.SetParent(this.mock.charaWrapper.transform, false);
            this.root3D.transform.localPosition = Vector3.zero;
            // The object master row gives the asset id, and that asset row supplies the names
            // UICharacter.Create loads.
            Jalsato.Service.Noraneco.Master.Asset.Element elementById = MasterWrapperBase<Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(masterObject.masterAssetId);
            this.chara3D = UICharacter.Create(elementById.assetName, elementById.referenceName, masterWeaponId, delegate
            {
                if (playChangeAnime)
                {
                    this.mock.ChangeViewCharacter(this.root3D);
                }
            });
            this.chara3D.transform.SetParent(this.root3D.transform, false);
            this.chara3D.transform.localPosition = Vector3.zero;
            this.chara3D.transform.localScale = Vector3.one;
            // A fixed 352° turn about the vertical axis, which equals -8°.
            this.chara3D.transform.localRotation = Quaternion.Euler(new Vector3(0f, 352f, 0f));
            this.chara3D.PlayStandby(false);
        }

        /// <summary>
        /// Builds the weapon preview under the mock's weapon wrapper with rarity 0. Unlike the
        /// character path, the change animation is requested right after creation. The rotating
        /// root gets a fixed Euler tilt, and the left and right attach points, root scale and root
        /// position come from UIWeapon's defaults for the weapon's master category.
        /// </summary>
        public void SetupWeaponModel(int masterWeaponId, bool playChangeAnime)
        {
            if (this.root3D != null)
            {
                UnityEngine.Object.Destroy(this.root3D.gameObject);
            }
            this.root3D = new GameObject("root3D");
            this.root3D.transform.SetParent(this.mock.weaponWrapper.transform, false);
            int rarity = 0;
            this.weapon3D = UIWeapon.Create(this.root3D.transform, masterWeaponId, rarity);
            // Resets the model root to identity so that the category defaults below apply relative
            // to the root3D origin.
            Transform transform = this.weapon3D.GetModelRoot().transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            if (playChangeAnime)
            {
                this.mock.ChangeViewWeapon(this.root3D, this.weapon3D.GetModelRoot());
            }
            Jalsato.Service.Noraneco.Master.Weapon.Element elementById = MasterWrapperBase<Weapon, Jalsato.Service.Noraneco.Master.Weapon.Element, int>.Get(masterWeaponId);
            GameObject modelRotate = this.weapon3D.GetModelRotate();
            GameObject modelRootRight = this.weapon3D.GetModelRootRight();
            GameObject modelRootLeft = this.weapon3D.GetModelRootLeft();
            modelRotate.transform.localRotation = Quaternion.Euler(new Vector3(318f, 218f, 138f));
            // The left root gets the position for the true flag and the right root the position
            // for the false flag. Both roots share one category rotation.
            modelRootLeft.transform.localPosition = UIWeapon.GetDefaultWeaponPosition((Jalsato.Service.Noraneco.Master.Weapon.Category)elementById.category, true);
            modelRootRight.transform.localPosition = UIWeapon.GetDefaultWeaponPosition((Jalsato.Service.Noraneco.Master.Weapon.Category)elementById.category, false);
            modelRootLeft.transform.localRotation = UIWeapon.GetDefaultWeaponRotation((Jalsato.Service.Noraneco.Master.Weapon.Category)elementById.category);
            modelRootRight.transform.localRotation = UIWeapon.GetDefaultWeaponRotation((Jalsato.Service.Noraneco.Master.Weapon.Category)elementById.category);
            modelRotate.transform.localScale = UIWeapon.GetDefaultRootScale((Jalsato.Service.Noraneco.Master.Weapon.Category)elementById.category);
            modelRotate.transform.localPosition = UIWeapon.GetDefaultRootPosition((Jalsato.Service.Noraneco.Master.Weapon.Category)elementById.category);
        }

        /// <summary>
        /// Shows the current feature of the current gacha. For a character, it shows the 2D/3D
        /// switch, fills the info panel, then either rebuilds the 3D model or shows the 2D pose
        /// image while hiding the 3D renderers. For a weapon, it hides the switch and the 2D image
        /// and always rebuilds the 3D model. A feature with both ids 0 leaves the preview
        /// unchanged. The gacha must have at least one feature.
        /// </summary>
        public void UpdateFeatureInfo(bool playChangeAnime = true)
        {
            // Any redraw, manual or automatic, restarts the auto-switch countdown.
            this.featureSwitchTimer = 0f;
            GachaIndexController.GachaDataSet gachaDataSet = this.gachaList[this.currentGachaIndex];
            GachaIndexController.FeatureInfo currentFeature = gachaDataSet.GetCurrentFeature();
            if (currentFeature.masterObjectId > 0)
            {
                this.characterWidget.switch2d3d.gameObject.SetActive(true);
                this.featureInfoWidget.SetCharacter(currentFeature.masterObjectId);
                Jalsato.Service.Noraneco.Master.Object.Element elementById = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(currentFeature.masterObjectId);
                if (this.is3DMode)
                {
                    this.characterWidget.chara2d.gameObject.SetActive(false);
                    this.SetupCharacterModel(elementById, elementById.masterWeaponId, playChangeAnime);
                }
                else
                {
                    this.characterWidget.chara2d.gameObject.SetActive(true);
                    // In 2D mode root3D is not destroyed. Its renderers are only disabled, so the
                    // old model stays in the hierarchy, hidden, until the next 3D setup replaces
                    // it.
                    this.HideCharacterModel();
                    this.HideWeaponModel();
                    this.SetCharaImage(elementById);
                }
            }
            else if (currentFeature.masterWeaponId > 0)
            {
                this.characterWidget.chara2d.gameObject.SetActive(false);
                this.characterWidget.switch2d3d.gameObject.SetActive(false);
                this.featureInfoWidget.SetWeapon(currentFeature.masterWeaponId);
                this.SetupWeaponModel(currentFeature.masterWeaponId, playChangeAnime);
            }
        }

        /// <summary>
        /// Disables every MeshRenderer and SkinnedMeshRenderer that GetComponentsInChildren finds
        /// under the character preview; by default that call skips inactive objects. Unity's ==
        /// null also holds for a destroyed object, so a preview already destroyed with root3D is
        /// skipped.
        /// </summary>
        private void HideCharacterModel()
        {
            if (this.chara3D != null)
            {
                MeshRenderer[] componentsInChildren = this.chara3D.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    MeshRenderer meshRenderer = componentsInChildren[i];
                    meshRenderer.enabled = false;
                }
                SkinnedMeshRenderer[] componentsInChildren2 = this.chara3D.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int j = 0; j < componentsInChildren2.Length; j++)
                {
                    SkinnedMeshRenderer skinnedMeshRenderer = componentsInChildren2[j];
                    skinnedMeshRenderer.enabled = false;
                }
            }
        }

        /// <summary>
        /// Same renderer-hiding pass as HideCharacterModel, applied to the weapon preview.
        /// </summary>
        private void HideWeaponModel()
        {
            if (this.weapon3D != null)
            {
                MeshRenderer[] componentsInChildren = this.weapon3D.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    MeshRenderer meshRenderer = componentsInChildren[i];
                    meshRenderer.enabled = false;
                }
                SkinnedMeshRenderer[] componentsInChildren2 = this.weapon3D.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int j = 0; j < componentsInChildren2.Length; j++)
                {
                    SkinnedMeshRenderer skinnedMeshRenderer = componentsInChildren2[j];
                    skinnedMeshRenderer.enabled = false;
                }
            }
        }

        /// <summary>
        /// The pose asset name comes from the object id, and the bundle path is derived from that
        /// name. imageName is set before the load is started.
        /// </summary>
        private void SetCharaImage(Jalsato.Service.Noraneco.Master.Object.Element masterObject)
        {
            string assetName = MasterObject.GetAssetName(masterObject.id);
            string uICharacterPoseAssetBundlePath = UIUtility.GetUICharacterPoseAssetBundlePath(assetName);
            this.characterWidget.chara2d.imageName = string.Format("charaPose_{0:D3}", assetName);
            this.characterWidget.chara2d.LoadAssetBundleImageWithLoading(assetName, uICharacterPoseAssetBundlePath, null);
        }

        /// <summary>
        /// Hides the template panel and clones it three times under gachaInfoRoot, for the gacha
        /// before, at and after the current one, then fills the clones. Example with 4 gachas and
        /// current index 0: offsets -1, 0 and 1 wrap to 3, 0 and 1.
        /// </summary>
        public void InitGachaInfo()
        {
            this.gachaInfoWidget.gameObject.SetActive(false);
            this.gachaInfoWidgetList = new List<GachaGachaInfoWidget>();
            for (int i = 0; i < 3; i++)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.gachaInfoWidget.gameObject);
                gameObject.transform.SetParent(this.gachaInfoRoot.transform, false);
                gameObject.SetActive(true);
                GachaGachaInfoWidget component = gameObject.GetComponent<GachaGachaInfoWidget>();
                // Wraps into [0, Count) by adding or subtracting Count. With a single gacha, all
                // three panels show that gacha.
                int num = this.currentGachaIndex - 1 + i;
                while (num < 0)
                {
                    num += this.gachaList.Count;
                }
                while (num >= this.gachaList.Count)
                {
                    num -= this.gachaList.Count;
                }
                if (num >= this.gachaList.Count)
                {
                    Debug.LogError("index out of range:" + num);
                }
                else
                {
                    this.gachaInfoWidgetList.Add(component);
                }
            }
            this.UpdateGachaInfo();
        }

        /// <summary>
        /// Sets the indicator to one dot per gacha and hides the template banner. It destroys the
        /// banners from an earlier call so repeated calls don't pile up clones, then creates five
        /// fresh ones.
        /// </summary>
        private void InitGachaMenu()
        {
            this.gachaMenuWidget.InitIndicator(this.gachaList.Count);
            this.gachaMenuWidget.centerBanner.gameObject.SetActive(false);
            for (int i = 0; i < this.gachaMenuItems.Count; i++)
            {
                UnityEngine.Object.Destroy(this.gachaMenuItems[i].gameObject);
            }
            this.gachaMenuItems.Clear();
            for (int j = 0; j < 5; j++)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.gachaMenuWidget.centerBanner.gameObject);
                gameObject.transform.SetParent(this.gachaMenuWidget.banners.transform, false);
                gameObject.SetActive(true);
                this.gachaMenuItems.Add(gameObject.GetComponent<UIGachaItem>());
            }
            this.UpdateGachaMenu();
        }

        /// <summary>
        /// Fills the five banner slots with the gachas from currentGachaIndex - 2 to
        /// currentGachaIndex + 2, wrapped. Example with 3 gachas and current index 0: the slots get
        /// 1, 2, 0, 1, 2, so short lists repeat. Only slot 2 is marked as the centre.
        /// </summary>
        private void UpdateGachaMenu()
        {
            this.gachaMenuWidget.SetIndicatorPosition(this.currentGachaIndex);
            int num = 2;
            for (int i = 0; i < this.gachaMenuItems.Count; i++)
            {
                int num2 = this.currentGachaIndex - num + i;
                while (num2 < 0)
                {
                    num2 += this.gachaList.Count;
                }
                while (num2 >= this.gachaList.Count)
                {
                    num2 -= this.gachaList.Count;
                }
                if (num2 >= this.gachaList.Count)
                {
                    Debug.LogError("index out of range:" + num2);
                }
                else
                {
                    GachaIndexController.GachaDataSet gachaDataSet = this.gachaList[num2];
                    Jalsato.Service.Noraneco.Master.Gacha.Element elementById = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Gacha, Jalsato.Service.Noraneco.Master.Gacha.Element, int>.Get(gachaDataSet.masterGachaId);
                    bool isCenter = i == 2;
                    this.gachaMenuItems[i].Init(elementById, gachaDataSet.bannerS, isCenter);
                }
            }
            // Disables every banner, then makes only the direct neighbours (slots 1 and 3)
            // clickable; they and the arrows start a slide. onUpAction is assigned rather than
            // added to, so calling this on each refresh does not stack handlers.
            for (int j = 0; j < this.gachaMenuItems.Count; j++)
            {
                this.gachaMenuItems[j].button.enabled = false;
            }
            this.gachaMenuItems[1].button.enabled = true;
            this.gachaMenuItems[1].button.onUpAction = delegate
            {
                this.SetPrevGacha();
            };
            this.gachaMenuItems[3].button.enabled = true;
            this.gachaMenuItems[3].button.onUpAction = delegate
            {
                this.SetNextGacha();
            };
            this.gachaMenuWidget.backGacha.onUpAction = delegate
            {
                this.SetPrevGacha();
            };
            this.gachaMenuWidget.nextGacha.onUpAction = delegate
            {
                this.SetNextGacha();
            };
        }

        /// <summary>
        /// Rebuilds gachaList, in the same order, from the gachas GetGachaInfoList reports for the
        /// current server time. For each gacha it starts the banner loads and builds the sorted
        /// feature list. If the player's gacha data is not loaded, it returns early.
        /// </summary>
        public void LoadGachaData()
        {
            if (GameDataManager.Instance.gacha.gachaData == null)
            {
                return;
            }
            List<GachaIndexController.GachaInfo> gachaInfoList = UIUtility.GetGachaInfoList(ServerTime.now);
            // The list is cleared only after the null check, so an early return keeps the previous
            // list.
            this.gachaList.Clear();
            for (int i = 0; i < gachaInfoList.Count; i++)
            {
                GachaIndexController.GachaDataSet gachaDataSet = new GachaIndexController.GachaDataSet();
                GachaIndexController.GachaInfo gachaInfo = gachaInfoList[i];
                gachaDataSet.Init(gachaInfo.masterGachaId, gachaInfo);
                gachaDataSet.LoadGachaBanner();
                gachaDataSet.CreateFeatureInfo();
                this.gachaList.Add(gachaDataSet);
            }
        }

        /// <summary>
        /// A Character gacha gets the lord-gacha title, and every other type gets the weapon-gacha
        /// title.
        /// </summary>
        private void UpdateGachaTitle()
        {
            GachaIndexController.GachaDataSet gachaDataSet = this.gachaList[this.currentGachaIndex];
            Jalsato.Service.Noraneco.Master.Gacha.Element elementById = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Gacha, Jalsato.Service.Noraneco.Master.Gacha.Element, int>.Get(gachaDataSet.masterGachaId);
            if (elementById.type == GachaType.Character)
            {
                this.titleWidget.titleVaule.text = MasterText.Localize("gacha_index_title_label_lord_gacha");
            }
            else
            {
                this.titleWidget.titleVaule.text = MasterText.Localize("gacha_index_title_label_weapon_gacha");
            }
        }

        /// <summary>
        /// Uses the same previous/current/next mapping as InitGachaInfo: panel i shows gacha
        /// currentGachaIndex - 1 + i, wrapped.
        /// </summary>
        private void UpdateGachaInfo()
        {
            for (int i = 0; i < this.gachaInfoWidgetList.Count; i++)
            {
                int num = this.currentGachaIndex - 1 + i;
                while (num < 0)
                {
                    num += this.gachaList.Count;
                }
                while (num >= this.gachaList.Count)
                {
                    num -= this.gachaList.Count;
                }
                if (num >= this.gachaList.Count)
                {
                    Debug.LogError("index out of range:" + num);
                }
                else
                {
                    GachaIndexController.GachaDataSet gachaData = this.gachaList[num];
                    this.UpdateGachaInfoWidget(this.gachaInfoWidgetList[i], gachaData);
                }
            }
        }

        /// <summary>
        /// Picks the single-draw and multi-draw specs from the gacha's entries. When several
        /// entries share a type the last one wins, and a missing type is passed as null. OnUpAction
        /// becomes the panel's purchase callback.
        /// </summary>
        private void UpdateGachaInfoWidget(GachaGachaInfoWidget widget, GachaIndexController.GachaDataSet gachaData)
        {
            Jalsato.Service.Noraneco.Master.Gacha.Element elementById = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Gacha, Jalsato.Service.Noraneco.Master.Gacha.Element, int>.Get(gachaData.masterGachaId);
            GachaData oneTimeGacha = null;
            GachaData tenTimesGacha = null;
            List<GachaData>.Enumerator enumerator = gachaData.gachaInfo.gachaList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                GachaData current = enumerator.Current;
                if (current.masterGachaSpec.type == GachaSpecType.SingleGacha)
                {
                    oneTimeGacha = current;
                }
                else if (current.masterGachaSpec.type == GachaSpecType.MultipleGacha)
                {
                    tenTimesGacha = current;
                }
            }
            widget.Init(elementById, oneTimeGacha, tenTimesGacha, gachaData.bannerL, new Action<GachaData>(this.OnUpAction));
        }

        /// <summary>
        /// Purchase flow for a chosen spec. During the player's first-time character gacha, it
        /// draws at once with no confirmation and no open-period check. Otherwise an open gacha
        /// gets a confirm dialog: confirm draws, and the third callback opens the gem shop. A
        /// closed gacha gets a notice, and both of its callbacks reload the gacha scene.
        /// </summary>
        private void OnUpAction(GachaData gachaData)
        {
            if (GameDataManager.Instance.player.basicTutorial.IsFirstTimeCharacterGacha())
            {
                this.TryToLotGacha(gachaData.masterGachaSpec.id);
            }
            else if (GachaIndexController.IsOpen(gachaData.masterGacha, ServerTime.now))
            {
                ModalWindowSController modalWindowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modalWindowSController.SetLotGachaConfirmMode(gachaData, GameDataManager.Instance.player, delegate
                {
                    this.TryToLotGacha(gachaData.masterGachaSpec.id);
                }, null, delegate
                {
                    SceneChangeUtility.ChangeShopScene(Shop.Mode.Gem, true);
                });
            }
            else
            {
                ModalWindowSController modalWindowSController2 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                string title2 = MasterText.Localize("modal_title_gacha_close");
                // The localized message template has the localized gacha name inserted.
                string message2 = string.Format(MasterText.Localize("gacha_menu_description_0003"), MasterText.Localize(gachaData.masterGacha.name));
                string okButtonLabel2 = MasterText.Localize("button_label_0001");
                modalWindowSController2.SetMessageOKMode(title2, message2, okButtonLabel2, CommonButtonWidget.CommonButtonType.Normal, delegate
                {
                    SceneChangeUtility.ChangeGachaScene(GachaScene.State.Gacha, -1, true);
                }, delegate
                {
                    SceneChangeUtility.ChangeGachaScene(GachaScene.State.Gacha, -1, true);
                }, null);
            }
        }

        /// <summary>
        /// Open on the half-open interval [openAt, closeAt), compared in unix time. Example: openAt
        /// 1000 and closeAt 2000 give true for now 1000 and now 1999, and false for now 2000.
        /// </summary>
        public static bool IsOpen(Jalsato.Service.Noraneco.Master.Gacha.Element masterGacha, int now)
        {
            int num = ServerTime.UtcToUnixTime(masterGacha.openAt);
            int num2 = ServerTime.UtcToUnixTime(masterGacha.closeAt);
            return num <= now && now < num2;
        }

        /// <summary>
        /// Blocks escape, marks the non-ticket path, fades to black over 0.25 s and does the rest
        /// in the fade callback. There it shows the communication indicator, removes any tutorial
        /// overlay, hides this view and sends the lot request. On the result it opens the
        /// gachaExecution view, which fades back in when it finishes. Only a NoranecoException
        /// thrown while sending is caught; it stops the indicator and shows the message as a toast.
        /// </summary>
        public void TryToLotGacha(int masterGachaSpecId)
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
            this.isTicket = false;
            CameraFade.FadeToBlack(0.25f, 0f, delegate
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
                try
                {
                    if (this.tutorialFrame != null)
                    {
                        UIManager.instance.RemoveView(this.tutorialFrame);
                    }
                    base.gameObject.SetActive(false);
                    GameDataManager.Instance.gacha.RequestGachaLot(masterGachaSpecId, delegate(List<Result> result)
                    {
                        GachaExecutionController gachaExecutionController = UIManager.instance.AddView("gachaExecution") as GachaExecutionController;
                        gachaExecutionController.gameObject.SetActive(true);
                        gachaExecutionController.OnFinishLotGacha(result, delegate
                        {
                            CameraFade.FadeFromBlack(0.25f, 0f, null);
                        });
                    });
                }
                catch (NoranecoException ex)
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                    Toast.SharedInstance().PopupMessage(ex.Message, null);
                }
            });
        }

        /// <summary>
        /// Once the slide completes, moves to the next gacha, wrapping from the last to index 0,
        /// and shows its first feature. Passing false gives negative offsets, so the rows move
        /// left. The arrows are re-enabled and everything is redrawn; only then are both rows
        /// snapped back to their base positions.
        /// </summary>
        private void SetNextGacha()
        {
            this.StartSlide(false, delegate
            {
                this.currentGachaIndex++;
                if (this.currentGachaIndex >= this.gachaList.Count)
                {
                    this.currentGachaIndex -= this.gachaList.Count;
                }
                this.gachaList[this.currentGachaIndex].featureIndex = 0;
                this.gachaMenuWidget.nextGacha.interactable = true;
                this.gachaMenuWidget.backGacha.interactable = true;
                this.gachaMenuWidget.SetIndicatorPosition(this.currentGachaIndex);
                this.Refresh(true);
                this.gachaMenuWidget.banners.anchoredPosition = this.menuBasePosition;
                this.gachaInfoRoot.anchoredPosition = this.infoBasePosition;
            });
        }

        /// <summary>
        /// Mirror of SetNextGacha: slides right and steps back, wrapping from index 0 to the last
        /// gacha. Example with 4 gachas: index 0 becomes 3.
        /// </summary>
        private void SetPrevGacha()
        {
            this.StartSlide(true, delegate
            {
                this.currentGachaIndex--;
                if (this.currentGachaIndex < 0)
                {
                    this.currentGachaIndex += this.gachaList.Count;
                }
                this.gachaList[this.currentGachaIndex].featureIndex = 0;
                this.gachaMenuWidget.nextGacha.interactable = true;
                this.gachaMenuWidget.backGacha.interactable = true;
                this.gachaMenuWidget.SetIndicatorPosition(this.currentGachaIndex);
                this.Refresh(true);
                this.gachaMenuWidget.banners.anchoredPosition = this.menuBasePosition;
                this.gachaInfoRoot.anchoredPosition = this.infoBasePosition;
            });
        }

        /// <summary>
        /// Returns the single-draw spec of the dataset whose master gacha id equals
        /// TUTORIAL_GACHA_ID. It returns null when that gacha is not listed or has no single-draw
        /// spec.
        /// </summary>
        private GachaData FindTutorialGacha()
        {
            for (int i = 0; i < this.gachaList.Count; i++)
            {
                GachaIndexController.GachaDataSet gachaDataSet = this.gachaList[i];
                Jalsato.Service.Noraneco.Master.Gacha.Element elementById = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Gacha, Jalsato.Service.Noraneco.Master.Gacha.Element, int>.Get(gachaDataSet.masterGachaId);
                if (elementById.id == GachaIndexController.TUTORIAL_GACHA_ID)
                {
                    GachaInfo gacha = gachaDataSet.gachaInfo;
                    for (int j = 0; j < gacha.gachaList.Count; j++)
                    {
                        GachaData gachaData = gacha.gachaList[j];
                        if (gachaData.masterGachaSpec.type == GachaSpecType.SingleGacha)
                        {
                            return gachaData;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ticket draw: there is no fade before the request, and isTicket pauses feature rotation.
        /// On the result the screen turns black instantly and the execution view opens. Its first
        /// callback fades back in and stops the communication indicator; its second goes to the
        /// home scene. As in TryToLotGacha, only a NoranecoException thrown while sending is
        /// caught.
        /// </summary>
        public void TryToLotGachaByTicket(int masterItemId)
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
            this.isTicket = true;
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            try
            {
                base.gameObject.SetActive(false);
                GameDataManager.Instance.gacha.RequestGachaLotByTicket(masterItemId, delegate(List<Result> result)
                {
                    CameraFade.FadeToBlack(0f, 0f, null);
                    GachaExecutionController gachaExecutionController = UIManager.instance.AddView("gachaExecution") as GachaExecutionController;
                    gachaExecutionController.OnFinishLotGachaTicket(result, delegate
                    {
                        CameraFade.FadeFromBlack(0f, 0f, null);
                        SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                    }, delegate
                    {
                        SceneChangeUtility.ChangeHomeScene(true, HomeScene.InitState.Initialize);
                    });
                });
            }
            catch (NoranecoException ex)
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                Toast.SharedInstance().PopupMessage(ex.Message, null);
            }
        }

        /// <summary>
        /// Locks input for the slide by disabling every banner and both arrows and guarding input.
        /// It then tweens the info row by ±970 and the banner row by ±410 over 0.5 s with ease-out;
        /// isNext true moves them toward positive x. Each tween value is added to the saved base x,
        /// leaving y unchanged.
        /// </summary>
        private void StartSlide(bool isNext, Action onFinish)
        {
            for (int i = 0; i < this.gachaMenuItems.Count; i++)
            {
                this.gachaMenuItems[i].SetEnable(false);
            }
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
            this.gachaMenuWidget.nextGacha.interactable = false;
            this.gachaMenuWidget.backGacha.interactable = false;
            float num = (!isNext) ? -970f : 970f;
            LeanTween.value(this.gachaInfoRoot.gameObject, 0f, num, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnUpdate(delegate(float value)
            {
                Vector2 anchoredPosition = this.gachaInfoRoot.anchoredPosition;
                anchoredPosition.x = this.infoBasePosition.x + value;
                this.gachaInfoRoot.anchoredPosition = anchoredPosition;
            });
            num = ((!isNext) ? -410f : 410f);
            LeanTween.value(this.gachaMenuWidget.banners.gameObject, 0f, num, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnUpdate(delegate(float value)
            {
                Vector2 anchoredPosition = this.gachaMenuWidget.banners.anchoredPosition;
                anchoredPosition.x = this.menuBasePosition.x + value;
                this.gachaMenuWidget.banners.anchoredPosition = anchoredPosition;
            }).setOnComplete(delegate
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
                onFinish();
            });
        }

        /// <summary>
        /// Decides whether a gacha still has something to offer. It skips entries of
        /// first-time-only campaigns already played, the tutorial gacha once the basic tutorial has
        /// ended, and weapon gachas while the weapon gacha function is locked. It returns true if
        /// any remaining entry is a single or multiple draw. Example: a first-time-only gacha whose
        /// only entry has playCount 1 returns false.
        /// </summary>
        public static bool ValidateGachaData(GachaIndexController.GachaInfo gachaInfo)
        {
            GachaData gachaData = null;
            GachaData gachaData2 = null;
            List<GachaData>.Enumerator enumerator = gachaInfo.gachaList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                GachaData current = enumerator.Current;
                if (current.masterGacha.campaignType == GachaCampaignType.FirstTimeOnly && current.playCount > 0)
                {
                    continue;
                }
                if (Singleton<TutorialManager>.Instance.IsEndBasicTutorial() && current.masterGacha.id == GachaIndexController.TUTORIAL_GACHA_ID)
                {
                    continue;
                }
                if (current.masterGacha.type == GachaType.Weapon && !Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.WeaponGacha))
                {
                    continue;
                }
                if (current.masterGachaSpec.type == GachaSpecType.SingleGacha)
                {
                    gachaData = current;
                }
                else if (current.masterGachaSpec.type == GachaSpecType.MultipleGacha)
                {
                    gachaData2 = current;
                }
            }
            return gachaData != null || gachaData2 != null;
        }

        /// <summary>
        /// Holds a gacha's master id, its priority as given by the caller, and its spec entries
        /// (GachaData). UpdateGachaInfoWidget and FindTutorialGacha scan those entries.
        /// </summary>
        public class GachaInfo
        {
            public int masterGachaId;

            public int priority;

            public List<GachaData> gachaList;

            public GachaInfo(int id, int prio, List<GachaData> g)
            {
                this.masterGachaId = id;
                this.priority = prio;
                this.gachaList = g;
            }
        }

        /// <summary>
        /// One featured prize of a gacha. CreateFeatureInfo sets at most one of masterObjectId
        /// (character gachas) and masterWeaponId (weapon gachas), leaving the other 0. The rest of
        /// this class branches on whichever id is positive.
        /// </summary>
        public class FeatureInfo
        {
            public int masterGachaItemId;

            public int masterObjectId;

            public int masterWeaponId;

            /// <summary>
            /// The item's feature value, used as the sort key; lower values come first.
            /// </summary>
            public int priority;
        }

        /// <summary>
        /// Per-gacha view state: banner sprites, the sorted feature list and the index of the shown
        /// feature. LoadGachaData builds it by calling Init, LoadGachaBanner and CreateFeatureInfo,
        /// in that order.
        /// </summary>
        public class GachaDataSet
        {
            public List<GachaIndexController.FeatureInfo> features;

            public Sprite bannerL;

            public Sprite bannerS;

            /// <summary>
            /// Position in features. It wraps in SetNextFeature and SetPrevFeature, and is reset to
            /// 0 when the carousel lands on this gacha.
            /// </summary>
            public int featureIndex;

            public int masterGachaId
            {
                get;
                private set;
            }

            public GachaInfo gachaInfo
            {
                get;
                private set;
            }

            public void Init(int masterGachaId, GachaIndexController.GachaInfo gachaInfo)
            {
                this.masterGachaId = masterGachaId;
                this.gachaInfo = gachaInfo;
            }

            /// <summary>
            /// Requests the news banner and the menu banner from the gacha's asset bundle. The
            /// sprites arrive through callbacks, so bannerL and bannerS stay null until each
            /// callback runs. The info panels use bannerL and the menu banners use bannerS.
            /// </summary>
            public void LoadGachaBanner()
            {
                Jalsato.Service.Noraneco.Master.Gacha.Element elementById = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Gacha, Jalsato.Service.Noraneco.Master.Gacha.Element, int>.Get(this.masterGachaId);
                string gachaAssetBundlePath = UIUtility.GetGachaAssetBundlePath(elementById.assetName);
                string name = string.Format("news_banner_{0}", elementById.assetName);
                string name2 = string.Format("menu_banner_{0}", elementById.assetName);
                AssetLoader.GetSprite(gachaAssetBundlePath, name, delegate(Sprite sprite)
                {
                    this.bannerL = sprite;
                });
                AssetLoader.GetSprite(gachaAssetBundlePath, name2, delegate(Sprite sprite)
                {
                    this.bannerS = sprite;
                });
            }

            /// <summary>
            /// Example with 3 features: index 2 wraps to 0.
            /// </summary>
            public void SetNextFeature()
            {
                this.featureIndex++;
                if (this.featureIndex >= this.features.Count)
                {
                    this.featureIndex = 0;
                }
            }

            /// <summary>
            /// Example with 3 features: index 0 wraps to 2.
            /// </summary>
            public void SetPrevFeature()
            {
                this.featureIndex--;
                if (this.featureIndex < 0)
                {
                    this.featureIndex = this.features.Count - 1;
                }
            }

            /// <summary>
            /// Throws if features is empty or featureIndex is out of range; callers assume at least
            /// one feature.
            /// </summary>
            public GachaIndexController.FeatureInfo GetCurrentFeature()
            {
                return this.features[this.featureIndex];
            }

            /// <summary>
            /// Collects every GachaItem master row with feature &gt; 0 that belongs to this gacha.
            /// An unknown gacha id leaves the list empty. The prize id comes from the column that
            /// matches the gacha type, and the list is then sorted by feature value, ascending.
            /// List.Sort is not stable, so equal values have no fixed order. Example: feature
            /// values 3, 1, 2 end up ordered 1, 2, 3.
            /// </summary>
            public void CreateFeatureInfo()
            {
                this.features = new List<GachaIndexController.FeatureInfo>();
                Jalsato.Service.Noraneco.Master.Gacha.Element elementById = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Gacha, Jalsato.Service.Noraneco.Master.Gacha.Element, int>.Get(this.masterGachaId);
                if (elementById == null)
                {
                    return;
                }
                foreach (Jalsato.Service.Noraneco.Master.GachaItem.Element current in MasterWrapperBase<Jalsato.Service.Noraneco.Master.GachaItem, Jalsato.Service.Noraneco.Master.GachaItem.Element, int>.instance)
                {
                    if (current.feature > 0 && current.masterGachaId == elementById.id)
                    {
                        GachaIndexController.FeatureInfo featureInfo = new GachaIndexController.FeatureInfo();
                        featureInfo.masterGachaItemId = current.id;
                        if (elementById.type == GachaType.Character)
                        {
                            featureInfo.masterObjectId = current.masterObjectId;
                            featureInfo.masterWeaponId = 0;
                        }
                        else if (elementById.type == GachaType.Weapon)
                        {
                            featureInfo.masterObjectId = 0;
                            featureInfo.masterWeaponId = current.masterWeaponId;
                        }
                        featureInfo.priority = current.feature;
                        this.features.Add(featureInfo);
                    }
                }
                this.features.Sort((GachaIndexController.FeatureInfo a, GachaIndexController.FeatureInfo b) => a.priority - b.priority);
            }

            /// <summary>
            /// Queues bundles for the first feature only: a character's model plus its default
            /// weapon model, or a weapon's model. It then yields once per frame until
            /// AssetLoader.allAssetsReady is true. The gacha must have at least one feature.
            /// </summary>
            public IEnumerator PreloadFirstFeatureAssets()
            {
                List<string> preloadAssets = new List<string>();
                GachaIndexController.FeatureInfo featureItem = this.features[0];
                if (featureItem.masterObjectId > 0)
                {
                    Jalsato.Service.Noraneco.Master.Object.Element master_obj = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(featureItem.masterObjectId);
                    Jalsato.Service.Noraneco.Master.Asset.Element assetData = MasterWrapperBase<Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(master_obj.masterAssetId);
                    string charaPath = CharacterModel.GetAssetBundlePath(assetData.assetName);
                    preloadAssets.Add(charaPath);
                    string weaponAssetNameByWeaponId = WeaponModel.GetWeaponAssetNameByWeaponId(master_obj.masterWeaponId);
                    string assetBundlePath = WeaponModel.GetAssetBundlePath(weaponAssetNameByWeaponId);
                    preloadAssets.Add(assetBundlePath);
                }
                else if (featureItem.masterWeaponId > 0)
                {
                    string weaponAssetNameByWeaponId2 = WeaponModel.GetWeaponAssetNameByWeaponId(featureItem.masterWeaponId);
                    string assetBundlePath2 = WeaponModel.GetAssetBundlePath(weaponAssetNameByWeaponId2);
                    preloadAssets.Add(assetBundlePath2);
                }
                AssetLoader.LoadAssets(preloadAssets.ToArray(), AssetLoader.AssetType.None, false, 0);
                while (!AssetLoader.allAssetsReady)
                {
                    yield return null;
                }
                yield break;
            }

            /// <summary>
            /// Queues the same bundles as PreloadFirstFeatureAssets, but for every feature in one
            /// LoadAssets call, and returns without waiting.
            /// </summary>
            public void PreloadFeatureAssets()
            {
                List<string> list = new List<string>();
                for (int i = 0; i < this.features.Count; i++)
                {
                    GachaIndexController.FeatureInfo featureInfo = this.features[i];
                    if (featureInfo.masterObjectId > 0)
                    {
                        Jalsato.Service.Noraneco.Master.Object.Element element = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(featureInfo.masterObjectId);
                        Jalsato.Service.Noraneco.Master.Asset.Element element2 = MasterWrapperBase<Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(element.masterAssetId);
                        string assetBundlePath = CharacterModel.GetAssetBundlePath(element2.assetName);
                        list.Add(assetBundlePath);
                        string weaponAssetNameByWeaponId = WeaponModel.GetWeaponAssetNameByWeaponId(element.masterWeaponId);
                        string assetBundlePath2 = WeaponModel.GetAssetBundlePath(weaponAssetNameByWeaponId);
                        list.Add(assetBundlePath2);
                    }
                    else if (featureInfo.masterWeaponId > 0)
                    {
                        string weaponAssetNameByWeaponId2 = WeaponModel.GetWeaponAssetNameByWeaponId(featureInfo.masterWeaponId);
                        string assetBundlePath3 = WeaponModel.GetAssetBundlePath(weaponAssetNameByWeaponId2);
                        list.Add(assetBundlePath3);
                    }
                }
                AssetLoader.LoadAssets(list.ToArray(), AssetLoader.AssetType.None, false, 0);
            }
        }
    }
}
