/*
 * Test scene that, on entry, opens a large modal window in web view mode and loads a test page,
 * setting up the common frame afterward. Its other overrides mostly pass straight through to
 * BaseScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class WebViewTestScene : BaseScene<WebViewTestScene.State>
	{
		// シーンの状態列挙
		public enum State
		{
			Initializing,

			WaitForAuthentication,
			WaitForPlayerData,
		}

		protected WebViewTestScene() : base(SceneType.WebViewTestScene)
		{
		}


		public static WebViewTestScene Create()
		{
			return new WebViewTestScene();
		}

		public override IEnumerator OnBeforeEnter()
		{
			yield return base.OnBeforeEnter();
		}

		private ModalWindowLController _webViewController;

		public override IEnumerator OnEnter()
		{
			yield return base.OnEnter();

			_webViewController = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			// Time.realtimeSinceStartup is appended as the query string, so each time the scene
			// opens it requests a URL that differs from the one before.
			_webViewController.SetWebViewMode("WebViewTester", string.Format("https://assets.example/nightly/sandbox/index.html?{0}",Time.realtimeSinceStartup));
			SetCommonFrame();
		}

		public override IEnumerator OnExit()
		{
			// UI event handling is switched off when the scene exits.
			SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;
			yield break;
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
