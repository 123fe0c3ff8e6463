/*
 * Loops a tap hint: the cursor moves from initialPosition to goalPosition, then a ring grows from
 * initialScale to goalScale while fading out. Once the ring has grown, Exec starts over. Enabling
 * starts the loop, and disabling cancels every tween on the three objects.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class ToNextEffectWidget : Widget
    {

        public UIImage cursorEffect;
        public CanvasGroup cursorEffectCanvasGroup;
        public UIImage cursor;
        public LeanTweenType tweenType;
        public LeanTweenType alphaTweenType;
        public float effectTime = 1f; //全体の長さ
        public float tapEffectTime = .5f; //クリック時のダウンアウントの時間
        public float alphaEffectDelay = .2f; //フェードアウトする前に、クリックの時間を確保するためにあるディレイ
        public float initialScale = .5f;
        public float goalScale = 1f; //小さい円が消えて大きい円が出てくる時に、どれだけ大きくなるか
        public Vector3 goalPosition = new Vector3(0, 0, 0); //クリックした時に一瞬カーソルが下がるが、指の下に持ってくるために使う
        public Vector3 initialPosition = new Vector3(10, 10, 10); //表示される初期位置、

        private void OnEnable()
        {
            Exec();
        }

        private void OnDisable()
        {
            Cancel();
        }

        public void Cancel()
        {
            LeanTween.cancel(cursorEffect.gameObject);
            LeanTween.cancel(cursorEffectCanvasGroup.gameObject);
            LeanTween.cancel(cursor.gameObject);
        }

        public void Exec()
        {

            cursorEffect.rectTransform.localScale = new Vector3(initialScale, initialScale, initialScale);
            cursor.rectTransform.localPosition = initialPosition;
            cursorEffectCanvasGroup.alpha = 1f;
            LeanTween.moveLocal(cursor.gameObject, goalPosition, tapEffectTime).setOnComplete(() =>
             {
                 // With the defaults, the fade waits 0.2 seconds and lasts 0.79 seconds, so it
                 // ends just before the 1-second scale does. The fade tween is still cancelled
                 // before the restart.
                 LeanTween.alphaCanvas(cursorEffectCanvasGroup, 0, effectTime - alphaEffectDelay - .01f).setEase(alphaTweenType).setDelay(alphaEffectDelay);
                 LeanTween.scale(cursorEffect.gameObject, new Vector3(goalScale, goalScale, goalScale), effectTime).setEase(tweenType).setOnComplete(() =>
                  {
                      LeanTween.cancel(cursorEffectCanvasGroup.gameObject);
                      Exec();
                  });
             });
        }
    }
}
