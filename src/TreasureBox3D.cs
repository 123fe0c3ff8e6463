/*
 * Builds a copy of a treasure box model under a wrapper and renders it through its own camera into
 * a 1024×1024 render texture that callers fetch with GetRenderTexture. Setup must run before
 * OnPlay, OnBoxBroken or OnBoxWhite, because it fills the box animator and the renderer array
 * those methods use. OnPlay starts the rank-specific animation and sound, and for Rare also a
 * flash on the box's _AddColor. OnBoxWhite fades that colour up, and OnBoxBroken fires the box's
 * own animator. The texture is destroyed with this object.
 */
using Jalsato.Service.Noraneco.Map;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class TreasureBox3D : MonoBehaviour
    {
        public GameObject box;
        public GameObject boxWrapper;
        public FullScreenTreasureBoxWidget.BoxRank currentRank;

        public Camera treasureBoxCamera;
        private Animator boxAnimator;
        private MeshRenderer[] boxRendererArray;
        private Animator animator;
        private GameObject boxObject;
        private RenderTexture treasureBoxRt;

        /// <summary>
        /// Lazily creates the same texture that Setup assigns to the camera, so whichever runs
        /// first, both share one texture.
        /// </summary>
        public RenderTexture GetRenderTexture()
        {
            if (treasureBoxRt == null)
            {
                // The texture is 1024×1024 with a 24-bit depth buffer, in ARGB32 so the box is
                // drawn with an alpha channel.
                treasureBoxRt = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
            }
            return treasureBoxRt;
        }

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void Setup()
        {
            if (treasureBoxCamera == null)
            {
                treasureBoxCamera = GetComponentInChildren<Camera>();
            }

            if (treasureBoxRt == null)
            {
                treasureBoxRt = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
            }
            treasureBoxCamera.targetTexture = treasureBoxRt;
            // Destroying the previous copy lets Setup be called again without leaving stale boxes
            // under the wrapper.
            if (boxObject != null)
            {
                Destroy(boxObject);
            }
            // Only the copy gets a BuildingModel; the prefab itself is left untouched.
            boxObject = Instantiate(box, Vector3.zero, Quaternion.identity);
            boxObject.AddComponent<Map.BuildingModel>();
            boxObject.layer = LayerMask.NameToLayer("TreasureBox");

            // Passing true includes inactive children, so every part of the model is on the
            // TreasureBox layer, including parts activated later.
            foreach (var item in boxObject.GetComponentsInChildren<Transform>(true))
            {
                item.gameObject.layer = LayerMask.NameToLayer("TreasureBox");
            }

            // The copy is centred in the wrapper at unit scale and turned 28 degrees about Y.
            boxObject.transform.SetParent(boxWrapper.transform);
            boxObject.transform.localPosition = Vector3.zero;
            boxObject.transform.localScale = Vector3.one;
            boxObject.transform.localEulerAngles = new Vector3(0, 28, 0);



            boxAnimator = boxObject.GetComponent<Animator>();
            boxRendererArray = boxObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < boxRendererArray.Length; i++)
            {
                // Reading material gives each renderer its own material instance, so the colour
                // changes below affect only this copy. The flash is switched off and the added
                // colour starts at black.
                boxRendererArray[i].material.SetFloat("_Flashing", 0.0f);
                setBoxColor(boxRendererArray[i].material, Color.black);
            }
        }

        void Init()
        {
        }

        public void OnPlay()
        {
            Init();
            // The animator state name comes from the rank, for example "Play_Rare" for Rare.
            animator.Play("Play_" + currentRank.ToString(), 0, 0f);
            // Normal plays the normal reward sound and any other rank plays the rare one, both at
            // volume 0.5.
            if (currentRank == FullScreenTreasureBoxWidget.BoxRank.Normal)
                NoranecoSoundEngine.GetInstance().Play("se_home_expedition_reward_normal", false, 0.5f);
            else
                NoranecoSoundEngine.GetInstance().Play("se_home_expedition_reward_rare", false, 0.5f);

            if (currentRank == FullScreenTreasureBoxWidget.BoxRank.Rare)
            {
                // Rare boxes flash from pale yellow to black over about 0.53 seconds (0.0666666672
                // × 8), then ramp from black to a 0.2 grey over one second. The mesh local is
                // declared inside the loop, so each closure drives its own renderer.
                var terminateColor = new Color32(255, 254, 178, 255);
                for (int i = 0; i < boxRendererArray.Length; i++)
                {
                    var mesh = boxRendererArray[i];
                    LeanTween.value(gameObject, terminateColor, Color.black, 0.0666666672f * 8.0f)
                        .setEase(LeanTweenType.easeInOutSine)
                        .setOnUpdate((Color val) =>
                        {
                            setBoxColor(mesh.material, val);
                        })
                        .setOnComplete(
                            () =>
                            {
                                var terminateColor2 = new Color(0.2f, 0.2f, 0.2f);
                                LeanTween.value(gameObject, Color.black, terminateColor2, 1.0f)
                                    .setEase(LeanTweenType.easeInSine)
                                    .setOnUpdate((Color val) =>
                            {
                                setBoxColor(mesh.material, val);
                            });
                            });
                }
            }
        }

        public void OnBoxBroken()
        {
            // Needs Setup to have found the Animator on the box copy.
            boxAnimator.SetTrigger("Broken");
        }

        public void OnBoxWhite()
        {
            // Each fade starts from the material's current _AddColor, so it continues from
            // whatever OnPlay left. It ends at grey, or at pale yellow for Rare, after about 0.53
            // seconds.
            Color terminateColor = Color.gray;
            if (currentRank == FullScreenTreasureBoxWidget.BoxRank.Rare)
            {
                terminateColor = new Color32(255, 254, 178, 255);
            }
            for (int i = 0; i < boxRendererArray.Length; i++)
            {
                var mesh = boxRendererArray[i];
                LeanTween.value(gameObject, mesh.material.GetColor("_AddColor"), terminateColor, 0.0666666672f * 8.0f)
                    .setEase(LeanTweenType.easeInOutExpo)
                    .setOnUpdate((Color val) =>
                    {
                        setBoxColor(mesh.material, val);
                    });
            }
        }

        void setBoxColor(Material material, Color color)
        {
            // All box colour tweens go through this single shader property.
            material.SetColor("_AddColor", color);
        }

        void OnDestroy()
        {
            Destroy(treasureBoxRt);
        }
    }
}
