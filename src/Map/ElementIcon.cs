/*
 * Fades and toggles every SpriteRenderer found under this object when it wakes. FadeOut takes them
 * from opaque to transparent over 0.8 seconds. Init cancels any fade and restores full alpha, and
 * Update advances the fade each frame unless OverallEffect reports a pause. Appear and Disappear
 * switch the renderers and this component's Update on or off together, so a hidden icon also stops
 * fading.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco.Map {
    public class ElementIcon : MonoBehaviour {

        public GameObject Adjuster = null;

        const float FADE_DURATION = 0.8f;

        /// <summary>
        /// Collected once in Awake, so renderers added to the hierarchy later are not touched by
        /// the alpha or visibility calls.
        /// </summary>
        SpriteRenderer[] spriteRenderers = null;

        bool isFadeOut = false;
        float fadeRemainDuration;

        void Awake() {
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        }

        public void Init() {
            isFadeOut = false;
            fadeRemainDuration = 0f;
            this.SetAlpha(1f);
        }

        public void AdjusterLocalPosition(Vector3 pos) {
            if(Adjuster != null) {
                Adjuster.transform.localPosition = pos;
            }
        }

        public void SetPosition( Vector3 position ) {
            transform.position = position;
        }

        public void FadeOut() {
            isFadeOut = true;
            // Starts a new countdown only when none is running, so repeated FadeOut calls do not
            // restart a fade already in progress.
            if (this.fadeRemainDuration <= 0.0f) {
                this.fadeRemainDuration = FADE_DURATION;
            }
        }        

        public void Update() {
            if (OverallEffect.SharedInstance().IsPause() == true) return;

            if (isFadeOut && this.fadeRemainDuration > 0.0f) {
                this.fadeRemainDuration -= Time.deltaTime;
                // Alpha follows the remaining time: for example, 0.4 s left gives 0.4 / 0.8 = 0.5.
                float alpha = this.fadeRemainDuration / FADE_DURATION;
                this.SetAlpha(alpha);
            }
        }

        public void SetAlpha(float a) {
            if (spriteRenderers != null) {
                for(int i = spriteRenderers.Length - 1; i >= 0; --i) {
                    spriteRenderers[i].color = new Color(spriteRenderers[i].color.r, spriteRenderers[i].color.g, spriteRenderers[i].color.b, a);
                }
            }
        }

        public void Appear() {
            if(spriteRenderers != null) {
                for(int i = spriteRenderers.Length - 1; i >= 0; --i) {
                    spriteRenderers[i].enabled = true;
                }
            }
            this.enabled = true;
        }

        public void Disappear() {
            if(spriteRenderers != null) {
                for(int i = spriteRenderers.Length - 1; i >= 0; --i) {
                    spriteRenderers[i].enabled = false;
                }
            }
            this.enabled = false;
        }
    }
}
