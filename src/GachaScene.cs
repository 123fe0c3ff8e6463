/*
 * Runs the gacha screen in one of two modes, chosen by the state passed to Setup. In Gacha mode it
 * waits for the gacha info requested in ExecuteInAdvance, loads each distinct gacha asset bundle,
 * and opens the index. In Ticket mode it skips that loading and calls TryToLotGachaByTicket at
 * once with the stored item id. Both paths set up a perspective UI camera placed at the home 3D
 * scene's gacha camera entry. Character and weapon details swap in the character-detail camera and
 * hide the 3D home, and closing a detail rebuilds the world camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using Master = Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class GachaScene : BaseScene<GachaScene.State>
    {
        public enum State
        {
            Gacha,
            Ticket,
            Initializing,
            WaitForAuthentication,
            WaitForPlayerData,
        }

        private GachaIndexController gachaIndexController;
        private Camera cameraUI;
        private int initialMasterGachaId;
        private int ticketMasterItemId;
        private bool isFinishGachaInfo;

        protected GachaScene() : base(SceneType.Gacha) { }


        public static GachaScene Create()
        {
            return new GachaScene();
        }

        /// <summary>
        /// masterItemId is only used in Ticket mode; the Gacha path ignores it.
        /// </summary>
        public void Setup(State state, int masterItemId = 0)
        {
            this.state = state;
            this.ticketMasterItemId = masterItemId;
        }

        public void SetInitialMasterGachaId(int masterGachaId)
        {
            initialMasterGachaId = masterGachaId;
        }

        protected override IEnumerator PreloadAssets()
        {
            string[] requiredAssets = new string[]
            {
                "sounds/se/home.unity3d"
            };
            string[] requiredImageAssets = new string[]
            {
                "ui/uiimage/gacha.unity3d",
                "ui/uiimage/gachamock.unity3d",
                UIUtility.GetSceneBackgroundAssetBundlePath("nbg_004_001")
            };
            AssetLoader.LoadAssets(requiredAssets, AssetLoader.AssetType.NoBattle);
            AssetLoader.LoadAssets(requiredImageAssets, AssetLoader.AssetType.None);

            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
        }

        /// <summary>
        /// isFinishGachaInfo is set only by this request's callback, so the Gacha path in
        /// InitializeForGacha depends on this method having run with state already set to Gacha.
        /// </summary>
        public override void ExecuteInAdvance()
        {
            if (state == State.Gacha)
            {
                isFinishGachaInfo = false;
                GameDataManager.Instance.gacha.RequestGachaInfo(() =>
                {
                    isFinishGachaInfo = true;
                });
            }
        }

        public override IEnumerator OnBeforeEnter()
        {
            // Back always goes to the home scene, whichever mode the screen was opened in.
            RegisterOnBack(() =>
            {
                SceneChangeUtility.ChangeHomeScene(true, HomeScene.InitState.Initialize);
            });

            //  BGMのアセットは先にロードしては駄目
            UIUtility.LoadSceneBGM(sceneType);

            yield return base.OnBeforeEnter();

            AssetLoader.LoadAssets(AssetLoader.noBattleAssetBundles, AssetLoader.AssetType.NoBattle);

            yield return UIUtility.LoadHome3D();

            SetCommonFrame();

            // Any state other than Gacha takes the ticket branch, with the frame in transition
            // mode.
            if (state == State.Gacha)
            {
                commonFrameController.SetGachaMode();
                yield return InitializeForGacha();
            }
            else
            {
                // 謎の時限演出で取り合えず現状のシーンがフェード中はOFF
                commonFrameController.SetTransitionMode();
                yield return InitializeForTicket(ticketMasterItemId);
            }
        }

        private IEnumerator InitializeForGacha()
        {
            // Holds entry until the gacha info requested in ExecuteInAdvance has arrived.
            while (!isFinishGachaInfo)
            {
                yield return null;
            }
            var gachaAssets = new List<string>();
            var gacha = GameDataManager.Instance.gacha;
            // Collects each bundle path only once. For example, three gachas where two share an
            // assetName queue two bundles.
            foreach (var gachaData in gacha.gachaData)
            {
                var assetName = UIUtility.GetGachaAssetBundlePath(gachaData.Value.masterGacha.assetName);
                if (!gachaAssets.Contains(assetName))
                {
                    gachaAssets.Add(assetName);
                }
            }
            AssetLoader.LoadAssets(gachaAssets.ToArray(), AssetLoader.AssetType.None);

            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }

            // Preloads UI events only on the Gacha path; the ticket path goes straight to
            // Initialize.
            yield return UIEventManager.Instance.Preload();

            yield return Initialize();
        }

        private IEnumerator InitializeForTicket(int masterItemId)
        {
            // Initialize reads the ticketMasterItemId field set in Setup.
            yield return Initialize();
        }

        public override IEnumerator OnEnter()
        {
            UIUtility.PlaySceneBGM(sceneType);

            UIEventManager.Instance.shouldExecute = true;

            yield return base.OnEnter();
        }

        public override void Destroy()
        {
            // Clears the registered views, including gachaIndex, before the base teardown.
            sceneViews.Clear();
            base.Destroy();
        }

        public override IEnumerator OnExit()
        {
            UIEventManager.Instance.shouldExecute = false;
            // Stops the under-communication indicator in case a request started here is still
            // showing it.
            SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
            yield break;
        }

        public override IEnumerator OnAfterExit()
        {
            if (cameraUI != null)
            {
                GameObject.Destroy(cameraUI.gameObject);
            }
            yield return base.OnAfterExit();
            // Hides the 3D home only after the base exit has run and the camera is destroyed.
            Home3DManager.Instance.Show(false);
        }

        private IEnumerator Initialize()
        {
            SetupWorldCamera();

            gachaIndexController = UIManager.instance.AddView("gachaIndex") as GachaIndexController;
            // Registering the view in sceneViews lets Destroy clear it.
            sceneViews.Add("gachaIndex", gachaIndexController);

            // Ticket mode hides the 3D home again right after SetupWorldCamera has shown it, then
            // starts the ticket draw as soon as the view is initialised.
            if (state == State.Ticket)
            {
                Home3DManager.Instance.Show(false);
                gachaIndexController.InitForTicket(ticketMasterItemId, ShowCharaDetail, ShowWeaponDetail);
                gachaIndexController.TryToLotGachaByTicket(ticketMasterItemId);
            }
            else if (state == State.Gacha)
            {
                yield return gachaIndexController.Preload(initialMasterGachaId);
                gachaIndexController.Init(initialMasterGachaId, ShowCharaDetail, ShowWeaponDetail);
            }
        }

        public void SetupWorldCamera()
        {
            // The camera object is created only once and reused on later calls, for example when a
            // detail view closes.
            if (cameraUI == null)
            {
                var cameraObject = new GameObject("CameraUI");
                cameraUI = cameraObject.AddComponent<Camera>();
                cameraUI.transform.SetParent(UIManager.instance.Container, false);
                // Renders both the Default and UI layers, so the 3D home and the UI are drawn by
                // one camera.
                cameraUI.cullingMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("UI");
            }

            var cameraInfo = Home3DManager.Instance.homeInfo.cameraList[(int)HomeInfo.Index.Gacha];
            cameraUI.backgroundColor = Color.black;
            cameraUI.orthographic = false;
            // Scales the stored field of view for the actual aspect ratio. A 16:9 screen keeps it
            // unchanged, while an aspect of 2.0 gives a factor of about 0.889, turning 60 degrees
            // into about 53.3.
            cameraUI.fieldOfView = cameraInfo.fieldOfView * (16f / 9f / cameraUI.aspect);
            cameraUI.transform.position = cameraInfo.position;
            cameraUI.transform.rotation = cameraInfo.rotation;
            cameraUI.nearClipPlane = 0.01f;
            cameraUI.farClipPlane = 1000f;
            cameraUI.depth = 1;
            cameraUI.gameObject.SetActive(true);

            Home3DManager.Instance.Show(true);
            Home3DManager.Instance.ChangeCameraByIndex((int)HomeInfo.Index.Gacha);
            Home3DManager.Instance.ShowCharacters(false);	// キャラを最前面に表示するので非表示にしておく

            var temporaryBG = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            // The temporary background is hidden so the 3D home shows behind the gacha UI.
            temporaryBG.gameObject.SetActive(false);
        }

        public void ShowCharaDetail(int masterObjectId)
        {
            // On open, the 3D home and index are hidden under the character-detail camera. On
            // close, SetupWorldCamera re-applies the gacha framing to whatever camera cameraUI
            // then holds, and the index refreshes its feature info.
            UIUtility.ShowRewardCharaDetail(masterObjectId, () =>
            {
                Home3DManager.Instance.Show(false);
                UIUtility.SetupCharaDetailCamera(ref cameraUI);
                gachaIndexController.gameObject.SetActive(false);
            },
            () =>
            {
                Home3DManager.Instance.Show(true);
                SetupWorldCamera();
                gachaIndexController.gameObject.SetActive(true);
                gachaIndexController.UpdateFeatureInfo();
            });
        }

        public void ShowWeaponDetail(int masterWeaponId)
        {
            // レベルとスキルレベル
            UIUtility.ShowWeaponDetail(masterWeaponId, 1, 1, () =>
            {
                Home3DManager.Instance.Show(false);
                UIUtility.SetupCharaDetailCamera(ref cameraUI);
                gachaIndexController.gameObject.SetActive(false);
            },
            () =>
            {
                Home3DManager.Instance.Show(true);
                SetupWorldCamera();
                gachaIndexController.gameObject.SetActive(true);
                gachaIndexController.UpdateFeatureInfo();
            });
        }
    }
}
