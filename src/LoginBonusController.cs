/*
 * Plays the sequence of login bonus presentations. Init receives a stack of LoginBonusData,
 * creates render textures for the two effect cameras and starts PerformLoginBonus. That coroutine
 * pops the entries one at a time and runs a presentation for each kind: beginner and weekly
 * bonuses show the item board and then a reward modal, while total and special bonuses open a
 * treasure box and then a reward modal. Every presentation advances by waiting on a local next
 * flag that button, box or modal callbacks set. When the stack is empty the view closes and calls
 * onClose. OpenDetail and CloseDetail are handed to the item list widget and switch between the
 * character-detail camera and the home world camera while this view is faded out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.LoginBonus;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;
using Object = Jalsato.Service.Noraneco.Master.Object;

namespace Jalsato.Service.Noraneco
{
    public class LoginBonusController : NoranecoViewController
    {
        public UIButton okButton;
        public LoginBonusBaseWidget baseWidget;
        public LoginBonusItemListWidget itemListWidget;
        public Camera effectCamera;
        public Camera titleEffectCamera;
        public RenderTexture renderTexture;
        public RenderTexture renderTextureTitle;

        /// <summary>
        /// Entries come out of the stack last-in, first-out, so they are presented in the reverse
        /// of the order they were pushed.
        /// </summary>
        private Stack<LoginBonusData> loginBonusStack;
        /// <summary>
        /// Character sprites keyed by asset name, looked up by GetMainRewardCharacter.
        /// </summary>
        private Dictionary<string, Sprite> loginBonusCharaDict;
        private Action onClose;
        private CanvasGroup canvasGroup;
        private Camera cameraUI;
        
        protected override void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            Canvas canvas = GetComponent<Canvas>();
            // Sorting order 9001 places this canvas below the loading screen's 14100.
            canvas.sortingOrder = 9001;
        }

        /// <summary>
        /// Passing a null action, as Init does, shows the button with no release handler.
        /// </summary>
        private void SetNextButton(bool enable, Action action)
        {
            if(okButton != null)
            {
                okButton.gameObject.SetActive(enable);
                okButton.onUpAction = action;
            }
        }

        public void Init(Dictionary<string, Sprite> bgDict, Dictionary<string, Sprite> charaDict, Stack<LoginBonusData> loginBonusStack, Action onClose)
        {
            // An 80% opaque black backdrop; its UIButton is disabled so that tapping the backdrop
            // does nothing.
            var modal = AddModalBackground(new Color(0.0f, 0.0f, 0.0f, 0.8f), null);
            modal.GetComponent<UIButton>().enabled = false;
            effectCamera.backgroundColor = new Color(0, 0, 0, 1);
            // 256x256 for the item effects and a wide 1024x128 strip for the title effect, each
            // with a 24-bit depth buffer.
            renderTexture = new RenderTexture(256, 256, 24, RenderTextureFormat.ARGB32);
            renderTextureTitle = new RenderTexture(1024, 128, 24, RenderTextureFormat.ARGB32);
            renderTexture.name = "effectParticle";
            renderTextureTitle.name = "titleEffectParticle";
            effectCamera.targetTexture = renderTexture;
            // A culling mask of 1 << layer index makes the camera render only the LoginBonusEffect
            // layer; for example, layer 8 gives mask 256.
            effectCamera.cullingMask = 1 << LayerMask.NameToLayer("LoginBonusEffect");
            titleEffectCamera.targetTexture = renderTextureTitle;
            titleEffectCamera.cullingMask = 1 << LayerMask.NameToLayer("LoginBonusEffect");
            this.onClose = onClose;

            loginBonusCharaDict = charaDict;
            this.loginBonusStack = loginBonusStack;

            SetNextButton(true, null);
            itemListWidget.gameObject.SetActive(false);

            StartCoroutine(PerformLoginBonus());
        }

        private IEnumerator PerformLoginBonus()
        {
            // The flags are tested in this order. An entry with none of them set gets only
            // baseWidget.Init and moves on without any wait.
            while(loginBonusStack.Count > 0)
            {
                var loginBonusData = loginBonusStack.Pop();
                baseWidget.Init(renderTextureTitle, loginBonusData);
                if(loginBonusData.isBeginner)
                {
                    yield return StartCoroutine(PerformBeginnerLoginBonus(loginBonusData));
                }
                else if(loginBonusData.isWeek)
                {
                    yield return StartCoroutine(PerformWeekLoginBonus(loginBonusData));
                }
                else if(loginBonusData.isTotal)
                {
                    yield return StartCoroutine(PerformTotal(loginBonusData));
                }
                else if(loginBonusData.isSpecial1 || loginBonusData.isSpecial2 || loginBonusData.isSpecial3)
                {
                    yield return StartCoroutine(PerformSpecial(loginBonusData));
                }
            }
            // A short pause so the last exit animation can play before the view is removed.
            yield return new WaitForSeconds(0.3f);
            Close();
        }

        /// <summary>
        /// Total bonus: the treasure box view is created and preloaded before Init. The first wait
        /// ends on the box's completion callback and the second on the reward modal, and the box
        /// view is removed after a 0.2 s exit animation.
        /// </summary>
        private IEnumerator PerformTotal(LoginBonusData data)
        {
            okButton.gameObject.SetActive(false);
            bool next = false;
            
            // ボックス初期化
            var openTreasureBox = UIManager.instance.AddView("openTreasureBox") as OpenTreasureBoxController;
            // Yielding the preload waits until the Rare box is ready before it is configured and
            // animated.
            yield return openTreasureBox.PreloadTreasureBox(FullScreenTreasureBoxWidget.BoxRank.Rare);

            openTreasureBox.SetShowBg(false);
            openTreasureBox.Init(FullScreenTreasureBoxWidget.BoxRank.Rare, () => next = true);
            baseWidget.InitForTotal(data);

            baseWidget.OnEntryAnimation();
            openTreasureBox.OnEntryAnimation();

            while(!next)
            {
                yield return null;
            }
            // Reset so that the next wait blocks until the modal answers.
            next = false;

            const string TitleTagId = "login_bonus_title_0003"; // ボーナス「累積報酬」
            ModalWindowSController modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            // Both of the first two callbacks set next, so either way of dismissing the modal
            // continues the sequence; the third callback plays the reward sound.
            modal.SetItemLoginMode(
                MasterText.Localize(TitleTagId),
                data,
                () => next = true,
                () => next = true,
                () => NoranecoSoundEngine.GetInstance().Play("se_home_loginbonus", false, 0.5f)
            );
            while(!next)
            {
                yield return null;
            }

            openTreasureBox.OnExitAnimation();
            baseWidget.OnExitAnimation();
            yield return new WaitForSeconds(0.2f);
            
            // ボックス削除
            UIManager.instance.RemoveView(openTreasureBox);
        }

        /// <summary>
        /// Same flow as PerformTotal, including baseWidget.InitForTotal, but with a different title
        /// and sound.
        /// </summary>
        private IEnumerator PerformSpecial(LoginBonusData data)
        {
            okButton.gameObject.SetActive(false);
            bool next = false;
            
            // ボックス初期化
            var openTreasureBox = UIManager.instance.AddView("openTreasureBox") as OpenTreasureBoxController;
            yield return openTreasureBox.PreloadTreasureBox(FullScreenTreasureBoxWidget.BoxRank.Rare);

            openTreasureBox.SetShowBg(false);
            openTreasureBox.Init(FullScreenTreasureBoxWidget.BoxRank.Rare, () => next = true);
            baseWidget.InitForTotal(data);

            baseWidget.OnEntryAnimation();
            openTreasureBox.OnEntryAnimation();

            while(!next)
            {
                yield return null;
            }
            next = false;

            const string TitleTagId = "login_bonus_title_0004";
            ModalWindowSController modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            modal.SetItemLoginMode(
                MasterText.Localize(TitleTagId),
                data,
                () => next = true,
                () => next = true,
                () => NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f)
            );
            while(!next)
            {
                yield return null;
            }

            openTreasureBox.OnExitAnimation();
            baseWidget.OnExitAnimation();
            yield return new WaitForSeconds(0.2f);
            
            // ボックス削除
            UIManager.instance.RemoveView(openTreasureBox);
        }

        /// <summary>
        /// Weekly bonus: the item list is moved 120 units up, and the single frame yield after
        /// Setup lets that setup take effect before the board is filled.
        /// </summary>
        private IEnumerator PerformWeekLoginBonus(LoginBonusData data)
        {
            okButton.gameObject.SetActive(false);
            bool next = false;
            itemListWidget.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 120.0f);
            itemListWidget.Setup(renderTexture);
            yield return null;

            ShowBoardWeek(data);
            NoranecoSoundEngine.GetInstance().Play("se_home_login_bonus_window", false, 0.5f);

            baseWidget.OnEntryAnimation();
            itemListWidget.OnEntryAnimation();
            itemListWidget.OnShowEffect();

            // Timing: the today effect plays 0.4 s after the entry animations, and the modal opens
            // 1.0 s after that.
            yield return new WaitForSeconds(0.4f);

            itemListWidget.PlayEffectToday();
            
            yield return new WaitForSeconds(1.0f);
            
            const string TitleTagId = "login_bonus_title_0002"; // ボーナス「連続ログイン報酬」
            ModalWindowSController modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            modal.SetItemLoginMode(
                MasterText.Localize(TitleTagId),
                data,
                () => next = true,
                () => next = true,
                () => NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f)
            );
            while(!next)
            {
                yield return null;
            }

            // After the modal, today's slot is marked. The OK button is shown at once, but its
            // action that sets next is attached only after the 0.25 s pause and sound.
            okButton.gameObject.SetActive(true);
            itemListWidget.PlayMarkToday();
            itemListWidget.OnHideEffect();
            yield return new WaitForSeconds(0.25f);
            NoranecoSoundEngine.GetInstance().Play("se_home_loginbonus", false, 0.5f);
            next = false;
            SetNextButton(true, () => next = true);
            while(!next)
            {
                yield return null;
            }
            okButton.gameObject.SetActive(false);
            baseWidget.OnExitAnimation();
            itemListWidget.OnExitAnimation();
            yield return new WaitForSeconds(0.2f);
        }

        /// <summary>
        /// Beginner bonus: the same flow as the weekly one, except that the item list is cleared
        /// and placed at the origin first, and tab taps stay disabled until later.
        /// </summary>
        private IEnumerator PerformBeginnerLoginBonus(LoginBonusData data)
        {
            itemListWidget.Clear();
            okButton.gameObject.SetActive(false);
            itemListWidget.EnableTapTab(false);
            bool next = false;
            itemListWidget.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
            itemListWidget.Setup(renderTexture);
            yield return null;

            ShowBoardBeginner(data);
            NoranecoSoundEngine.GetInstance().Play("se_home_login_bonus_window", false, 0.5f);

            baseWidget.OnEntryAnimation();
            itemListWidget.OnEntryAnimation();
            itemListWidget.OnShowEffect();

            yield return new WaitForSeconds(0.4f);

            itemListWidget.PlayEffectToday();

            yield return new WaitForSeconds(1.0f);

            const string TitleTagId = "login_bonus_title_0001"; // ボーナス「はじめて」
            ModalWindowSController modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            modal.SetItemLoginMode(
                MasterText.Localize(TitleTagId),
                data,
                () => next = true,
                () => next = true,
                () => NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f)
            );
            while(!next)
            {
                yield return null;
            }

            okButton.gameObject.SetActive(true);
            itemListWidget.PlayMarkToday();
            itemListWidget.OnHideEffect();
            yield return new WaitForSeconds(0.25f);
            NoranecoSoundEngine.GetInstance().Play("se_home_loginbonus", false, 0.5f);
            next = false;
            SetNextButton(true, () => next = true);
            // Tab taps are enabled only 0.8 s after the OK button becomes live.
            yield return new WaitForSeconds(0.8f);
            itemListWidget.EnableTapTab(true);
            while(!next)
            {
                yield return null;
            }
            okButton.gameObject.SetActive(false);
            baseWidget.OnExitAnimation();
            itemListWidget.OnExitAnimation();
            yield return new WaitForSeconds(0.2f);
        }

        /// <summary>
        /// Two master lookups: the object's masterAssetId, held here in masterObjectId, selects the
        /// Asset whose assetName keys the dictionary. Returns null when that sprite was not
        /// supplied.
        /// </summary>
        private Sprite GetMainRewardCharacter(LoginBonusData loginBonusData)
        {
            int masterObjectId = MasterWrapperBase<Object, Object.Element, int>.Get(loginBonusData.master.masterObjectId).masterAssetId;
            string assetName = MasterWrapperBase<Asset, Asset.Element, int>.Get(masterObjectId).assetName;
            if(loginBonusCharaDict.ContainsKey(assetName))
            {
                return loginBonusCharaDict[assetName];
            }
            return null;
        }

        /// <summary>
        /// Keeps the master elements of the given type. Week elements must also be inside their
        /// open window, compared as Unix seconds with both ends inclusive: with now = 1000, openAt
        /// = 1000 and closeAt = 1000, the element is kept.
        /// </summary>
        private List<Master.LoginBonus.Element> GetElementList(Master.LoginBonus.Type type)
        {
            var now = ServerTime.now;
            var resultList = new List<Master.LoginBonus.Element>();
            var masterList = MasterWrapperBase<Master.LoginBonus, Master.LoginBonus.Element, int>.instance;
            foreach(var element in masterList)
            {
                if(element.type != type)
                {
                    continue;
                }
                if(type == Master.LoginBonus.Type.Week)
                {
                    // 配置画面Openチェック
                    int openAt = ServerTime.UtcToUnixTime(element.openAt);
                    if(now < openAt)
                    {
                        continue;
                    }
                    // 配置画面Closeチェック
                    int closeAt = ServerTime.UtcToUnixTime(element.closeAt);
                    if(closeAt < now)
                    {
                        continue;
                    }
                }
                resultList.Add(element);
            }
            return resultList;
        }

        /// <summary>
        /// Keeps elements whose requirement is greater than 1 and an exact multiple of
        /// UIConstants.WEEK.
        /// </summary>
        private List<Master.LoginBonus.Element> GetMainItemList(List<Master.LoginBonus.Element> list)
        {
            List<Master.LoginBonus.Element> result = new List<Master.LoginBonus.Element>();
            
            foreach (Master.LoginBonus.Element e in list)
            {
                if (e.requirement > 1 && e.requirement % UIConstants.WEEK == 0)
                {
                    result.Add(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Today's master requirement is used as the current login count, and the last filtered
        /// element is passed as the final reward, so the Beginner list must not be empty.
        /// </summary>
        public void ShowBoardBeginner(LoginBonusData loginBonusData)
        {
            int currentLoginCount = loginBonusData.master.requirement;

            itemListWidget.gameObject.SetActive(true);
            var elementList = GetElementList(Master.LoginBonus.Type.Beginner);
            itemListWidget.InitForBeginner(currentLoginCount, elementList, OpenDetail, CloseDetail);

            baseWidget.InitForBeginner(loginBonusData, elementList.Count, elementList[elementList.Count - 1]);

            List<Sprite> petSpriteList = new List<Sprite>();
            petSpriteList.Add(GetMainRewardCharacter(loginBonusData));
        }

        /// <summary>
        /// Unlike the beginner board, baseWidget is initialized here before the item list.
        /// </summary>
        public void ShowBoardWeek(LoginBonusData loginBonusData)
        {
            int currentLoginCount = loginBonusData.master.requirement;
            
            itemListWidget.gameObject.SetActive(true);
            var elementList = GetElementList(Master.LoginBonus.Type.Week);
            baseWidget.InitForWeek(loginBonusData, elementList.Count, elementList[elementList.Count - 1]);
            itemListWidget.InitForWeek(currentLoginCount, elementList, OpenDetail, CloseDetail);
            
            List<Sprite> petSpriteList = new List<Sprite>();
            petSpriteList.Add(GetMainRewardCharacter(loginBonusData));
        }

        /// <summary>
        /// Destroys the effect camera and its texture, removes this view, and only then calls
        /// onClose.
        /// </summary>
        private void Close()
        {
            Destroy(effectCamera.gameObject);
            Destroy(renderTexture);
            UIManager.instance.RemoveView(this);
            if(onClose != null)
            {
                onClose();
            }
        }

        /// <summary>
        /// Creates CameraUI on first use under the UI container, rendering the Default and UI
        /// layers. It then fades this view out with input off, hides home, switches the frame to
        /// character-detail mode and passes the camera by ref for setup.
        /// </summary>
        private void OpenDetail()
        {
            if(cameraUI==null)
            {
                GameObject cameraUIObject = new GameObject("CameraUI");
                cameraUI = cameraUIObject.AddComponent< Camera >();
                cameraUI.transform.SetParent(UIManager.instance.Container, false);
                cameraUI.cullingMask = 
                    1 << LayerMask.NameToLayer("Default") | 
                    1 << LayerMask.NameToLayer("UI");
            }
                
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            var home = UIManager.instance.GetView("home") as HomeController;
            home.gameObject.SetActive(false);
            var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
            commonFrame.SetCharaDetailMode();
            UIUtility.SetupCharaDetailCamera(ref cameraUI);
        }
        /// <summary>
        /// Reverses OpenDetail: moves the camera back to the home view, restores this view's alpha
        /// and input, and shows home in home mode.
        /// </summary>
        private void CloseDetail()
        {
            SetupWorldCamera();
            canvasGroup.alpha = 1;
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
            var home = UIManager.instance.GetView("home") as HomeController;
            home.gameObject.SetActive(true);
            var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
            commonFrame.SetHomeMode();
        }
        private void SetupWorldCamera()
        {
            if(cameraUI == null)
            {
                GameObject cameraUIObject = new GameObject("CameraUI");
                cameraUI = cameraUIObject.AddComponent< Camera >();
                cameraUI.transform.SetParent(UIManager.instance.Container, false);
                cameraUI.cullingMask = 
                    1 << LayerMask.NameToLayer("Default") | 
                    1 << LayerMask.NameToLayer("UI");
            }
            
            // Uses the first camera location of the home info.
            HomeInfo.CameraLocation location = Singleton<Home3DManager>.Instance.homeInfo.cameraList[0];
            cameraUI.backgroundColor = Color.black;
            cameraUI.orthographic = false;
            // The vertical field of view is scaled by 16:9 over the actual aspect: 60 at 16:9
            // stays 60, while 60 at 4:3 becomes 60 × 1.778 / 1.333 = 80.
            cameraUI.fieldOfView = location.fieldOfView * ((16.0f / 9.0f) / cameraUI.aspect);
            cameraUI.transform.position = location.position;
            cameraUI.transform.rotation = location.rotation;
            cameraUI.nearClipPlane = 0.01f;
            cameraUI.farClipPlane = 1000.0f;
            
            cameraUI.gameObject.SetActive(true);
            
            // Home画面表示
            Singleton<Home3DManager>.Instance.Show(true);
            Singleton<Home3DManager>.Instance.ChangeCameraByIndex(0);
            
            // 背景モデルのOFF
            TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            // The temporary background is turned off so that the home 3D scene is what the camera
            // shows.
            background.gameObject.SetActive(false);
        }
    }
}
