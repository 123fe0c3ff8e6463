/*
 * Shows or hides a skip button overlay on a canvas given a fixed sorting order. Init starts it
 * hidden, and SetCallback replaces the button's handler, so only the last handler set runs.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class SkipPerformerController : NoranecoViewController
    {
        public SkipPerformerWidget skipPerformerWidget;

        protected override void Awake()
        {
            base.GetComponent<Canvas>().sortingOrder = 0x2328;
        }

        public void Init()
        {
            this.skipPerformerWidget.Init();
            this.Hide();
        }

        /// <summary>
        /// Alpha is zeroed before deactivating, and Show activates before restoring alpha, so the
        /// widget is never active while fully visible from stale state.
        /// </summary>
        public override void Hide()
        {
            this.skipPerformerWidget.canvasGroup.alpha = 0f;
            this.skipPerformerWidget.gameObject.SetActive(false);
        }

        public void SetCallback(Action onSkip)
        {
            this.skipPerformerWidget.skipButton.button.onUpAction = onSkip;
        }

        public override void Show()
        {
            this.skipPerformerWidget.gameObject.SetActive(true);
            this.skipPerformerWidget.canvasGroup.alpha = 1f;
        }
    }
}
