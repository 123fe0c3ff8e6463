/*
 * Abstract base for gauges drawn as sprites in the scene, holding the show/hide, alpha and sorting
 * logic its subclasses share. The protected Init records which value changes may animate and the
 * shown and hidden z depths. Appear and Disappear read those depths, so Init has to run before
 * them. They move the object to one depth or the other and toggle every child SpriteRenderer
 * together with this component's Update. Subclasses call IsMeetsTweenCondition for each change to
 * choose between animating and jumping.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map {
    public abstract class FieldGauge : MonoBehaviour {

        /// <summary>
        /// Flag values, so Both is the union of the other two. IsMeetsTweenCondition matches only
        /// exact values, so None always yields false.
        /// </summary>
        public enum TweenType {
            None = 0,
            Incremental = 1,
            Decremental = 1 << 1,
            Both = Incremental | Decremental
        }

        protected const float TWEEN_RETIO = 1.5f;
        protected const float FADE_DURATION = 0.8f;

        /// <summary>
        /// Gathered once in Awake from this object and its children. The null checks below cover
        /// calls made while it is still unset.
        /// </summary>
        SpriteRenderer[] spriteRenderers = null;

        TweenType tweenType;
        protected float shownZ { get; private set; }
        protected float hiddenZ { get; private set; }

        void Awake() {
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        }

        protected void Init(TweenType type, float shownZPos, float hiddenZPos) {
            tweenType = type;
            this.shownZ = shownZPos;
            this.hiddenZ = hiddenZPos;
        }

        public abstract void Init(TweenType type, float max, float shownZPos, float hiddenZPos);

        public void SetPosition( Vector3 position ) {
            transform.position = position;
        }

        public abstract void SetValue(float value, bool isImmediately);

        /// <summary>
        /// Decides whether moving from current to target may animate. Both allows any change,
        /// Incremental only rises (for example 30 to 50), and Decremental only falls (for example
        /// 50 to 30).
        /// </summary>
        protected bool IsMeetsTweenCondition(float current, float target) {
            bool result = false;
            switch(tweenType) {
                case TweenType.Both :
                    result = true;
                    break;

                case TweenType.Incremental :
                    result = (current < target);
                    break;

                case TweenType.Decremental :
                    result = (current > target);
                    break;
            }
            return result;
        }

        public void Appear() {
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, shownZ);
            if(spriteRenderers != null) {
                for(int i = spriteRenderers.Length - 1; i >= 0; --i) {
                    spriteRenderers[i].enabled = true;
                }
            }
            this.enabled = true;
        }

        public void Disappear() {
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, hiddenZ);
            if(spriteRenderers != null) {
                for(int i = spriteRenderers.Length - 1; i >= 0; --i) {
                    spriteRenderers[i].enabled = false;
                }
            }
            this.enabled = false;
        }

        public void SetAlpha(float a) {
            if (spriteRenderers != null) {
                for (int i = spriteRenderers.Length - 1; i >= 0; --i) {
                    spriteRenderers[i].color = new Color(spriteRenderers[i].color.r, spriteRenderers[i].color.g, spriteRenderers[i].color.b, a);
                }
            }
        }

        public void AddSortingOrder(int num) {
            if (spriteRenderers != null) {
                for (int i = spriteRenderers.Length - 1; i >= 0; --i) {
                    SpriteRenderer renderer = spriteRenderers[i];
                    // Shifts each renderer's existing order by num, so a call with 2 followed by
                    // one with -2 restores the original layering.
                    renderer.sortingOrder += num;
                }
            }
        }

        public void Destory() {
            GameObject.Destroy(this.gameObject);
        }
    }
}
