/*
 * Shows one loading tip: it localizes the title and description keys and sets the image, and it
 * controls visibility only through canvas alpha.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class LoadingTipsWidget : Widget
	{
		public UIImage tipsImage;
		public UIText description;
		public UIText title;


		private CanvasGroup canvasGroup;

		private void Awake()
		{
			canvasGroup = this.GetComponent<CanvasGroup>();
		}

		public void Set(string titleKey, string descKey, Sprite sprite)
		{
			Show(true);

			title.text = MasterText.Localize(titleKey);
			description.text = MasterText.Localize(descKey);

			tipsImage.sprite = sprite;
		}

		public void Show(bool flag)
		{
			// Fetched here too, so Show works even when it is called before Awake has run.
			if (canvasGroup == null)
			{
				canvasGroup = this.GetComponent<CanvasGroup>();
			}

			canvasGroup.alpha = flag ? 1 : 0;
		}
	}
}
