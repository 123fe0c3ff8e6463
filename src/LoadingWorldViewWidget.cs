/*
 * Fills a loading screen in one of three layouts: large tip, world or character. Each layout shows
 * exactly one of the three images and hides the other two before setting the texts and sprite.
 * Visibility is only the CanvasGroup alpha, which Show fetches lazily.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class LoadingWorldViewWidget : Widget
	{
		public UIImage worldImage;
		public UIImage charaPose;
		public UIImage tipsLImage;

		public UIImage bg;
		public UIText description;
		public UIText title;

		private CanvasGroup canvasGroup;

		private void Awake()
		{
			canvasGroup = this.GetComponent<CanvasGroup>();
		}

		public void SetTipsL(string titleKey, string descKey, Sprite sprite)
		{
			Show(true);

			this.charaPose.gameObject.SetActive(false);
			this.worldImage.gameObject.SetActive(false);
			this.tipsLImage.gameObject.SetActive(true);

			// A null or empty key gives empty text instead of being localized; SetWorld does the
			// same, while SetCharacter localizes its keys as given.
			title.text = string.IsNullOrEmpty(titleKey) ? string.Empty : MasterText.Localize(titleKey);
			description.text = string.IsNullOrEmpty(descKey) ? string.Empty : MasterText.Localize(descKey);

			this.tipsLImage.sprite = sprite;
		}

		public void SetWorld(string titleKey, string descKey, Sprite sprite)
		{
			Show(true);

			this.charaPose.gameObject.SetActive(false);
			this.worldImage.gameObject.SetActive(true);
			this.tipsLImage.gameObject.SetActive(false);

			title.text = string.IsNullOrEmpty(titleKey) ? string.Empty : MasterText.Localize(titleKey);
			description.text = string.IsNullOrEmpty(descKey) ? string.Empty : MasterText.Localize(descKey);

			worldImage.sprite = sprite;
		}

		public void SetCharacter(string titleKey, string descKey, Sprite sprite)
		{
			Show(true);

			this.charaPose.gameObject.SetActive(true);
			this.worldImage.gameObject.SetActive(false);
			this.tipsLImage.gameObject.SetActive(false);

			title.text = MasterText.Localize(titleKey);
			description.text = MasterText.Localize(descKey);

			charaPose.sprite = sprite;
		}

		public void Show(bool flag)
		{
			// Lets Show work even before Awake has cached the group.
			if (canvasGroup == null)
			{
				canvasGroup = this.GetComponent<CanvasGroup>();
			}

			// Changes alpha only; raycast blocking and interactivity are left as they are.
			canvasGroup.alpha = flag ? 1 : 0;
		}
	}
}
