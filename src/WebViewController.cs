/*
 * Modal view that places a native WebView inside given screen insets and closes when tapped
 * outside it. Init creates the WebView object and sets its margins scaled by
 * ClientCapability.SCALE. It then sizes the UI widget to match, stores the insets for hit testing,
 * and normalizes and loads the URL. Child buttons and the modal background both go through event
 * names, and both can remove the view through UIManager. OnDestroy destroys the WebView's
 * GameObject, because Init creates it as a separate root object.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Ville;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class WebViewController : NoranecoViewController
	{
		/// <summary>
		/// Insets from each screen edge, reduced by MARGIN, that OnClickOutsideModal uses to tell
		/// whether a tap fell outside the web area.
		/// </summary>
		private float _left;
		private float _top;
		private float _right;
		private float _bottom;

		private WebView _wv;

		private const int MARGIN = 32;

		public WebViewWidget webviewWidget;	// NGUIからUGUIに変更している

		#region #### Unity Callback ####
		protected override void Awake()
		{
			base.Awake();
			// A sortingOrder of 20000 draws this canvas above canvases with a lower order.
			gameObject.GetComponent<Canvas>().sortingOrder = 20000;
		}

		private void Start()
		{
			AddModalBackground(Service.Common.ViewController.DEFAULT_MODAL_BACKGROUND_COLOR, OnClickOutsideModal);

			// Passing true includes inactive children, so buttons hidden at this point still get
			// the callback.
			UIButton[] buttonArray = GetComponentsInChildren<UIButton>(true);
			foreach (var button in buttonArray)
			{
				button.onUpAction = OnEventCallback;
			}
		}

		private void OnDestroy()
		{
			if (_wv != null)
			{
				Destroy(_wv.gameObject);
				_wv = null;
			}
		}

		#endregion // #### Unity Callback ####

		/// <summary>
		/// Init.
		/// ANDEVICE-4998 left / top / right / bottom は常に座標の絶対値で使用する
		/// </summary>
		public void Init(int left, int top, int right, int bottom, string url, bool frame)
		{
			Transform panelTransform = this.gameObject.transform.Find("webview");
			// Init expects a child named webview; frame only toggles its visibility.
			panelTransform.gameObject.SetActive(frame);

			var go = new GameObject ("WebView");
			_wv = go.AddComponent<WebView>();

			// ANDEVICE-4998 画面端からモーダルの位置まで MARGIN 分の白い余白があるが、WebViewがその分上にあるので補正が必要
			_wv.SetMargins (
				Mathf.FloorToInt(left  * ClientCapability.SCALE),
				Mathf.FloorToInt(top   * ClientCapability.SCALE),
				Mathf.CeilToInt(right  * ClientCapability.SCALE),
				Mathf.CeilToInt(bottom * ClientCapability.SCALE)
			);

			RectTransform rt = (RectTransform) webviewWidget.transform;
			var localScale = webviewWidget.transform.parent.localScale;
			// offsetMin and offsetMax are in the parent's scaled units, so each inset is divided
			// by the parent scale and widened outward by MARGIN. For example, left 100 at scale 2
			// gives offsetMin.x 18.
			rt.offsetMin = new Vector2 (left   / localScale.x - MARGIN, bottom / localScale.x - MARGIN);
			rt.offsetMax = new Vector2 (-(right / localScale.y - MARGIN), -(top / localScale.y - MARGIN));

			// 領域内判定するための絶対値
			_left   = left   - MARGIN * localScale.x;
			_top    = top    - MARGIN * localScale.x;
			_right  = right  - MARGIN * localScale.y;
			_bottom = bottom - MARGIN * localScale.y;

			if (! string.IsNullOrEmpty (url))
			{
				if (url.StartsWith ("ext:")) {
					url = FileUtility.GetTrueFilePath(url);
				}

				// webview の制限？で半角スペースがURL文字列に含まれると正常に読み込みが行えないため置き換えます。
				if (url.IndexOf ("http:") != 0 && url.IndexOf ("https:") != 0) {
					url = "file://" + url.Replace (" ", "%20");
				}
			}

			_wv.LoadURL (url);
			_wv.SetVisibility (true);
		}

		/// <summary>
		/// This does nothing before Init or after OnDestroy, while _wv is null.
		/// </summary>
		public void EvaluateJS(string js)
		{
			if (_wv != null)
			{
				_wv.EvaluateJS(js);
			}
		}

		public void AddHandler(string command, System.Action<Hashtable> handler)
		{
			if (_wv != null)
			{
				_wv.AddHandler(command, handler);
			}
		}

		public void OnCloseButton()
		{
		}

		/// <summary>
		/// Only the CloseButton event acts; any other button name is ignored.
		/// </summary>
		private void OnEventCallback()
		{
			var eventName = GetCurrentEventName();

			switch (eventName)
			{
			case "CloseButton":
			{
				Service.Common.UIManager.instance.RemoveView(this);
				break;
			}
			}
		}

		private void OnClickOutsideModal()
		{
			var eventName = GetCurrentEventName();

			switch (eventName)
			{
			case "background":
			{
				// ANDEVICE-4998 モーダル外をタップしたときのパラメータの算出処理を補正
				var pos = (Input.touchCount == 1)
					? Input.touches[0].position
					: new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
				// Single-touch input uses that touch, and other input uses the mouse. Flipping y
				// to a top-down origin lets it be compared with _top and _bottom the same way x is
				// compared with _left and _right.
				pos.y = Screen.height - pos.y;

				// Before Init there is no WebView, so any background tap closes the view.
				if (_wv == null)
				{
					Service.Common.UIManager.instance.RemoveView(this);
				}
				// WebView領域外タップ
				else
				{
					// A tap counts as outside when it is left of _left, at or past Screen.width -
					// _right, above _top, or at or below Screen.height - _bottom. For example,
					// with width 1000 and _right 36, a tap at x 964 closes the view, and taps
					// inside the web area leave it open.
					if (pos.x < _left || Screen.width - _right <= pos.x || pos.y < _top || Screen.height - _bottom <= pos.y) {
						Service.Common.UIManager.instance.RemoveView(this);
					}
				}
				break;
			}
			}
		}

		/// <summary>
		/// Maps page commands to scene changes, and each handler ignores its Hashtable argument.
		/// This has to run after Init, because AddHandler does nothing while _wv is null.
		/// </summary>
		void InstallSceneChangeHandlers() {
			AddHandler ("Gacha"       , ((h) => { SceneChangeUtility.ChangeGachaScene (GachaScene.State.Gacha, -1); }));
			AddHandler ("Event"       , ((h) => { SceneChangeUtility.ChangeEventQuestScene (null); }));
			AddHandler ("GemShop"     , ((h) => { SceneChangeUtility.ChangeShopScene (Shop.Mode.Gem); }));
			AddHandler ("TicketShop"  , ((h) => { SceneChangeUtility.ChangeShopScene (Shop.Mode.Ticket); }));
			AddHandler ("ItemShop"    , ((h) => { SceneChangeUtility.ChangeShopScene (Shop.Mode.Item); }));
		}

	}
}
