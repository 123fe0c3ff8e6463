/*
 * Shows a rotating home banner carousel built from master HomeBanner entries. An entry is used
 * only if it is open now, is not a gacha banner or passes gacha validation, and has its target
 * function unlocked. OnGachaInfoReady takes the gacha data and rebuilds the list, sorted by
 * descending priority. Each BannerData starts loading its sprite when created, and the ShowBanner
 * coroutine, run on GameSceneManager, waits for every load, drops entries without a sprite and
 * shows the first pair. Update slides to the next banner every six seconds with LeanTween, and
 * hides the carousel once the earliest close time among the entries has passed.
 */
namespace Jalsato.Service.Noraneco {
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Master;

public class HomeEventBannerWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIText timeLeft;
    public Jalsato.Service.Common.UIImage banner;
    public Jalsato.Service.Common.UIButton bannerButton;
    public Jalsato.Service.Common.UIImage bannerFrame;
    public Jalsato.Service.Common.UIImage bannerNext;
    private const float BANNER_MOVE = 0.9f;
    private const float INTERVAL = 6f;
    /// <summary>
    /// Position in bannerList of the banner being shown; it is wrapped through GetIndex before each
    /// use.
    /// </summary>
    private int currentIndex = 0;
    private List<HomeEventBannerWidget.BannerData> bannerList;
    /// <summary>
    /// Unix time of the earliest closeAt among the listed entries, or int.MaxValue when there are
    /// none; once server time passes it, Update hides the carousel.
    /// </summary>
    private int nextUpdate = 0;
    /// <summary>
    /// Seconds since the last rotation, advanced each frame by Update.
    /// </summary>
    private float time = 0.0f;
    private GameData.Gacha gacha;
    private Coroutine showBannerCoroutine;

    /// <summary>
    /// Hides the banner and its frame; Update and NextBanner also call this to hide the carousel.
    /// </summary>
    public void Init() {
        this.banner.gameObject.SetActive(false);
        this.bannerFrame.gameObject.SetActive(false);
    }

    /// <summary>
    /// Gacha banners are checked against the gacha data stored here, so this must run once that
    /// data exists. Resetting the index makes the rebuilt list start from its top-priority banner.
    /// </summary>
    public void OnGachaInfoReady() {
        this.gacha = GameDataManager.Instance.gacha;
        this.nextUpdate = int.MaxValue;
        this.currentIndex = 0;
        this.LoadMasterHomeBanner();
    }

    /// <summary>
    /// Returns true only if the gacha group contains masterGachaId, that gacha is open at now, and
    /// the group passes GachaIndexController.ValidateGachaData; a missing gacha or id gives false.
    /// </summary>
    private bool ValidateGachaData(int now, int masterGachaId) {
        if (this.gacha == null) {
            return false;
        }
        foreach (var gachaDataKVP in this.gacha.gachaGroup) {
            if (gachaDataKVP.Key == masterGachaId) {
                var master = Gacha.Get(gachaDataKVP.Key);
                if (!GachaIndexController.IsOpen(master, now)) {
                    return false;
                }
                // The first entry of the group supplies the priority given to GachaInfo.
                var gachaInfo = new GachaIndexController.GachaInfo(gachaDataKVP.Key, gachaDataKVP.Value[0].masterGacha.priority, gachaDataKVP.Value);
                return GachaIndexController.ValidateGachaData(gachaInfo);
            }
        }
        return false;
    }

