/*
 * Downloads all assets through a shared loader and then reports the outcome in a modal. Entry puts
 * the existing common frame into transition mode, runs the base unload and preload, and then
 * starts loading. The finish callback opens the modal, whose two callbacks both change to the
 * previous scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class AssetDownloadScene : BaseScene<AssetDownloadScene.State>
    {
        public enum State
        {
            Initializing,
            WaitForAuthentication,
        }

        /// <summary>
        /// Protected, so instances come from Create; the base constructor records AssetDownload as
        /// sceneType.
        /// </summary>
        protected AssetDownloadScene() : base(SceneType.AssetDownload)
        {
        }

        public static AssetDownloadScene Create()
        {
            var scene = new AssetDownloadScene();
            return scene;
        }

        public override IEnumerator OnBeforeEnter()
        {
            // Set CommonFrame
            var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
            commonFrame.SetTransitionMode();

            yield return base.OnBeforeEnter();

            DownloadAll();
        }

        private void DownloadAll()
        {
            // The handler is set before Load so it is in place whenever loading reports
            // completion.
            AllAssetLoader.SharedInstance().onFinish = FinishDownloadAll;
            AllAssetLoader.SharedInstance().Load();
        }

        private void FinishDownloadAll(bool isComplete)
        {
            var modalController = UIManager.instance.AddView("modalWindowS", "download") as ModalWindowSController;
            // isComplete picks which localized text fills the second message argument; both button
            // callbacks lead to the same scene change.
            modalController.SetMessageOKMode(MasterText.Localize("data_download_desc_0002"), isComplete ? MasterText.Localize("data_download_desc_0003") : MasterText.Localize("data_download_desc_0004"), MasterText.Localize("button_label_0001")
                , CommonButtonWidget.CommonButtonType.Normal
                , () => SceneChangeUtility.ChangeScene(SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.prevSceneType, true)
                , () => SceneChangeUtility.ChangeScene(SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.prevSceneType, true)
                , null);
        }

        public override IEnumerator OnAfterExit()
        {
            yield return base.OnAfterExit();
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
