/*
 * Creates two render textures, 1024x128 and 256x128 with no depth buffer, and makes each effect
 * camera render into one of them. Both textures are destroyed along with the widget.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class GuildRankingResultEffectWidget : Jalsato.Service.Common.Widget
    {
        public Camera effectCamera1;
        public ParticleSystem camera1Effect1;
        public ParticleSystem camera1Effect2;

        public Camera effectCamera2;
        public ParticleSystem camera2Effect;

        public RenderTexture renderTexture1;
        public RenderTexture renderTexture2;

        public void Init()
        {
            renderTexture1 = new RenderTexture(1024, 128, 0);
            renderTexture2 = new RenderTexture(256, 128, 0);

            effectCamera1.targetTexture = renderTexture1;
            effectCamera2.targetTexture = renderTexture2;
        }

        void OnDestroy()
        {
            Destroy(renderTexture1);
            Destroy(renderTexture2);
        }
    }
}