    /// <summary>
    /// Gacha and Story banners, and any redirect not listed, are always allowed; the others need
    /// their tutorial function unlocked.
    /// </summary>
    private bool CheckTutorial(Jalsato.Service.Noraneco.Master.HomeBanner.Element master) {
        switch (master.redirectTo) {
            case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Event :
                return Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Event);
            case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Gacha :
                return true;
            case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Guild :
                return Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Guild);
            case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Story :
                return true;
            case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.UpgradeChara :
                return Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.CharaUpgrade);
            case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.UpgradeWeapon :
                return Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.WeaponUpgrade);
            case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Expedition :
                return Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Expedition);
        }
        return true;
    }

    private void LoadMasterHomeBanner() {
        this.bannerList = new List<HomeEventBannerWidget.BannerData>();
        int now = ServerTime.now;
        var originalList = new List<HomeBanner.Element>();
        this.nextUpdate = int.MaxValue;
        // Each entry must pass the open window, the gacha check (gacha type only) and the tutorial
        // check, in that order.
        foreach (Jalsato.Service.Noraneco.Master.HomeBanner.Element element in HomeBanner.instance) {
            if (!this.IsOpen(now, element)) {
                continue;
            }
            if (element.type == Jalsato.Service.Noraneco.Master.HomeBanner.Type.Gacha) {
                if (!this.ValidateGachaData(now, element.masterId)) {
                    continue;
                }
            }
            if (!this.CheckTutorial(element)) {
                continue;
            }
            originalList.Add(element);
            // Only entries that pass every filter add their close time, so nextUpdate is the
            // earliest expiry among the kept entries.
            int closeTime = ServerTime.UtcToUnixTime(element.closeAt);
            if (closeTime < this.nextUpdate) {
                this.nextUpdate = closeTime;
            }
        }
        if (originalList.Count > 0) {
            originalList.Sort(delegate(HomeBanner.Element a, HomeBanner.Element b) {
                // Sorts by descending priority: an entry with priority 10 comes before one with
                // priority 3.
                return b.priority - a.priority;
            });
            foreach (HomeBanner.Element masterHomeBanner in originalList) {
                // Creating a BannerData starts the asynchronous sprite load for that entry.
                this.bannerList.Add(new HomeEventBannerWidget.BannerData(masterHomeBanner));
            }
        }
        // Stays hidden until ShowBanner confirms that at least one sprite loaded.
        this.banner.gameObject.SetActive(false);
        this.bannerFrame.gameObject.SetActive(false);
        this.SetBanner();
    }

    private void SetBanner() {
        // Unity's overloaded == reports a destroyed component as null, so a destroyed widget
        // starts no coroutine.
        if (this == null) {
            return;
        }
        // The coroutine runs on GameSceneManager, not on this widget, which is why OnDestroy stops
        // it explicitly.
        this.showBannerCoroutine = GameSceneManager.Instance.StartCoroutine(this.ShowBanner());
    }

    /// <summary>
    /// The current banner sits at x 0 and takes the tap action. The next one waits at x 600, off to
    /// the right, for GoNext to slide it in. With a single banner both arguments are the same
    /// entry.
    /// </summary>
    private void SetBannerData(HomeEventBannerWidget.BannerData bannerData, HomeEventBannerWidget.BannerData nextBannerData) {
        this.banner.sprite = bannerData.bannerSprite;
        this.banner.color = Color.white;
        this.bannerButton.onUpAction = bannerData.onTap;
        this.banner.rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
        this.bannerNext.sprite = nextBannerData.bannerSprite;
        this.bannerNext.color = Color.white;
        this.bannerNext.rectTransform.anchoredPosition = new Vector2(600.0f, 0.0f);
    }

    private void GoNext() {
        // With no banner or only one there is nothing to rotate.
        if (this.bannerList.Count <= 1) {
            return;
        }
        // Taps do nothing during the slide; SetBannerData gives the new banner its action when the
        // tween completes.
        this.bannerButton.onUpAction = delegate() {
        };
        // Both images move 600 units left over 0.9 seconds: the current one to -600 and the next
        // one to 0.
        LeanTween.moveX(this.banner.rectTransform, -600.0f, 0.9f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.moveX(this.bannerNext.rectTransform, 0.0f, 0.9f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate() {
            // Example with 3 banners at index 2: currentIndex wraps to 0 and the next image is
            // prepared from index 1.
            this.currentIndex = this.GetIndex(this.currentIndex + 1);
            int index = this.currentIndex;
            int nextIndex = this.GetIndex(this.currentIndex + 1);
            this.SetBannerData(this.bannerList[index], this.bannerList[nextIndex]);
        });
    }

    private void NextBanner() {
        // bannerList is null until OnGachaInfoReady has run, so before that each six-second tick
        // only hides the carousel.
        if (this.bannerList != null && this.bannerNext != null && this.banner != null) {
            this.GoNext();
        }
        else {
            this.Init();
        }
    }

    private IEnumerator ShowBanner() {
        // Waits one frame at a time until every sprite callback has fired, and stops if the widget
        // is destroyed.
        foreach (HomeEventBannerWidget.BannerData data in this.bannerList) {
            if (this == null) {
                yield break;
            }
            while ( !data.loaded ) {
                yield return null;
            }
        }
        var removeList = new List<int>();
        int index = 0;
        foreach (HomeEventBannerWidget.BannerData data in this.bannerList) {
            if (data.bannerSprite == null) {
                removeList.Add(index);
            }
            index++;
        }
        // Indices were collected in ascending order, so removing from the highest first keeps the
        // lower ones valid. Example: for indices 1 and 3, index 3 goes first, then index 1.
        removeList.Reverse();
        foreach (int removeIndex in removeList) {
            this.bannerList.RemoveAt(removeIndex);
        }
        if (this.bannerList.Count > 0) {
            this.banner.gameObject.SetActive(true);
            this.bannerFrame.gameObject.SetActive(true);
            // currentIndex can exceed the shortened list, so GetIndex wraps it back to 0.
            int index2 = this.GetIndex(this.currentIndex);
            int nextIndex = this.GetIndex(this.currentIndex + 1);
            this.SetBannerData(this.bannerList[index2], this.bannerList[nextIndex]);
        }
        // Clearing the handle tells OnDestroy there is nothing left to stop.
        this.showBannerCoroutine = null;
    }

    /// <summary>
    /// The window is half-open and compared in JST: a banner shows from openAt inclusive up to, but
    /// not including, closeAt.
    /// </summary>
    private bool IsOpen(int now, Jalsato.Service.Noraneco.Master.HomeBanner.Element masterHomeBanner) {
        DateTime nowJst = ServerTime.ToJstDateTime(now);
        DateTime openAt = ServerTime.UtcToJstDateTime(masterHomeBanner.openAt);
        DateTime closeAt = ServerTime.UtcToJstDateTime(masterHomeBanner.closeAt);
        return (openAt <= nowJst) && (nowJst < closeAt);
    }

    /// <summary>
    /// Wraps only one step past either end: -1 gives the last index, and Count or any larger value
    /// gives 0.
    /// </summary>
    private int GetIndex(int index) {
        if (index < 0) {
            index = this.bannerList.Count - 1;
        }
        else if (this.bannerList.Count <= index) {
            index = 0;
        }
        return index;
    }

    private void Update() {
        // After the earliest close time the carousel is hidden on every frame, until a rebuild
        // through OnGachaInfoReady sets a later time.
        if (this.nextUpdate < ServerTime.now) {
            this.Init();
        }
        // Rotation is timed: after more than six seconds NextBanner runs and the timer restarts at
        // zero.
        if (this.time > 6f) {
            this.NextBanner();
            this.time = 0f;
        }
        this.time += Time.deltaTime;
    }

    private void OnDestroy() {
        if (this.showBannerCoroutine != null) {
            GameSceneManager.Instance.StopCoroutine(this.showBannerCoroutine);
        }
    }

    /// <summary>
    /// One carousel entry holding its master record, the loaded sprite and the tap action; the tap
    /// action is set only when a sprite loads.
    /// </summary>
    public class BannerData {
        public Jalsato.Service.Noraneco.Master.HomeBanner.Element masterBanner;
        public Action onTap = null;
        public Sprite bannerSprite = null;
        /// <summary>
        /// Set to true when the sprite callback fires, whether or not a sprite arrived; ShowBanner
        /// polls it.
        /// </summary>
        public bool loaded {
            get;
            private set;
        }

        public BannerData(Jalsato.Service.Noraneco.Master.HomeBanner.Element masterBanner) {
            this.loaded = false;
            this.masterBanner = masterBanner;
            this.LoadBanner(masterBanner);
        }

        private void LoadBanner(Jalsato.Service.Noraneco.Master.HomeBanner.Element masterHomeBanner) {
            var assetName = masterHomeBanner.assetName;
            var path = UIUtility.GetHomeBannerAssetBundlePath(assetName);
            // A null sprite leaves bannerSprite and onTap null, and ShowBanner then drops the
            // entry.
            AssetLoader.GetSprite(path, assetName, delegate(Sprite sprite) {
                this.loaded = true;
                if (sprite != null) {
                    this.bannerSprite = sprite;
                    this.onTap = delegate() {
                        this.ChangeScene(masterHomeBanner.masterId, masterHomeBanner.redirectTo);
                    };
                }
            });
        }

        /// <summary>
        /// For the lockable functions the unlock state is checked again at tap time, and a lock
        /// message shows instead of a scene change. Only Gacha passes the banner's masterId on.
        /// </summary>
        private void ChangeScene(int id, Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo redirectTo) {
            switch (redirectTo) {
                case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Event:
                    if (Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Event)) {
                        SceneChangeUtility.ChangeEventQuestScene(true);
                    }
                    else {
                        this.OpenLockMessage();
                    }
                    break;
                case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Gacha:
                    SceneChangeUtility.ChangeGachaScene(GachaScene.State.Gacha, id, true);
                    break;
                case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Guild:
                    if (Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Guild)) {
                        SceneChangeUtility.ChangeGuildScene(true);
                    }
                    else {
                        this.OpenLockMessage();
                    }
                    break;
                case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Story:
                    SceneChangeUtility.ChangeQuestMapScene(true);
                    break;
                case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.UpgradeChara:
                    if (Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.CharaUpgrade)) {
                        SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterUpgrade, true);
                    }
                    else {
                        this.OpenLockMessage();
                    }
                    break;
                case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.UpgradeWeapon:
                    if (Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.WeaponUpgrade)) {
                        SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponUpgradeList, true);
                    }
                    else {
                        this.OpenLockMessage();
                    }
                    break;
                case Jalsato.Service.Noraneco.Master.HomeBanner.RedirectTo.Expedition:
                    if (Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.Expedition)) {
                        SceneChangeUtility.ChangeExpeditionScene(true);
                    }
                    else {
                        this.OpenLockMessage();
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens a warning modal with the localized lock title, description and OK label, and no
        /// callbacks.
        /// </summary>
        private void OpenLockMessage() {
            var modal = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "warning");
            modal.SetMessageOKMode(MasterText.Localize("home_banner_lock_title"), MasterText.Localize("home_banner_lock_desc"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
        }
    }
}
}
