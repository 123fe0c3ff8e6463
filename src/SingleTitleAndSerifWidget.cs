/*
 * Fades a title group and a serif group in and out and sets their texts. Each animation first
 * cancels running tweens on both groups so a new tween does not fight an old one. On entry or
 * chapter change both snap to transparent, the title fades in over 1 s and the serif group follows
 * after a third of a second; exit fades both from 1 to 0 in about 0.13 s.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.GameData.Player;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class SingleTitleAndSerifWidget : Widget {
	public UIText naviText;

	public UIText naviCharaNameValue;

	public UIImage balloon;

	public UIText storyTitleVaule;

	public RectTransform storyTitle;

	public CanvasGroup titleGroup;

	public CanvasGroup serifGroup;

	public void OnEntryAnimation()
	{
		this.OnChapterChangeAnimation();
	}

	public void OnExitAnimation()
	{
		LeanTween.cancel(this.serifGroup.gameObject);
		LeanTween.cancel(this.titleGroup.gameObject);
		LeanTween.value(
			this.titleGroup.gameObject, 
			(float val) =>
			{
				 this.titleGroup.alpha = val;
			}, 1, 0, 0.133333f).setEase(LeanTweenType.easeInOutExpo);
		LeanTween.value(
			this.serifGroup.gameObject, 
			(float val) =>
			{
				 this.serifGroup.alpha = val;
			}, 1, 0, 0.133333f).setEase(LeanTweenType.easeInOutExpo);
	}

	public void OnChapterChangeAnimation()
	{
		LeanTween.cancel(this.serifGroup.gameObject);
		LeanTween.cancel(this.titleGroup.gameObject);
		this.titleGroup.alpha = 0;
		this.serifGroup.alpha = 0;

		LeanTween.value(this.serifGroup.gameObject, (float val) => { this.serifGroup.alpha = val; }, 0f, 1, 1f).setEase(LeanTweenType.easeOutCirc).setDelay(0.33333334f);
		LeanTween.value(this.titleGroup.gameObject, (float val) => { this.titleGroup.alpha = val; }, 0f, 1, 1f).setEase(LeanTweenType.easeInOutExpo);
	}

	public void Initialize(Part partData, Episode currentEpisode)
	{
		this.storyTitleVaule.text = MasterText.Localize(partData.masterStoryPart.partTitle);
	}

	public void SetNaviText(string charaName, string value)
	{
		this.naviCharaNameValue.text = charaName;
		this.naviText.text = value;
	}

	public void ShowNaviText()
	{
		this.balloon.gameObject.SetActive(true);
	}

	/// <summary>
	/// Only the balloon is toggled; the texts set by SetNaviText stay as they are.
	/// </summary>
	public void HideNaviText()
	{
		this.balloon.gameObject.SetActive(false);
	}
}
}
