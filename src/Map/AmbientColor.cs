/*
 * Tints the view with a full-screen quad placed just beyond the camera's near clip plane. Each
 * timed change fades the quad's color and alpha in, holds them, then fades them out. Init must run
 * first: it caches the renderer and its material instance and hides the quad, and Play does
 * nothing until Init has run. Play records the start and target values, Update advances the change
 * on each unpaused frame through the material's _Color and _Alpha, and Reset returns the quad to
 * hidden black once the time runs out.
 */
using UnityEngine;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco.Map
{
    public class AmbientColor : MonoBehaviour
    {
        #region メンバ変数
        private MeshRenderer meshRenderer;      // レンダラ
        private Material material;              // マテリアル
        private float changedDuration;          // 変化に要する時間
        private float changedRemainTime;        // 変化にかかる残り時間
        private float fadeDuration;             // フェードに要する時間
        private bool isChangingColor;           // チェンジフラグ
        private Color targetColor;              // 変化先カラー
        private Color startColor;               // 変化前カラー
        private float targetAlpha;              // 変化先の透明度
        private float startAlpha;                // 変化前の透明度
        #endregion

        #region メソッド
        public void Init()
        {
            // 視点とフィールドに重なるように設置
            float clippingPlaneDistance = 1.0f;
            if (Camera.main != null)
            {
                clippingPlaneDistance = Camera.main.nearClipPlane;
            }

            const float AMBIENT_RENDER_DISTANCE = 0.1f;
            // With no main camera the distance falls back to 1.0, giving z = 1.15; otherwise z is
            // the near plane plus 0.15, slightly farther than the OverallColor quad at near plane
            // plus 0.1.
            transform.localPosition = new Vector3(0.0f, 0.0f, clippingPlaneDistance + AMBIENT_RENDER_DISTANCE + 0.05f);

            meshRenderer = this.GetComponent<MeshRenderer>();
            meshRenderer.enabled = false;
            // Unity's renderer.material gives this renderer its own material instance, so the
            // color changes here do not affect other renderers that share the asset.
            material = meshRenderer.material;
            startColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            material.SetColor("_Color", startColor);
            startAlpha = 0.0f;
            material.SetFloat("_Alpha", startAlpha);
            // Queue 2300 draws after default opaque geometry (2000) and before the transparent
            // queue (3000).
            material.renderQueue = 2300;
            changedDuration = 0.0f;
            targetAlpha = 0.0f;
            fadeDuration = 0.0f;
            isChangingColor = false;
        }
        public void Play(Color target, float retio, float duration)
        {
            if (this.meshRenderer == null)
            {
                return;
            }

            // A non-positive strength or duration leaves any running change untouched.
            if (retio > 0.0f && duration > 0.0f)
            {
                this.changedDuration = duration;
                // Fade-in and fade-out each take a seventh of the duration; for a duration of 7,
                // each fade takes 1 second and the target is held for 5 seconds.
                this.fadeDuration = this.changedDuration / 7.0f;
                this.changedRemainTime = this.changedDuration;
                this.targetColor = target;
                this.targetAlpha = Mathf.Clamp(retio, 0, 1f);
                // Starting from the material's current values lets a new Play take over in the
                // middle of a change.
                this.startColor = this.material.GetColor("_Color");
                this.startAlpha = this.material.GetFloat("_Alpha");
                this.isChangingColor = true;
            }
        }
        public void Update()
        {
            // While paused no time is used up, so the change resumes where it stopped.
            if (OverallEffect.SharedInstance().IsPauseGameOrBattle())
            {
                return;
            }
            if (isChangingColor)
            {
                changedRemainTime -= Time.deltaTime;
                if (changedRemainTime > 0.0f)
                {
                    var passed_time = this.changedDuration - changedRemainTime;
                    // Between the two fades, these target values are used unchanged.
                    var a = this.targetAlpha;
                    var color = this.targetColor;
                    if (passed_time < this.fadeDuration)
                    {
                        // フェード中
                        var retio = passed_time / this.fadeDuration;
                        // Alpha rises linearly toward the target but never drops below the alpha
                        // the change started from; with target 0.6 and start 0.2, halfway through
                        // the fade gives max(0.3, 0.2) = 0.3.
                        a = Mathf.Max(targetAlpha * retio, startAlpha);
                        color = new Color(Mathf.Lerp(this.startColor.r, this.targetColor.r, retio), Mathf.Lerp(this.startColor.g, this.targetColor.g, retio), Mathf.Lerp(this.startColor.b, this.targetColor.b, retio));
                    }
                    else if (changedRemainTime <= this.fadeDuration)
                    {
                        // フェードアウト中
                        var retio = changedRemainTime / this.fadeDuration;
                        a = targetAlpha * retio;
                        // Color and alpha both scale down linearly to zero; with 0.25 s left of a
                        // 1 s fade, both are a quarter of the target.
                        color = new Color(targetColor.r * retio, targetColor.g * retio, targetColor.b * retio);
                    }
                    SetMaterialColor(color, a);
                    meshRenderer.enabled = true;
                }
                else
                {
                    Reset();
                }
            }
        }
        /// <summary>
        /// Needs Init to have run, because meshRenderer is dereferenced; it restores the hidden
        /// black state that Init sets up.
        /// </summary>
        public void Reset()
        {
            SetMaterialColor(new Color(0.0f, 0.0f, 0.0f, 1.0f), 0.0f);
            meshRenderer.enabled = false;
            isChangingColor = false;
        }
        private void SetMaterialColor(Color color, float retio)
        {
            retio = Mathf.Clamp(retio, 0, 1f);
            this.material.SetColor("_Color", color);
            this.material.SetFloat("_Alpha", retio);
        }
        #endregion
    }
}
