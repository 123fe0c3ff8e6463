/*
 * Spawn-point building whose circle fades out after Break. Init clones the first material using
 * the SpawnPoint shader into one copy that all matching child renderers share, so color changes
 * stay on this object and leave the asset alone. Each frame, Update lowers the alpha of _WaveColor
 * from 1 to 0 over 0.3 seconds once Break has been called.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class SpawnPointModel : BuildingModel
    {
        private const float CIRCLE_FADE_DURATION = 0.3f;

        private Color circleColor;
        private float circleFadeWaitTime;
        private bool isBroken;

        public SpawnPointModel() : base() { }

        public override void Init()
        {
            // A repeated Init would clone the material again and read back an already faded color,
            // so it returns early.
            if (isInitialized)
            {
                return;
            }

            modelAnimator = GetComponent<Animator>();
            CreateSharedMaterialForSpawnPoint();
            // The circle color is captured once here; the fade keeps its RGB and changes only the
            // alpha.
            circleColor = GetCircleColor();
            isBroken = false;
            isInitialized = true;
        }

        private void CreateSharedMaterialForSpawnPoint()
        {
            renderers = GetComponentsInChildren<Renderer>();
            if (renderers != null)
            {
                for (int i = 0; i < renderers.Length; ++i)
                {
                    if (renderers[i].sharedMaterial != null && renderers[i].sharedMaterial.shader != null && renderers[i].sharedMaterial.shader.name == "Noraneco/SpawnPoint")
                    {
                        if (renderSharedMaterial == null)
                        {
                            // Only the first matching material is copied, and every later matching
                            // renderer is pointed at that same copy.
                            renderSharedMaterial = new Material(renderers[i].sharedMaterial);
                        }
                        renderers[i].sharedMaterial = renderSharedMaterial;
                    }
                }
            }
        }

        private Color GetCircleColor()
        {
            if (renderSharedMaterial == null)
            {
                // Without a matching material this returns black, and SetCircleColor does nothing.
                return Color.black;
            }
            
            return renderSharedMaterial.GetColor("_WaveColor");
        }

        private void SetCircleColor(Color color)
        {
            if (renderSharedMaterial == null)
            {
                return;
            }

            renderSharedMaterial.SetColor("_WaveColor", color);
        }

        public override void Update()
        {
            if (!isInitialized)
            {
                return;
            }

            if (isBroken)
            {
                circleFadeWaitTime -= Time.deltaTime;
                if (circleFadeWaitTime > 0)
                {
                    // After 0.15 seconds the remaining time is 0.15, so rate = 0.5 and the alpha
                    // is 0.5. Lerp clamps rate to the range 0 to 1.
                    float rate = circleFadeWaitTime / CIRCLE_FADE_DURATION;
                    float alpha = Mathf.Lerp(0f, 1f, rate);
                    SetCircleColor(new Color(circleColor.r, circleColor.g, circleColor.b, alpha));
                }
                else
                {
                    // On the frame the time runs out, the alpha is forced to exactly 0 and the
                    // fade ends.
                    SetCircleColor(new Color(circleColor.r, circleColor.g, circleColor.b, 0f));
                    isBroken = false;
                }
            }
        }

        public override void Break()
        {
            // Calling Break during a fade restarts the countdown from the full 0.3 seconds.
            circleFadeWaitTime = CIRCLE_FADE_DURATION;
            isBroken = true;
        }
    }
}
