/*
 * Runs the guild shop screen: Show stores the view to fade back to, claims the temporary
 * background and frame, and requests the shop lineup. A successful reply fills the item and
 * time-left widgets and records the lineup's expiry, which Update polls so an expired lineup is
 * fetched again. While the shop is faded in it listens to the player's gc changes to refresh which
 * items can be bought, and FadeOut removes that listener.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class GuildShopController : NoranecoViewController
    {
        public GuildTitleWidget guildTitle;
        public GuildItemWidget guildItem;

        public GuildTabWidget guildTab;
        public GuildTimeLeftWidget guildTimeLeft;

        public CanvasGroup canvasGroup;

        private CommonFrameController commonFrameController;
        private TemporaryBackgroundController backgroundController;
        private Canvas canvas;

        /// <summary>
        /// Expiry of the current lineup in ServerTime units; 0 means no lineup has been loaded yet,
        /// so Update does nothing.
        /// </summary>
        private int lineupExpireAt = 0;

        private CanvasGroup fromCanvasGroup;

        protected override void Awake()
        {
            // Draws at order 110, one above the background canvas that Init sets to 109.
            GetComponent<Canvas>().sortingOrder = 110;
            base.Awake();
        }

        public void Init()
        {
            backgroundController = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            backgroundController.gameObject.SetActive(true);
            canvas = backgroundController.GetComponent<Canvas>();
            canvas.sortingOrder = 109;

            commonFrameController = (CommonFrameController)Jalsato.Service.Common.UIManager.instance.GetView("commonFrame", null);
            commonFrameController.SetGuildMode();
        }

        void ShowGuildShop()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            guildItem.gameObject.SetActive(false);
            GameDataManager.Instance.player.GetGuildShopInfo(
                (ErrorCode error, Player.PlayerGuildShop info) =>
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                    if (error == ErrorCode.Ok)
                    {
                        this.lineupExpireAt = info.expireAt;

                        guildItem.gameObject.SetActive(true);
                        guildItem.Init(info);
                        guildTimeLeft.Init(lineupExpireAt);
                    }
                    else
                    {
                        // On failure the items stay hidden and a modal with an empty title and
                        // message and a localized OK button is shown.
                        ModalWindowSController modalWindowS = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
                        modalWindowS.SetMessageOKMode(string.Empty, string.Empty, MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
                    }
                }
            );
        }

        /// <summary>
        /// When the lineup expires, e.g. expireAt 1000 and now 1001, the field becomes int.MaxValue
        /// so the refetch fires once; a successful reply writes the new expiry, while a failed one
        /// leaves MaxValue and polling stops.
        /// </summary>
        void Update()
        {
            int now = ServerTime.now;
            if (lineupExpireAt != 0 && lineupExpireAt < now)
            {
                lineupExpireAt = int.MaxValue;

                ShowGuildShop();
            }
        }

        /// <summary>
        /// Must run before FadeIn and FadeOut, which use fromCanvasGroup and the background
        /// controller set here.
        /// </summary>
        public void Show(CanvasGroup fromCanvasGroup)
        {
            this.fromCanvasGroup = fromCanvasGroup;

            Init();
            ShowGuildShop();
        }

        /// <summary>
        /// The gc value is unused; any change just re-evaluates which items are buyable. The this
        /// != null test uses Unity's overloaded comparison, which is false once the object is
        /// destroyed.
        /// </summary>
        private void Register(int gc)
        {
            if (this != null && guildItem != null)
            {
                guildItem.RefreshCanBuy();
            }
        }

        public void FadeIn(Action onFinish = null)
        {
            backgroundController.SetBackground(Singleton<GuildHome3DManager>.Instance.GetCaptureHome());
            backgroundController.gameObject.SetActive(true);
            backgroundController.animator.Play("ShowStart");
            // Pairs with the removal in FadeOut, so each FadeIn should be matched by one FadeOut.
            GameDataManager.Instance.player.gc.onChange += Register;
            StartCoroutine(Swap(fromCanvasGroup, canvasGroup, onFinish));
        }

        public void FadeOut(Action onFinish = null)
        {
            backgroundController.SetBackground(Singleton<GuildHome3DManager>.Instance.GetCaptureHome());
            backgroundController.gameObject.SetActive(true);
            backgroundController.animator.Play("HideStart");
            GameDataManager.Instance.player.gc.onChange -= Register;
            // The background stays active through the fade and is turned off only after onFinish
            // runs.
            StartCoroutine(Swap(canvasGroup, fromCanvasGroup, () => {
                if (onFinish != null)
                {
                    onFinish();
                }
                backgroundController.gameObject.SetActive(false);
            }));
        }

        /// <summary>
        /// Same cross-fade as the ranking screen's: neither group blocks raycasts during the fade,
        /// and only toCG does at the end.
        /// </summary>
        IEnumerator Swap(CanvasGroup fromCG, CanvasGroup toCG, Action onFinish)
        {
            fromCG.interactable = true;
            fromCG.blocksRaycasts = false;
            toCG.interactable = true;
            toCG.blocksRaycasts = false;

            float time = 0;
            float interval = UIConstants.GUILD_HOME_FADE;

            while (time < interval)
            {
                yield return null;
                var t = time / interval;
                fromCG.alpha = 1.0f - t;
                toCG.alpha = t;
                time += Time.deltaTime;
            }

            fromCG.alpha = 0;
            toCG.alpha = 1;

            fromCG.interactable = true;
            fromCG.blocksRaycasts = false;
            toCG.interactable = true;
            toCG.blocksRaycasts = true;

            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
}
