/*
 * Base behaviour for a view. It forwards Unity's Update to an overridable OnUpdate and raises C#
 * events from the virtual OnEvent, OnFadeIn, OnFadeOut and OnRemove hooks. It can also insert a
 * full-stretch modal background behind its children. The background is found again by the child
 * name "background", so repeated calls reuse the first one, and ChangeModalBackgroundColor
 * recolors it.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Common
{
	public class ViewController : MonoBehaviour
	{
		public bool externalManageFlag;

		protected bool shouldBlockEvent = false;

		private Sprite[] sprites;
		

		#region callback

		public event System.Action onRemove; //OnRemove callback

		public event System.Action<string> onEvent; //OnEvent callback

		public event System.Action onFadeOut; //OnFadeOut callback

		public event System.Action onFadeIn; //OnFadeIn callback
		
		#endregion

		#region  readonly

		/// <summary>
		/// Black at 60% alpha; Widget also uses this as its default.
		/// </summary>
		public readonly static Color DEFAULT_MODAL_BACKGROUND_COLOR = new Color (0f, 0F, 0f, 0.6f);


		#endregion
		// View名
		public string viewName {
			get {
				return gameObject.name;
			}
		}
		
		protected GameObject modalBackground;
		
		// Awake()
		protected virtual void Awake ()
		{
		}
		
		// Update()
		void Update ()
		{
			// Subclasses override OnUpdate instead of Update, since Update is private here.
			this.OnUpdate ();
		}
		



		
		// (virtual)OnUpdate()
		protected virtual void OnUpdate () {
			
		}
		
		// (virtual)OnException()
		protected virtual void OnException (System.Exception e)
		{
		}
		
		// (virtual)OnEvent()
		protected virtual void OnEvent(string eventId)
		{
			
			// An event is null when nothing is subscribed, so each raise checks it first.
			if (onEvent != null) {
				onEvent(eventId);
			}
		}
		
		// (virtual)OnFadeOut()
		public virtual void OnFadeOut(){
			if (onFadeOut != null) {
				onFadeOut();
			}
		}

		// (virtual)OnFadeIn()
		public virtual void OnFadeIn(){
			if (onFadeIn != null) {
				onFadeIn();
			}
		}

		// (virtual)OnRemove()
		public virtual void OnRemove(){
			if (onRemove != null) {
				onRemove();
			}
		}
		
		public UIModalBG AddModalBackground() {
			return AddModalBackground (DEFAULT_MODAL_BACKGROUND_COLOR, null);
		}

		public UIModalBG AddModalBackground(Color color, System.Action closeAction) {
			return AddModalBackground (null, null, color, closeAction);
		}

		public UIModalBG AddModalBackground(string imagePath, string imageName, Color color, System.Action closeAction) {
			// Any child named background counts, even one not made here; if that child has no
			// UIModalBG, GetComponent returns null.
			var existingBackground = transform.FindChild ("background");

			//すでに追加されたらreturn
			if (existingBackground != null) {
					return existingBackground.GetComponent<UIModalBG> ();
			}

			var background = new GameObject ("background");
			background.transform.SetParent(transform, false);
			// The first sibling renders first, so the background draws behind the view's other
			// children.
			background.transform.SetAsFirstSibling ();

			// Anchors from 0 to 1 with zero size delta and zero position make the rect fill its
			// parent exactly.
			var rect = background.AddComponent<RectTransform> ();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.anchoredPosition = Vector2.zero;
			rect.sizeDelta = Vector2.zero;

			var modalBg = background.AddComponent<UIModalBG> ();
			modalBg.SetImageName (imagePath, imageName);
			modalBg.color = color;

			// The UIButton sends a release to closeAction; with the parameterless overload,
			// closeAction is null.
			var button = background.AddComponent<UIButton> ();
			button.onUpAction = closeAction;

			// This field is not set on the early-return path above.
			modalBackground = background;

			return modalBg;
		}

		public void ChangeModalBackgroundColor(Color color) {
			var existingBackground = transform.FindChild ("background");

			if (existingBackground != null) {
					existingBackground.GetComponent<UIModalBG> ().color = color;
			}
		}


		/// <summary>
		/// このViweをdestroyする
		///		オーバーライドする際には以下の処理を実施する必要がある
		///		 - gameobjectの破棄
		///		 - SceneObjectControllerが保持するSceneObjectListから参照を削除
		///		 - このviewに開かれているViewがあった場合それらを破棄させる（zindexが小さい方から順番に）
		///		 - destroyがよばれた場合は、戻るボタンを押したとみなすか(tips)
		/// </summary>
		public virtual void Destroy()
		{
			
		}
	}
	
}
