/*
 * Shows the gacha result widget and, when the player opens a character or weapon detail from it,
 * swaps this screen out for the detail view and back. Init must run first: it stores the GachaExec
 * whose two cameras ShowAll toggles, and hands the widget both detail handlers. Each handler
 * passes the detail utility two delegates. The first switches the shared "commonFrame" view to
 * chara-detail mode and hides this screen. The second returns it to gacha mode, turns off cameraUI
 * and shows this screen again.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GachaResultController : NoranecoViewController {
        public GachaResultWidget resultWidget;
        private GachaExec gachaExec;
        private Camera cameraUI;

        public void Init(GachaExec gachaExec, GachaResult result, Action onFinish) {
            this.gachaExec = gachaExec;
            this.resultWidget.Init(result, ShowCharaDetail, ShowWeaponDetail);
            // Pressing OK hands control back to the caller through onFinish.
            this.resultWidget.ok.button.onUpAction = onFinish;
        }

        private void ShowCharaDetail(int masterObjectId) {
            UIUtility.ShowRewardCharaDetail(masterObjectId, delegate {
                var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
                commonFrame.gameObject.SetActive(true);
                commonFrame.SetCharaDetailMode();
                // Passed by reference so whatever camera the setup leaves in cameraUI stays on
                // this controller, where SetupWorldCamera later turns it off.
                UIUtility.SetupCharaDetailCamera(ref this.cameraUI);
                this.ShowAll(false);
            }, delegate {
                var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
                commonFrame.gameObject.SetActive(false);
                commonFrame.SetGachaMode();
                this.SetupWorldCamera();
                this.ShowAll(true);
            });
        }


        private void ShowWeaponDetail(int masterWeaponId)
        {
            UIUtility.ShowWeaponDetail(masterWeaponId, 1, 1, delegate {
                var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
                commonFrame.gameObject.SetActive(true);
                commonFrame.SetCharaDetailMode();
                UIUtility.SetupCharaDetailCamera(ref this.cameraUI);
                this.ShowAll(false);

            }, delegate {
                var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
                commonFrame.gameObject.SetActive(false);
                commonFrame.SetGachaMode();
                this.SetupWorldCamera();
                this.ShowAll(true);
            });
        }

        private void SetupWorldCamera() {
            // A camera is created here only so the field is not null when it is deactivated on the
            // next line.
            if (this.cameraUI == null) {
                var gameObject = new GameObject("CameraUI");
                this.cameraUI = gameObject.AddComponent<Camera>();
            }
            this.cameraUI.gameObject.SetActive(false);

            // 背景消す
            var temporaryBackgroundController = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            temporaryBackgroundController.gameObject.SetActive(false);
        }

        /// <summary>
        /// キャラ詳細画面を開いたタイミングでガチャ画面のUIと3D描画を消したいのでこの関数で一から表示を切り替える
        /// </summary>
        void ShowAll(bool flag)
        {
            this.gameObject.SetActive(flag);
            this.gachaExec.gacha3DCamera.gameObject.SetActive(flag);
            this.gachaExec.gachaCamera.gameObject.SetActive(flag);
        }
    }
}
