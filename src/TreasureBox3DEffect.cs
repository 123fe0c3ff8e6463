/*
 * Gives the treasure box particle effects their own camera and render texture, in the same way as
 * TreasureBox3D. Init finds the camera if none is set and points it at a 1024×1024 texture, which
 * GetRenderTexture also creates on demand and returns. The texture is destroyed with this object.
 */
using Jalsato.Service.Noraneco.Map;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class TreasureBox3DEffect : MonoBehaviour
    {
        public ParticleSystem rareParticle;
        public ParticleSystem particle;

        public Camera treasureBoxEffectCamera;
        private RenderTexture treasureBoxRt;

        public RenderTexture GetRenderTexture()
        {
            if (treasureBoxRt == null)
            {
                treasureBoxRt = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
            }
            return treasureBoxRt;
        }

        public void Init()
        {
            if (treasureBoxEffectCamera == null)
            {
                treasureBoxEffectCamera = GetComponentInChildren<Camera>();
            }
            // Uses the same lazy creation as GetRenderTexture, so both calls share one texture.
            if (treasureBoxRt == null)
            {
                treasureBoxRt = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
            }
            treasureBoxEffectCamera.targetTexture = treasureBoxRt;
        }

        void OnDestroy()
        {
            Destroy(treasureBoxRt);
        }
    }
}
