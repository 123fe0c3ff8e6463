/*
 * Flashes a colored full-screen quad in front of the camera and fades it away, either linearly
 * from a starting strength or along an alpha curve. Init places the quad just past the near clip
 * plane, hides it, and sets a white, fully transparent material drawn in a late queue. If there is
 * no main camera, Init returns before caching the renderer, and every later play call is then
 * ignored. PlayFadeOut or Play sets the color and starts the timer, Update writes _Alpha each
 * frame until the duration has passed, and Reset hides the quad again.
 */
using UnityEngine;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco.Map
{
    public class OverallColor : MonoBehaviour
    {
        #region メンバ変数
        private MeshRenderer meshRenderer;      // レンダラ
        private Material material;              // マテリアル
        private AnimationCurve curve;           // フェード曲線
        private float power;                    // 開始時の強さ
        private float duration;                 // フラッシュ時間
        private float time;                     // 経過時間
        private bool isFlashing;                // 点灯中フラグ
        private bool isForceFlash;              // ポーズを無視して強制点灯フラグ
        #endregion

        #region メソッド
        public void Init()
        {
            // 視点とフィールドに重なるように設置
            if (Camera.main == null)
            {
                return;
            }
            // The 0.1 offset puts this quad in front of the ambient tint quad, which sits at the
            // near plane plus 0.15.
            transform.localPosition = new Vector3(0.0f, 0.0f, Camera.main.nearClipPlane + 0.1f);

            this.meshRenderer = this.GetComponent<MeshRenderer>();
            if (this.meshRenderer != null)
            {
                this.meshRenderer.enabled = false;
                this.material = this.meshRenderer.material;
                if (this.material != null)
                {
                    this.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
                    this.material.SetFloat("_Alpha", 0.0f);
                    // Queue 3500 draws after the transparent queue (3000), so the flash also
                    // covers transparent objects.
                    this.material.renderQueue = 3500;
                }
            }
            this.duration = 0.0f;
            this.time = 0.0f;
            this.isFlashing = false;
            this.isForceFlash = false;
        }
        public void PlayFadeOut(float startPower, float flashDuration, Color color, bool isForce)
        {
            if (this.meshRenderer != null && flashDuration > 0.0f)
            {
                // 開始時の強さを設定
                this.power = startPower;
                // A null curve selects the linear fade in Update.
                this.curve = null;
                this.duration = flashDuration;

                material.SetColor("_Color", color);
                this.time = 0.0f;
                this.meshRenderer.enabled = true;
                // Alpha is written unclamped here; Update clamps it from the next frame on.
                this.material.SetFloat("_Alpha", this.power);

                this.isFlashing = true;
                this.isForceFlash = isForce;
            }
        }
        public void Play(AnimationCurve values, float flashDuration, Color color, bool isForce)
        {
            if (this.meshRenderer != null && flashDuration > 0.0f)
            {
                // フェード曲線を設定
                this.curve = values;
                // values must not be null, since it is evaluated right away; the curve is sampled
                // by elapsed seconds, not by a 0..1 fraction of the duration.
                this.duration = flashDuration;

                this.material.SetColor("_Color", color);
                this.time = 0.0f;
                this.meshRenderer.enabled = true;
                this.material.SetFloat("_Alpha", Mathf.Clamp(this.curve.Evaluate(this.time), 0, 1f));

                this.isFlashing = true;
                this.isForceFlash = isForce;
            }
        }
        public void Update()
        {
            // A forced flash keeps running during pause; the flag lasts until Reset.
            if (!this.isForceFlash && OverallEffect.SharedInstance().IsPause())
            {
                return;
            }
            if (this.isFlashing)
            {
                var deltaTime = Time.deltaTime;
                // Time advances before sampling, so the first frame after a play already uses time
                // = deltaTime.
                this.time += deltaTime;
                if (this.duration > this.time)
                {
                    this.meshRenderer.enabled = true;
                    if (this.curve != null)
                    {
                        this.material.SetFloat("_Alpha", Mathf.Clamp(this.curve.Evaluate(this.time), 0, 1f));
                    }
                    else
                    {
                        // Linear fade: with power 0.8 and duration 2, time 0.5 gives 0.8 * 1.5 / 2
                        // = 0.6, falling to 0 at the end.
                        this.material.SetFloat("_Alpha", Mathf.Clamp((this.power * (this.duration - this.time)) / this.duration, 0, 1f));
                    }
                }
                else
                {
                    Reset();
                }
            }
        }
        public void Reset()
        {
            // Requires Init to have cached the renderer and material.
            this.material.SetFloat("_Alpha", 0.0f);
            this.meshRenderer.enabled = false;
            this.isFlashing = false;
            this.isForceFlash = false;
        }
        #endregion
    }
}
