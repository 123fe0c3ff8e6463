/*
 * Overlays tutorial guidance: a mask, an animated pointing cursor, and either a copy of a target
 * button or a gacha panel under buttonRoot. ShowGuidButton clones the given button at its world
 * position and rotation, so the copy sits exactly over the real one, and Clear destroys the
 * previous copy first. Show and Hide fade the whole frame through canvas alpha and switch the
 * guide button on or off with it.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialFrameController : NoranecoViewController
    {
        public UIImage mask;
        public UIButton gachaButton;
        public RectTransform gacha;
        public RectTransform buttonRoot;
        public ToNextEffectWidget toNextWidget;
        public RectTransform cursorRoot;
        public GameObject buttonObject;
        public UIButton guidButton;
        public CanvasGroup canvasGroup;
        private bool isShowCursor;

        /// <summary>
        /// Children are hidden before base.Awake runs, so the frame starts with no cursor, button
        /// or gacha panel.
        /// </summary>
        protected override void Awake()
        {
            this.toNextWidget.gameObject.SetActive(false);
            this.gacha.gameObject.SetActive(false);
            this.buttonRoot.gameObject.SetActive(false);
            base.Awake();
        }

        public void Clear()
        {
            if (this.buttonObject != null)
            {
                UnityEngine.Object.Destroy(this.buttonObject);
            }
        }

        public void Hide()
        {
            this.canvasGroup.alpha = 0f;
            if (this.guidButton != null)
            {
                this.guidButton.enabled = false;
            }
        }

        public void HideCursor()
        {
            this.toNextWidget.gameObject.SetActive(false);
        }

        /// <summary>
        /// The gacha panel and the button root are mutually exclusive; ShowGuidButton swaps them
        /// back.
        /// </summary>
        public void SetGachaMode()
        {
            this.buttonRoot.gameObject.SetActive(false);
            this.gacha.gameObject.SetActive(true);
        }

        public void Show()
        {
            this.canvasGroup.alpha = 1f;
            if (this.guidButton != null)
            {
                this.guidButton.enabled = true;
            }
        }

        /// <summary>
        /// If a cursor animation is already running it is cancelled before restarting, so two
        /// animations never overlap.
        /// </summary>
        public void ShowCursor(Vector3 targePosition, float rotation = 0)
        {
            if (this.isShowCursor)
            {
                this.toNextWidget.Cancel();
            }
            this.isShowCursor = true;
            this.toNextWidget.gameObject.SetActive(true);
            this.toNextWidget.Exec();
            this.cursorRoot.position = targePosition;
            // Rotation is in degrees about z; 90 turns the cursor a quarter turn counterclockwise.
            this.cursorRoot.localRotation = Quaternion.Euler(new Vector3(0f, 0f, rotation));
        }

        public void ShowGuidButton(GameObject button)
        {
            this.Clear();
            this.buttonRoot.gameObject.SetActive(true);
            this.gacha.gameObject.SetActive(false);
            this.buttonObject = UnityEngine.Object.Instantiate<GameObject>(button);
            // Parenting with worldPositionStays false and then copying the world rotation and
            // position puts the copy exactly over the original under the new parent.
            this.buttonObject.transform.SetParent(this.buttonRoot.transform, false);
            this.buttonObject.transform.rotation = button.transform.rotation;
            this.buttonObject.transform.position = button.transform.position;
            // The first UIButton in the clone becomes the guide button that Show and Hide enable
            // and disable.
            this.guidButton = this.buttonObject.GetComponentInChildren<UIButton>();
            this.guidButton.enabled = true;
        }
    }
}
