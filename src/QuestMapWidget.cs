/*
 * Holds references to the quest map image, its click button and the map containers, and forwards
 * two animation-event methods to the noise canvas to start and stop noise.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class QuestMapWidget : Widget
	{
		public UIImage questMap;
		public UIButton questMapClick;
		public RectTransform questStageHolder;
		public RectTransform expeditionMap;
		public RectTransform singleMap;
		public NoiseEffectCanvas noiseEffectCanvas;

        public void StartNoiseAnimationEvent()
        {
            noiseEffectCanvas.StartNoise();
        }

        public void StopNoiseAnimationEvent()
        {
            noiseEffectCanvas.StopNoise();
        }

	}
}
