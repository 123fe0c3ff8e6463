/*
 * Shows a full-screen background with two layers: a panel image, set from a sprite or a Resources
 * path, and a capture image. Showing one layer always hides the other. Each setter also restores
 * the canvas plane distance to 100 before switching layers.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using UnityEngine;
    using UnityEngine.UI;

    public class TemporaryBackgroundController : NoranecoViewController
    {
        private Image backgroundImage;
        private Image backgroundCapture;
        public GameObject panel;
        public GameObject capture;
        public Canvas canvas;
        public Animator animator;

        /// <summary>
        /// The image references are the first Image found under each layer object. The view starts
        /// on the panel layer in the "ShowIdle" animator state.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.backgroundImage = this.panel.GetComponentInChildren<Image>();
            this.backgroundCapture = this.capture.GetComponentInChildren<Image>();
            if (this.canvas == null)
            {
                this.canvas = base.GetComponent<Canvas>();
            }
            this.canvas.planeDistance = 100f;
            if (this.animator == null)
            {
                this.animator = base.GetComponent<Animator>();
            }
            this.ShowImage();
            this.animator.Play("ShowIdle");
        }

        public Image GetCaptureImage()
        {
            return this.backgroundCapture;
        }

        public Image GetImage()
        {
            return this.backgroundImage;
        }

        /// <summary>
        /// Returns an empty string when there is no image or no sprite, so callers can compare
        /// names without null checks.
        /// </summary>
        public string GetSpriteName()
        {
            if ((this.backgroundImage != null) && (this.backgroundImage.sprite != null))
            {
                return this.backgroundImage.sprite.name;
            }
            return string.Empty;
        }

        /// <summary>
        /// "room" loads "UIReservedImage/temp/room"; Resources.Load returns null when nothing is
        /// found there, leaving the panel with no sprite.
        /// </summary>
        public void SetBackground(string location)
        {
            Sprite sprite = Resources.Load<Sprite>(string.Format("UIReservedImage/temp/{0}", location));
            this.backgroundImage.sprite = sprite;
            this.canvas.planeDistance = 100f;
            this.ShowImage();
        }

        public void SetBackground(Sprite sprite)
        {
            this.backgroundImage.sprite = sprite;
            this.canvas.planeDistance = 100f;
            this.ShowImage();
        }

        /// <summary>
        /// Putting a sprite into the capture image also switches the view to the capture layer.
        /// </summary>
        public void SetCaptureImage(Sprite sprite)
        {
            Image captureImage = this.GetCaptureImage();
            captureImage.sprite = sprite;
            this.canvas.planeDistance = 100f;
            this.ShowCaptureImage();
        }

        public void ShowCaptureImage()
        {
            this.panel.gameObject.SetActive(false);
            this.capture.gameObject.SetActive(true);
        }

        public void ShowImage()
        {
            this.panel.gameObject.SetActive(true);
            this.capture.gameObject.SetActive(false);
        }
    }
}
