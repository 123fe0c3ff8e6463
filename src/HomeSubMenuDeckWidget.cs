/*
 * Animates a deck sub-menu panel in and out with LeanTween. OnShowAnimation and OnHideAnimation
 * slide the inner wrapper sideways between x = width and x = 0, while Open and Close move the
 * panel itself between bottomPos and topPos; both pairs fade the same canvasGroup. Init must run
 * before Open or Close because it fetches rectTransform.
 */
using Jalsato.Service.Common;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class HomeSubMenuDeckWidget : Widget
	{
		public UIImage bg;
		public UIText weaponSaleDescription;
		public UIText weaponSaleLabel;
		public UIButton goWeaponSale;
		public UIText weaponEvolveDescription;
		public UIText weaponEvolveLabel;
		public UIButton goWeaponEvolve;
		public UIText weaponUpgradeDescription;
		public UIText weaponUpgradeLabel;
		public UIButton goWeaponUpgrade;
		public UIText weaponLabelValue;
		public UIImage weaponLabel;
		public UIText charaUpgradeDescription;
		public UIText charaUpgradeLabel;
		public UIButton goCharaUpgrade;
		public UIText charaDeckDescription;
		public UIText charaDeckLabel;
		public UIButton goCharaDeck;
		public UIText loadLabelValue;
		public UIImage lordLabel;
		public UIImage subMenuDeckTitleBg;
		public UIText subMenuDeckTitle;

		public RectTransform wrapper;
		public CanvasGroup canvasGroup;

		private const float TIME = 0.1f;

		public CommonButtonWidget openLordDeck;
		public CommonButtonWidget openLordUpgrade;

		public CommonButtonWidget openWeaponUpgrade;
		public CommonButtonWidget openWeaponEvolve;
		public CommonButtonWidget openWeaponSale;

		private RectTransform rectTransform = null;
		/// <summary>
		/// Horizontal offset of wrapper while hidden; showing tweens x from 718 to 0, and hiding
		/// tweens it from 0 back to 718.
		/// </summary>
		private float width = 718f;
		/// <summary>
		/// Open moves y from 30 (bottomPos) to 70 (topPos) and Close does the reverse; only y is
		/// tweened, and x stays at -200 as set before each move.
		/// </summary>
		private readonly Vector2 bottomPos = new Vector2(-200f, 30f);
		private readonly Vector2 topPos = new Vector2(-200f, 70f);
	
		public void Awake()
		{
			// Starts off to the side, invisible and not catching clicks, until OnShowAnimation
			// runs.
			wrapper.anchoredPosition = new Vector2(width, 0f);
			canvasGroup.alpha = 0f;
			canvasGroup.blocksRaycasts = false;
		}

		public void OnShowAnimation(Action onFinish = null)
		{
			wrapper.anchoredPosition = new Vector3(width, 0f);
			canvasGroup.alpha = 0f;
			// Input is turned on at the start of the slide, so the panel can be clicked while it
			// is still moving in.
			canvasGroup.blocksRaycasts = true;

			LTDescr result = LeanTween.value(wrapper.gameObject, (float value) =>
			{
				Vector2 v = wrapper.anchoredPosition;
				v.x = value;
				wrapper.anchoredPosition = v;
			}, width, 0f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
			if(onFinish != null)
			{
				result.setOnComplete(onFinish);
			}

			LeanTween.value(gameObject, (float val) =>
			{
				canvasGroup.alpha = val;
			}, 0f, 1f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void OnHideAnimation()
		{
			LeanTween.value(wrapper.gameObject, (float value) =>
			{
				Vector2 v = wrapper.anchoredPosition;
				v.x = value;
				wrapper.anchoredPosition = v;
			}, 0f, width, 0.2f).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() =>
			{
				canvasGroup.blocksRaycasts = false;
			});

			LeanTween.value(gameObject, (float val) =>
			{
				canvasGroup.alpha = val;
			}, 1f, 0f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void Init()
		{
			rectTransform = GetComponent<RectTransform>();
			// Rebinds canvasGroup to the CanvasGroup on this object; every later fade and input
			// toggle uses that group.
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}

		public void Open(Action onFinish)
		{
			gameObject.SetActive(true);

			rectTransform.anchoredPosition = bottomPos;
			canvasGroup.alpha = 0;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;

			// Input and onFinish wait until the 0.1 s rise has ended.
			LeanTween.moveY(rectTransform, topPos.y, TIME).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
			{
				canvasGroup.interactable = true;
				canvasGroup.blocksRaycasts = true;
				if (onFinish != null)
				{
					onFinish();
				}
			});

			LeanTween.alphaCanvas(canvasGroup, 1, TIME).setEase(LeanTweenType.easeInCubic);
		}

		public void Close(Action onFinish)
		{
			// Input is cut before the drop starts; the completion handler sets alpha to 0 and
			// input off again before calling onFinish.
			rectTransform.anchoredPosition = topPos;
			canvasGroup.alpha = 1;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;

			LeanTween.moveY(rectTransform, bottomPos.y, TIME).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
			{
				canvasGroup.interactable = false;
				canvasGroup.alpha = 0;
				canvasGroup.blocksRaycasts = false;

				if (onFinish != null)
				{
					onFinish();
				}
			});

			LeanTween.alphaCanvas(canvasGroup, 0, TIME).setEase(LeanTweenType.easeOutCubic);
		}
	}
}
