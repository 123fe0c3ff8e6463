/*
 * Draws tap effects wherever a touch begins. A pool of four effects, the scene instance plus three
 * clones made in Awake, is rendered by a dedicated camera into a render texture shown through a
 * RawImage. Update converts each new touch into a world point and hands it to the first idle
 * effect. Nothing plays until Init has created the target and set ready. ReleaseRenderTarget frees
 * the texture and hides everything until CreateRenderTarget runs again.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class TapEffectController : NoranecoViewController
    {
        private const int EFFECT_NUM = 4;
        /// <summary>
        /// Any references left unassigned are found by child name; note the camera lives on the
        /// child named "tapArea".
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (this.tapEffect == null)
            {
                this.tapEffect = base.transform.FindChild("tapEffect").GetComponent<UITapEffect>();
            }
            if (this.tapEffectImage == null)
            {
                this.tapEffectImage = base.transform.FindChild("tapEffectImage").GetComponent<RawImage>();
            }
            if (this.tapEffectCamera == null)
            {
                this.tapEffectCamera = base.transform.FindChild("tapArea").GetComponent<Camera>();
            }
            if (this.canvas == null)
            {
                this.canvas = base.GetComponent<Canvas>();
            }
            if (this.tapEffectList == null)
            {
                this.tapEffectList = new List<UITapEffect>();
            }
            // 30000 is a higher sorting order than the other canvases in this document use, so tap
            // effects draw above them.
            this.canvas.sortingOrder = 30000;
            this.tapEffectImage.gameObject.SetActive(false);
            // The camera is reset to the origin so touch conversion in Update starts from a known
            // position.
            this.tapEffectCamera.transform.position = Vector3.zero;
            this.tapEffectCamera.transform.localPosition = Vector3.zero;
            this.tapEffectList.Add(this.tapEffect);
            // Slot 0 is the scene instance; the loop adds three clones under the same parent.
            // Scale is reset because SetParent keeps world transforms, which can leave a clone
            // with a different local scale.
            for (int i = 1; i < 4; i++)
            {
                UITapEffect item = UnityEngine.Object.Instantiate<UITapEffect>(this.tapEffect);
                item.transform.SetParent(this.tapEffect.transform.parent);
                item.transform.localScale = Vector3.one;
                this.tapEffectList.Add(item);
            }
        }

        /// <summary>
        /// Builds the target once and reuses it on later calls.
        /// </summary>
        public void CreateRenderTarget()
        {
            if (this.tapEffectRenderTarget == null)
            {
                float width = Screen.width;
                float height = Screen.height;
                this.renderTargetScale = 1f;
                // Width is capped at 640 and height scaled to match: a 1280 by 720 screen gives
                // scale 0.5 and a 640 by 360 texture, while screens 640 wide or less use full size
                // and scale 1.
                if (width > 640f)
                {
                    width = 640f;
                    this.renderTargetScale = width / ((float) Screen.width);
                    height = Screen.height * this.renderTargetScale;
                }
                // Depth 0 means the texture has no depth buffer.
                this.tapEffectRenderTarget = new RenderTexture((int) width, (int) height, 0, RenderTextureFormat.ARGB32);
                this.tapEffectRenderTarget.name = "tapEffectRt";
            }
            this.tapEffectCamera.targetTexture = this.tapEffectRenderTarget;
            this.tapEffectImage.texture = this.tapEffectRenderTarget;
            this.SetShowFlag(true);
        }

        public void Init()
        {
            this.CreateRenderTarget();
            this.ready = true;
        }

        /// <summary>
        /// The first idle effect takes the tap; if all four are playing, this tap shows nothing.
        /// </summary>
        private void Play(Vector3 worldPos)
        {
            int count = this.tapEffectList.Count;
            for (int i = 0; i < count; i++)
            {
                UITapEffect item = this.tapEffectList[i];
                if (!item.IsPlaying())
                {
                    item.transform.position = worldPos;
                    item.Play();
                    return;
                }
            }
        }

        /// <summary>
        /// The texture is detached from the camera and the image before it is destroyed, so neither
        /// keeps a reference to a freed texture.
        /// </summary>
        public void ReleaseRenderTarget()
        {
            if (this.tapEffectRenderTarget != null)
            {
                this.tapEffectCamera.targetTexture = null;
                this.tapEffectImage.texture = null;
                UnityEngine.Object.Destroy(this.tapEffectRenderTarget);
                this.tapEffectRenderTarget = null;
            }
            this.SetShowFlag(false);
        }

        /// <summary>
        /// Also activates or deactivates this controller's own GameObject, and Unity skips Update
        /// on inactive objects, so hiding stops touch handling as well.
        /// </summary>
        public void SetShowFlag(bool flag)
        {
            this.shouldShow = flag;
            this.tapEffectCamera.gameObject.SetActive(flag);
            this.tapEffectImage.gameObject.SetActive(flag);
            if (this.tapEffectList != null)
            {
                int count = this.tapEffectList.Count;
                for (int i = 0; i < count; i++)
                {
                    UITapEffect item = this.tapEffectList[i];
                    if (item != null)
                    {
                        item.gameObject.SetActive(flag);
                    }
                }
            }
            base.gameObject.gameObject.SetActive(flag);
        }

        private void Update()
        {
            if (this.shouldShow && this.ready)
            {
                int touchCount = Input.touchCount;
                if (touchCount > 0)
                {
                    for (int i = 0; i < touchCount; i++)
                    {
                        Touch touch = Input.GetTouch(i);
                        // Only the Began phase counts, so a finger held down or dragging triggers
                        // one effect.
                        if (touch.phase == TouchPhase.Began)
                        {
                            Vector2 position = touch.position;
                            // Screen pixels are scaled into the smaller render target's pixel
                            // space, because a camera with a target texture measures screen points
                            // against that texture. A touch at (1000, 500) on a 1280-wide screen
                            // becomes (500, 250). The forward-times-10 term supplies the z that
                            // ScreenToWorldPoint reads as distance in front of the camera.
                            Vector3 vector3 = new Vector3(position.x, position.y, 0f) * this.renderTargetScale + (this.tapEffectCamera.transform.forward * 10f);
                            Vector3 worldPos = this.tapEffectCamera.ScreenToWorldPoint(vector3);
                            this.Play(worldPos);
                        }
                    }
                }
            }
        }

        public UITapEffect tapEffect;
        public RawImage tapEffectImage;
        public Canvas canvas;
        public Camera tapEffectCamera;
        private RenderTexture tapEffectRenderTarget;
        private List<UITapEffect> tapEffectList;
        private bool shouldShow;
        private bool ready;
        /// <summary>
        /// Ratio of render-target width to screen width, 1 when the width was not capped.
        /// </summary>
        private float renderTargetScale;
        private const float WIDTH_THRESHOLD = 640f;
    }
}
