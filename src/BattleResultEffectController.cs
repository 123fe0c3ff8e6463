/*
 * Renders a particle aura through its own camera into a 960x540 render texture, and Init hands
 * that texture to a RawImage. OnEntryAnimation turns the camera on and plays the particles,
 * OnExitAnimation stops and clears them, and OnDestroy frees the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class BattleResultEffectController : NoranecoViewController
    {
        public Camera effectCamera;
        public RenderTexture renderTexture;
        public ParticleSystem auraParticle;

        public void Init(RawImage rawImage)
        {
            // 初回はオフに
            effectCamera.gameObject.SetActive(false);

            // A texture is created only if none is assigned, and the camera target is set only in
            // that case.
            if (renderTexture == null)
            {
                renderTexture = new RenderTexture(960, 540, 24);
                renderTexture.name = "effect";
                effectCamera.targetTexture = renderTexture;
            }

            rawImage.texture = renderTexture;
        }

        void OnDestroy()
        {
            if (effectCamera != null)
            {
                effectCamera.targetTexture = null;
            }

            if (renderTexture != null)
            {
                Destroy(renderTexture);
                renderTexture = null;
            }
        }

        public void OnEntryAnimation()
        {
            // The camera stays off from Init until this call, so nothing is drawn into the texture
            // before the entry animation.
            effectCamera.gameObject.SetActive(true);
            auraParticle.Play();
        }

        public void OnExitAnimation()
        {
            auraParticle.Stop();
            auraParticle.Clear();
        }
    }
}
