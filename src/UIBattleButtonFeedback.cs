/*
 * Gives a battle button a short press response. Start snaps the image to a given scale and tint,
 * then tweens it back to scale one and white over 0.1 seconds. The caller must call Update every
 * frame; once the colour tween has finished, Update calls Stop, which cancels any remaining tweens
 * and restores the scale and colour.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class UIBattleButtonFeedback
    {
        UIImage targetImage;
        Color targetColor;
        Vector3 targetScale;
        RectTransform targetRectTransform;

        /// <summary>
        /// LeanTween unique ids of the running tweens; zero means there is no tween to cancel.
        /// </summary>
        int scaleTweenId;
        int colorTweenId;

        bool ready = false;

        public UIBattleButtonFeedback(UIImage image, Color col, Vector3 scale)
        {
            targetImage = image;
            targetColor = col;
            targetScale = scale;
            targetRectTransform = image.GetComponent<RectTransform>();
            ready = true;
        }

        public void Start()
        {
            if (!ready) return;
            // Stopping first cancels a press still in progress, so rapid presses restart cleanly
            // instead of stacking tweens.
            Stop();
            targetRectTransform.localScale = targetScale;
            scaleTweenId = LeanTween.scale(targetRectTransform, Vector3.one, 0.1f)
                .setEase(LeanTweenType.easeOutExpo).uniqueId;
            colorTweenId = LeanTween.value(targetImage.gameObject, targetColor, Color.white, 0.1f)
                .setOnUpdate((Color value) => { targetImage.color = value; }).uniqueId;
        }

        public void Stop()
        {
            if (scaleTweenId != 0)
            {
                LeanTween.cancel(targetRectTransform.gameObject, scaleTweenId);
                scaleTweenId = 0;
            }

            if (targetRectTransform != null)
            {
                targetRectTransform.localScale = Vector3.one;
            }

            if (colorTweenId != 0)
            {
                LeanTween.cancel(targetImage.gameObject, colorTweenId);
                colorTweenId = 0;
            }

            if (targetImage != null)
            {
                targetImage.color = Color.white;
            }
        }

        public void Update()
        {
            // Only the colour tween is checked. Both tweens last 0.1 seconds, so its end also
            // marks the end of the scale tween.
            if (colorTweenId != 0 && !LeanTween.isTweening(colorTweenId))
            {
                Stop();
            }
        }
    }
}
