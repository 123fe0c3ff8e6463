/*
 * Character model for battle performances. SetPerformanceMotionController must first replace the
 * animator controller with one loaded from the motion bundle and named after this GameObject.
 * After that, PlayPerformanceMotion plays states by number.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class PerformanceCharacterModel : CharacterModel
    {
        public PerformanceCharacterModel() : base()
        {
        }

        public void SetPerformanceMotionController()
        {
            if (modelAnimator == null)
            {
                Debug.LogError("Not found animator. " + base.gameObject.name);
                return;
            }

            // The lookup follows the object's current name exactly: an object named "X" needs the
            // controller asset "performance_X".
            string assetName = "performance_" + base.gameObject.name;
            RuntimeAnimatorController controller = AssetLoader.GetLoadedAsset<RuntimeAnimatorController>(BattlePerformance.GetBundleName("motion"), assetName);
            if (controller == null)
            {
                Debug.LogError("Not found animation controller. " + base.gameObject.name);
                return;
            }

            modelAnimator.runtimeAnimatorController = controller;
        }

        public void PlayPerformanceMotion(int index)
        {
            // Index 3 plays the state "Motion3".
            PlayAnimation("Motion" + index.ToString());
        }
    }
}
