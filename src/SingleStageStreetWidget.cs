/*
 * Fades a story node image between transparent white and a color chosen by currentState, using
 * LeanTween value tweens with easeInQuad.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// 一本道 マップ見た目ウィジェット
    /// </summary>
    public class SingleStageStreetWidget : Widget
    {
        public StoryNodeState currentState;
        public UIImage image;
        
        /// <summary>
        /// Clear, Complete and Playable share one teal color, Disable is gray, and New has its own
        /// color. currentState must be one of these five keys, or the lookup throws.
        /// </summary>
        Dictionary<StoryNodeState, Color32> colorList =
            new Dictionary<StoryNodeState, Color32> ()
        {
            {StoryNodeState.Disable, new Color32(179,179,179,255)},
            {StoryNodeState.Clear, new Color32(62,192,193,255)},
            {StoryNodeState.New, new Color32(255,142,116,255)},
            {StoryNodeState.Complete, new Color32(62,192,193,255)},
            {StoryNodeState.Playable, new Color32(62,192,193,255)},
        };
        
        public RectTransform rectTransform;

        /// <summary>
        /// ノードの色をoutSinでゆるく変化させる
        /// </summary>
        public void OnShowAnimation()
        {
            // Tweens the image color from transparent white to the state color, including its
            // alpha, over about 0.37 seconds.
            LTDescr tween =
            LeanTween.value (image.gameObject, c =>
            {
                image.color = c;
            },
            new Color(1f, 1f, 1f, 0f),
            colorList[currentState],
            0.366666669f).setEase (LeanTweenType.easeInQuad);
        }

        /// <summary>
        /// ノードの色をoutSinで素早く変化させる
        /// </summary>
        public void OnHideAnimation()
        {
            // The reverse of the show tween, over about 0.13 seconds.
            LTDescr tween =
            LeanTween.value (image.gameObject, c =>
            {
                image.color = c;
            },
            colorList[currentState],
            new Color(1f, 1f, 1f, 0f),				
            0.133333334f).setEase (LeanTweenType.easeInQuad);
        }

        public void OnHideIdle()
        {
            // Jumps straight to the transparent end state without a tween.
            image.color = new Color(1f, 1f, 1f, 0f);
        }
    }
}
