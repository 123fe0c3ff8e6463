/*
 * Development scene that creates an image test prefab from Resources when entered and hides the
 * common frame. It destroys that prefab on exit, with UIEventManager left paused.
 */
using JalsatoGameLib;
using System.Collections;
using UnityEngine;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using static Jalsato.Service.Noraneco.GameData.Character;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using static Jalsato.Service.Noraneco.GameData.LoginBonus;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
    public class ImageTestScene : BaseScene<TitleScene.State> {

        public enum State {
            Initializing,
            WaitForAuthentication,
            WaitForPlayerData
        }

        private GameObject imageTestGo;

        protected ImageTestScene() : base( SceneType.ImageTestScene ) {
        }
        
        public static ImageTestScene Create() {
            return new ImageTestScene();
        }

        public override IEnumerator OnBeforeEnter() {
            yield return base.OnBeforeEnter();
        }

        public override IEnumerator OnEnter() {
            yield return base.OnEnter();

            // The instance is kept in imageTestGo so OnExit can destroy it; the common frame is
            // set up and then hidden so it does not cover the test UI.
            imageTestGo = GameObject.Instantiate( Resources.Load<GameObject>( "Prefabs/DevUI/ImageTest" ) );
            SetCommonFrame();
            commonFrameController.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike the other overrides, this one does not call the base method; it only pauses
        /// UIEventManager and destroys the prefab instance.
        /// </summary>
        public override IEnumerator OnExit() {
            SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;
            GameObject.Destroy( imageTestGo );
            yield break;
        }

        public override IEnumerator OnAfterExit() {
            yield return base.OnAfterExit();
        }

        public override void Destroy() {
            base.Destroy();
        }
        
    }
}
