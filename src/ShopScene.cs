/*
 * Shop screen that wraps a Shop model: Setup builds it for a mode, OnUpdate calls its Update each
 * frame and fades back home once it reports exited, and the back button feeds a "back" event into
 * its queue. OnExit drops the model so that updates stop.
 */
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ショップシーン 
	/// </summary>
	public class ShopScene : BaseScene<ShopScene.State>
	{
		public enum State
		{
			Initializing,
		}

		private Shop shop;

		protected ShopScene() : base(SceneType.Shop) {}

		public static ShopScene Create()
		{
			return new ShopScene();
		}

		public void Setup(Shop.Mode mode)
		{
			shop = new Shop(mode);
		}

		public override IEnumerator OnBeforeEnter()
		{
			UIUtility.LoadSceneBGM(sceneType);

			yield return base.OnBeforeEnter();

			// Fetched before SetCommonFrame; when no commonFrame view exists, shop mode is simply
			// not set.
			var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			SetCommonFrame();
			if (commonFrame != null) {
				commonFrame.SetShopMode();
			}

			UIUtility.PushBackButtonCallback(() => {
				shop.eventQueue.Enqueue("back");
			});

			var background = GameSceneManager.Instance.GetTemporaryBackground();
			background.SetBackground(Home3DManager.Instance.GetCaptureHome());
			background.gameObject.SetActive(true);
			// Unlike SelectDeckScene, the home capture is drawn as a screen overlay at sort order
			// 100.
			background.canvas.sortingOrder = 100;
			background.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			background.animator.Play("ShowIdle");
		}

		public override IEnumerator OnEnter()
		{
			UIUtility.PlaySceneBGM(sceneType);
			UIEventManager.Instance.shouldExecute = true;
			yield return base.OnEnter();
		}

		public override IEnumerator OnExit()
		{
			UIEventManager.Instance.shouldExecute = false;
			// With shop null, OnUpdate neither updates it nor calls ChangeHomeScene again.
			shop = null;
			yield return base.OnExit();
		}

		public override void OnUpdate()
		{
			if (shop != null) {
				shop.Update();
				if (shop.exited) {
					SceneChangeUtility.ChangeHomeScene();
				}
			}
		}

		protected override IEnumerator PreloadAssets()
		{
			var requiredAssets = new[] {
				"sounds/se/home.unity3d",
				"ui/uiimage/commonframe.unity3d",
				"ui/scenebackground/nbg_001_001.unity3d",
				UIUtility.GetSceneBackgroundAssetBundlePath("nbg_001_001")
			};
			AssetLoader.LoadAssets(requiredAssets, AssetLoader.AssetType.NoBattle);
			// Polls each frame until AssetLoader reports every queued asset ready.
			while (!AssetLoader.allAssetsReady) {
				yield return null;
			}
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
