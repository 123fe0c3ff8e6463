/*
 * Hosts a native web view inside a modal. Init creates the WebView object under the webView root,
 * registers a system.GoToScene handler and a Gacha handler that change scenes, sizes the view with
 * screen-pixel margins derived from the root's layout, and loads the URL through LoadURL. Reload,
 * EvaluateJS, AddHandler and Show work on the view that Init created. OnClose and OnDestroy
 * destroy it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco 
{
    public class ModalWindowLWebViewWidget : Widget
    {
        public RectTransform webViewRoot;
        private WebView _wv;
        private UIText titleValue;

        private string url;

        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        void Awake()
        {
            if (webViewRoot == null)
            {
                var child = transform.FindChild ("webView");
                if (child != null)
                {
                    webViewRoot = child.GetComponent<RectTransform>();
                }
            }
        }

        /// <summary>
        /// Repeats the lookup from Awake, so Init still finds the root if it runs before Awake or
        /// after the reference has been cleared.
        /// </summary>
        private RectTransform GetRoot()
        {
            if (webViewRoot == null)
            {
                var child = transform.FindChild ("webView");
                if (child != null)
                {
                    webViewRoot = child.GetComponent<RectTransform>();
                }
            }
            return webViewRoot;
        }
        
        void OnDestroy()
        {
            if (_wv != null)
            {
                GameObject.Destroy(_wv.gameObject);
                _wv = null;
            }
        }

        public void Reload ()
        {
            LoadURL(this.url);
        }

        public void Init (string url)
        {
            this.url = url;

            // Needs a CanvasScaler on a parent object. orgHeight is the reference width stretched
            // to the screen's aspect ratio. Example: a reference width of 750 on a 1500×3000
            // screen gives 1500.
            CanvasScaler scaler = GetComponentInParent<CanvasScaler> ();
            float orgWidth = scaler.referenceResolution.x;
            float orgHeight = orgWidth * Screen.height / Screen.width;

            GameObject webViewObject = new GameObject ("WebView");
            webViewObject.transform.SetParent (GetRoot());
            _wv = webViewObject.AddComponent<WebView> ();

            // コールバック設定
            _wv.mHandlers ["system.GoToScene"] = (Hashtable h) => {
				string scenename = h["scenename"] as string;
				// Scene names other than the five listed are ignored. For gacha, gachaid must be
				// an integer string for int.Parse to succeed.
				switch (scenename) {
				case "gacha":
					{
						string gachaId = h["gachaid"] as string;
						SceneChangeUtility.ChangeGachaScene (GachaScene.State.Gacha, int.Parse (gachaId), true);	
					}
				    break;
				case "event":
					SceneChangeUtility.ChangeEventQuestScene(true);
					break;
				case "gemshop":
					SceneChangeUtility.ChangeShopScene (Shop.Mode.Gem, true);
					break;
				case "ticketshop":
					SceneChangeUtility.ChangeShopScene (Shop.Mode.Ticket, true);
					break;
				case "itemshop":
					SceneChangeUtility.ChangeShopScene (Shop.Mode.Item, true);
					break;
				}
			};

            // webViewRoot is read directly here because GetRoot, above, has already tried to fill
            // it.
            Vector2 padding = this.webViewRoot.anchoredPosition;
            float ratioW = Screen.width / orgWidth;
            float ratioH = Screen.height / orgHeight;
            padding = new Vector2(padding.x * ratioW, padding.y * ratioH);

            // Continuing the example with a ratio of 2: a root of 650×1200 reference units offset
            // up by 20 gives side margins of 100, a top margin of 300−40 = 260 and a bottom margin
            // of 340. These are then scaled by ClientCapability.SCALE, with left and top rounded
            // down and right and bottom rounded up.
            float wvWidth = (orgWidth - this.webViewRoot.sizeDelta.x) * ratioW / 2;
            float wvHeight = (orgHeight - this.webViewRoot.sizeDelta.y) * ratioH / 2;
            float left = wvWidth;
            float right = wvWidth;
            float top = wvHeight - padding.y;
            float bottom = wvHeight + padding.y;
            _wv.SetMargins(
                Mathf.FloorToInt(left * ClientCapability.SCALE),
                Mathf.FloorToInt(top * ClientCapability.SCALE),
                Mathf.CeilToInt(right * ClientCapability.SCALE),
                Mathf.CeilToInt(bottom * ClientCapability.SCALE)
            );
            LoadURL (this.url);

            this.InstallSceneChangeHandlers ();
        }

        void LoadURL(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (url.StartsWith ("ext:"))
                {
                    url = FileUtility.GetTrueFilePath (url);
                }
                if (string.Compare(url, "about:blank", true) != 0 &&
                    !url.StartsWith ("http:") &&
                    !url.StartsWith ("https:"))
                {
                    url = "file://" + url.Replace (" ", "%20");
                }
            }
            // Requires the view created by Init, and makes it visible on every load.
            _wv.LoadURL (url);
            _wv.SetVisibility (true);
        }
        
        public void OnClose ()
        {
            if (_wv != null)
            {
                GameObject.Destroy(_wv.gameObject);
                _wv = null;
            }
        }

        public void EvaluateJS(string js)
        {
            if (_wv != null)
            {
                _wv.EvaluateJS (js);
            }
        }

        public void AddHandler (string command, System.Action<Hashtable> handler)
        {
            if (_wv != null)
            {
                _wv.AddHandler (command, handler);
            }

        }

        void InstallSceneChangeHandlers ()
        {
			// The Gacha command opens the gacha scene with id −1, unlike system.GoToScene, which
			// passes a parsed id.
			this.AddHandler ("Gacha", (h) => {
				SceneChangeUtility.ChangeGachaScene (GachaScene.State.Gacha, -1, true);
			});
        }

        /// <summary>
        /// Requires the view created by Init. The native view and the root object are shown or
        /// hidden together.
        /// </summary>
        public void Show(bool flag)
        {
            this._wv.SetVisibility (flag);
            this.webViewRoot.gameObject.SetActive (flag);
        }
    }
}
