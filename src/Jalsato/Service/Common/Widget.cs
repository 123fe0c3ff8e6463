/*
 * Gives a widget the same modal-background helper as ViewController, and uses ViewController's
 * default color. A child named "background" is created once as the first sibling and stretched to
 * fill the widget. It gets a UIModalBG with the chosen image and color, plus a UIButton whose
 * release runs closeAction. Later calls return the existing UIModalBG.
 */
using UnityEngine;

namespace Jalsato.Service.Common
{
	public class Widget : MonoBehaviour
	{
		public UIModalBG AddModalBackground() {
			return AddModalBackground (Jalsato.Service.Common.ViewController.DEFAULT_MODAL_BACKGROUND_COLOR, null);
		}
		
		public UIModalBG AddModalBackground(Color color, System.Action closeAction) {
			return AddModalBackground (null, null, color, closeAction);
		}
		
		public UIModalBG AddModalBackground(string imagePath, string imageName, Color color, System.Action closeAction) 
		{
			var existingBackground = transform.FindChild ("background");

			//すでに追加されたらreturn
			if (existingBackground != null) {
					return existingBackground.GetComponent<UIModalBG> ();
			}

			var background = new GameObject ("background");
			background.transform.SetParent(transform, false);
			background.transform.SetAsFirstSibling ();

			var rect = background.AddComponent<RectTransform> ();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.anchoredPosition = Vector2.zero;
			rect.sizeDelta = Vector2.zero;

			var modalBg = background.AddComponent<UIModalBG> ();
			modalBg.SetImageName (imagePath, imageName);
			modalBg.color = color;

			var button = background.AddComponent<UIButton> ();
			button.onUpAction = closeAction;

			// Unlike ViewController, no reference to the background is stored.
			return modalBg;
		}
	}
}
