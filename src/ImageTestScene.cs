using JalsatoGameLib;
using System.Collections;
using UnityEngine;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Scene.MapDev;
using Jalsato.Service.Noraneco.GameData.Character;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.GameData.TypeDefinition;
using Jalsato.Service.Noraneco.GameData.Database;
using Jalsato.Service.Noraneco.GameData.Owner;
using Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.GameData.Form;
using Jalsato.Service.Noraneco.GameData.Enhance;
using Jalsato.Service.Noraneco.GameData.Map;
using Jalsato.Service.Noraneco.GameData.Map.Area;
using Jalsato.Service.Noraneco.GameData.Map.Spot;
using Jalsato.Service.Noraneco.GameData.Dungeon;
using Jalsato.Service.Noraneco.GameData.Deck;
using Jalsato.Service.Noraneco.GameData.Item;
using Jalsato.Service.Noraneco.GameData.Building;
using Jalsato.Service.Noraneco.GameData.Present;
using Jalsato.Service.Noraneco.GameData.Drops;
using Jalsato.Service.Noraneco.GameData.Combining;
using Jalsato.Service.Noraneco.GameData.LoginBonus;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Scene.MapDev.ImageTest;

namespace Jalsato.Service.Noraneco {
    /// <summary>
    /// Developer scene that loads the image test prefab and keeps the common frame hidden.
    /// </summary>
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

            // The prefab is loaded from Resources, so it must exist under Resources at
            // Prefabs/DevUI/ImageTest.
            imageTestGo = GameObject.Instantiate( Resources.Load<GameObject>( "Prefabs/DevUI/ImageTest" ) );
            SetCommonFrame();
            commonFrameController.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does not call base.OnExit; it only stops UI events and destroys the prefab instance made
        /// in OnEnter.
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
