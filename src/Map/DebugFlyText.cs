/*
 * Shows a text label for one second and then destroys its own game object; the countdown stops
 * while OverallEffect reports a pause. Init stores the z depth that Enable later moves the object
 * to, so it should run before Play. Play sets the text, puts it in slot 5 and starts the timer,
 * and each MoveDown drops it one slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco.Map {
    public class DebugFlyText : MonoBehaviour {

        public Text text = null;

        const float DURATION = 1.0f;
        System.Action<DebugFlyText> endFunc = null;

        float playDuration = 0;
        float visibleZ;
        int cacheIndex = 0;

        void Update() {
            if (OverallEffect.SharedInstance().IsPause() == true)
                return;

            if (playDuration > 0.0f) {
                float deltaTime = Time.deltaTime;
                playDuration -= deltaTime;
                if (playDuration <= 0.0f) {
                    this.Completed();
                }
            }
        }

        void Enable() {
            transform.position = new Vector3(transform.position.x, transform.position.y, visibleZ);
            text.enabled = true;
        }

        public void Init(float shownZ, float hiddenZ) {
            visibleZ = shownZ;
        }

        public void Play(string setText) {
            // Slot 5 gives a local y of 5 × 34 = 170, and one MoveDown call later the label sits
            // at 136.
            cacheIndex = 5;
            text.text = setText;
            this.text.transform.localPosition = new Vector3(
                0,
                34 * cacheIndex,    // フォントの都合この辺りに決め打ち
                0
            );
            Enable();
			playDuration = DURATION;
        }

        public void MoveDown() {
            cacheIndex--;
            this.text.transform.localPosition = new Vector3(
                0,
                34 * cacheIndex,    // フォントの都合この辺りに決め打ち
                0
            );
        }

        public void Completed() {
            GameObject.Destroy(this.gameObject);
        }
    }
}
