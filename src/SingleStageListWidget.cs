/*
 * Shows a chapter's episodes as a list panel that slides in from the right while fading in.
 * LoadEpisodes sets the chapter header, clears the old rows, keeps the episodes not in the Disable
 * state, sorts them, and clones the hidden template row once per episode before starting the
 * scroll setup. The header sprite name is stored so OnDestroy can unload the same sprite that
 * InitQuestHeader requested.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.GameData.Player;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class SingleStageListWidget : Widget {
	/// <summary>
	/// Horizontal offset of the hidden position; show tweens the wrapper from here to 0, and hide
	/// tweens it back here.
	/// </summary>
	private float width = 748;

	public UIText questTitle;

	public UIImage star3Off;

	public UIImage star3On;

	public RectTransform star3;

	public UIImage star2Off;

	public UIImage star2On;

	public RectTransform star2;

	public UIImage star1Off;

	public UIImage star1On;

	public RectTransform star1;

	public UIButton questInfo;

	public UIText stageNewLabel;

	public UIImage stageNewBadge;

	public UIText stageClearLabel;

	public UIImage stageClearBadge;

	public RectTransform statusBadge;

	public UIImage stageImage;

	public UIText stageTitle;

	public RectTransform wrapper;

	public CanvasGroup canvasGroup;

	/// <summary>
	/// Template row that Start hides and LoadEpisodes clones for each episode.
	/// </summary>
	public SingleQuestUnitWidget episodeItem;

	public RectTransform listContainer;

	public UIScrollView scrollView;

	private string questHeaderName;

	public void Awake()
	{
		// Starts hidden and off to the right, the same state OnShowAnimation resets to before it
		// tweens.
		this.wrapper.transform.localPosition = new Vector3(width, 0);
		this.canvasGroup.alpha = 0f;
	}

	public void OnShowAnimation()
	{
		this.wrapper.transform.localPosition = new Vector3(width, 0, 0);
		this.canvasGroup.alpha = 0;

		LeanTween.moveX(this.wrapper, 0, 0.2f).setEase(LeanTweenType.easeInOutExpo);
		LeanTween.value(
			this.gameObject, 
			(float val) =>
			{
				this.canvasGroup.alpha = val;
			}, 0f, 1, 0.2f
		).setEase(LeanTweenType.easeInOutExpo);
	}

	public void OnHideAnimation()
	{
		// The slide starts from the wrapper's current x, while the fade always starts from alpha
		// 1.
		LeanTween.moveX(this.wrapper, width, 0.2f).setEase(LeanTweenType.easeInOutExpo);
		LeanTween.value(
			this.gameObject, 
			(float val) =>
			{
				this.canvasGroup.alpha = val;
			}, 1, 0f, 0.2f
		).setEase(LeanTweenType.easeInOutExpo);
	}

	public void Start()
	{
		this.episodeItem.gameObject.SetActive(false);
	}

	public void LoadEpisodes(Chapter chapter, Action<int> onTapAction, Action<int> openDetailAction, bool isHardMode)
	{
		this.InitQuestHeader(chapter);
		foreach (var episodeUnit in this.listContainer.transform)
		{
			Destroy(((Transform)episodeUnit).gameObject);
		}
		var list = new List<Episode>();
		foreach (var episode in chapter.episodes)
		{
			if (episode.currentState != StoryNodeState.Disable)
			{
				list.Add(episode);
			}
		}
		// Ascending by priority; each clone is then moved to first sibling, so the last one added
		// ends on top, e.g. priorities 1, 2, 3 display as 3, 2, 1.
		list.Sort(delegate (Episode a, Episode b)
		{
			return a.masterStoryEpisode.priotity - b.masterStoryEpisode.priotity;
		});
		foreach (var episode in list)
		{
			var episodeObject = (SingleQuestUnitWidget)Instantiate(this.episodeItem);
			episodeObject.transform.SetParent(this.listContainer.transform);
			episodeObject.transform.ResetLocalTransform();
			episodeObject.gameObject.SetActive(true);
			episodeObject.Initialize(onTapAction, episode, isHardMode);
			episodeObject.transform.SetAsFirstSibling();
			// Copies the id so the detail callback passes this row's episode id.
			var episodeId = episode.id;
			episodeObject.questInfo.button.onUpAction = () =>
			{
				openDetailAction(episodeId);
			};
		}
		this.StartCoroutine(UIUtility.InitializeVerticalScroll(this.scrollView, this.listContainer));
	}

	private void InitQuestHeader(Chapter chapter)
	{
		// Pads the header id to three digits, e.g. 7 gives qheader_007.
		this.questHeaderName = string.Format("qheader_{0:000}", chapter.masterStoryChapter.questHeaderId);
		this.stageImage.sprite = null;
		this.stageImage.color = Color.black;
		AssetLoader.GetSprite(UIUtility.GetQuestHeaderImageAssetBundlePath(this.questHeaderName), this.questHeaderName, (sp) =>
		{
			// The widget may be destroyed before the sprite arrives, so the image is checked
			// first.
			if (this.stageImage != null)
			{
				this.stageImage.sprite = sp;
				this.stageImage.color = Color.white;
			}
		});
		this.stageTitle.text = MasterText.Localize(chapter.masterStoryChapter.chapterTitle);
	}

	public void OnDestroy()
	{
		if (this.stageImage != null)
		{
			this.stageImage.UnrefAsset();
		}
		// Unloads only if a header was requested and the loader still exists.
		if (!string.IsNullOrEmpty(this.questHeaderName) && AssetLoader.Instance != null)
		{
			AssetLoader.UnloadSprite(UIUtility.GetQuestHeaderImageAssetBundlePath(this.questHeaderName), this.questHeaderName);
		}
	}
}
}
