/*
 * Runs the title screen: version and user ID labels, a support button that opens a modal window,
 * and a pulsing tap-to-start prompt. Events stay blocked from Awake until ShowTapToStart, and are
 * blocked again once the tap has been handled. An account transfer object, created from the
 * support modal's callback, is advanced each frame in OnUpdate until it reports exited, then
 * dropped.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using System;
    using UnityEngine;

    public class TitleController : NoranecoViewController
    {
        public TitleBackgroundWidget titleBackground;
        public TitleInfomationWidget titleInformation;
        public TitleProgressBarWidget titleProgress;
        public TitleSupportButtonWidget titleSupportButton;
        public TitleTapToStartWidget titleTapToStart;
        public TitleGooglePlayAssetWidget googlePlayWidget;
        public Action onTapToStart;
        public CanvasGroup tapToStartImage;
        private AccountTransfer _accountTransfer;

        protected override void Awake()
        {
            base.Awake();
            base.shouldBlockEvent = true;
            this.titleBackground = base.GetComponentInChildren<TitleBackgroundWidget>();
            if (this.googlePlayWidget == null)
            {
                this.googlePlayWidget = base.GetComponentInChildren<TitleGooglePlayAssetWidget>();
            }
            this.googlePlayWidget.gameObject.SetActive(false);
            this.googlePlayWidget.gameObject.SetActive(true);
            // The widget's mode follows whether the platform's local user is signed in when the
            // screen wakes.
            this.googlePlayWidget.Switch(Social.localUser.authenticated);
            if (this.titleTapToStart != null)
            {
                // The start button is wired here but kept hidden until ShowTapToStart.
                this.titleTapToStart.titleTapToStartButton.onUpAction = new Action(this.TapToStart);
                this.titleTapToStart.gameObject.SetActive(false);
            }
            this.titleSupportButton.support.interactable = true;
            // Each support tap opens a new modal; its callback replaces any account transfer
            // already in progress.
            this.titleSupportButton.support.onUpAction = delegate {
                (UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController).SetSupportMode(delegate {
                    this._accountTransfer = new AccountTransfer();
                });
            };
        }

        public void Init(Action onTapToStart)
        {
            this.onTapToStart = onTapToStart;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (this._accountTransfer != null)
            {
                this._accountTransfer.Update();
                if (this._accountTransfer.exited)
                {
                    this._accountTransfer = null;
                }
            }
        }

        public void SetBuildVersion(string buildVersion)
        {
            // For example "1.2.3" becomes "Ver.1.2.3".
            this.titleInformation.version.text = string.Format("Ver.{0}", buildVersion);
        }

        public void SetUserID(int userId)
        {
            // For example 42 becomes "ID:42".
            this.titleInformation.userId.text = string.Format("ID:{0}", userId);
        }

        public void ShowTapToStart()
        {
            base.shouldBlockEvent = false;
            this.titleTapToStart.gameObject.SetActive(true);
            // Fades the prompt to alpha 0 over 1.5 seconds and back, looping with no end.
            LeanTween.alphaCanvas(this.tapToStartImage, 0f, 1.5f).setLoopPingPong().setEaseInOutCubic();
        }

        /// <summary>
        /// The null check lets the tap pass when Init was never called; events are blocked after
        /// the callback runs.
        /// </summary>
        private void TapToStart()
        {
            if (this.onTapToStart != null)
            {
                this.onTapToStart();
            }
            base.shouldBlockEvent = true;
        }
    }
}
