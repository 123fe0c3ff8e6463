/*
 * Builds and animates a scrolling list of the playable episodes in one story part, one cloned row
 * per episode. Init removes the rows from a previous call and gathers the episodes of every
 * chapter in the part. It sorts them, clones the hidden template row for each playable episode,
 * then starts the scroll setup. OnShowAnimation and OnHideAnimation slide and fade the wrapper.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class EventStageListWidget : Jalsato.Service.Common.Widget
	{
		public UIText questDescription;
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
		public UIText stageTitle;
		public RectTransform wrapper;
		public CanvasGroup canvasGroup;
		/// <summary>
		/// Template row; it is kept inactive and only its clones are shown.
		/// </summary>
		public UIEventQuestStageItem stageListItem;
		public RectTransform listContainer;
		public UIScrollView scrollView;
		/// <summary>
		/// Clones made by the last Init; the next Init destroys them and clears the list.
		/// </summary>
		public List<UIEventQuestStageItem> listItems = new List<UIEventQuestStageItem>();
		/// <summary>
		/// Offset the wrapper sits at while hidden; the show and hide tweens move x between it and
		/// 0 over 0.2 seconds.
		/// </summary>
		private float width = 748f;

		public EventStageListWidget()
			: base()
		{
		}

		public void Awake()
		{
			this.wrapper.anchoredPosition = new Vector2(this.width, 0f);
			this.canvasGroup.alpha = 0f;
			this.canvasGroup.blocksRaycasts = false;
		}

		public void OnShowAnimation()
		{
			this.wrapper.anchoredPosition = (Vector2)new Vector3(this.width, 0f);
			this.canvasGroup.alpha = 0f;
			this.canvasGroup.blocksRaycasts = true;
			LeanTween.value(this.wrapper.gameObject, (value) => {
				Vector2 anchoredPosition = this.wrapper.anchoredPosition;
				anchoredPosition.x = value;
				this.wrapper.anchoredPosition = anchoredPosition;
			}, this.width, 0f, .2f).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.value(this.gameObject, (val) => this.canvasGroup.alpha = val, 0f, 1f, .2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void OnHideAnimation()
		{
			this.canvasGroup.blocksRaycasts = false;
            LeanTween.value(this.wrapper.gameObject, (value) =>
            {
                Vector2 anchoredPosition = this.wrapper.anchoredPosition;
                anchoredPosition.x = value;
                this.wrapper.anchoredPosition = anchoredPosition;
            }, 0f, this.width, .2f).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() => { });
			LeanTween.value(this.gameObject, (val) => this.canvasGroup.alpha = val, 1f, 0f, .2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void Init(int masterStoryPartId, Action<int> onTapActiton, Action<int> infoButtonAction)
		{
			this.stageListItem.gameObject.SetActive(false);
			for (int i = 0; i < this.listItems.Count; i++)
			{
				// Destroy takes effect at the end of the frame, so old rows remain in the
				// container until then.
				UnityEngine.Object.Destroy(this.listItems[i].gameObject);
			}
			this.listItems.Clear();
			StoryPart.Element masterStoryPart = MasterStoryPart.Get(masterStoryPartId);
			this.stageTitle.text = MasterText.Localize(masterStoryPart.partTitle);
			List<StoryEpisode.Element> masterStoryEpisodeList = new List<StoryEpisode.Element>();
			List<StoryChapter.Element> masterChapterList = MasterStoryChapter.GetByMasterStoryPartId(masterStoryPartId);
			for (int j = 0; j < masterChapterList.Count; j++)
			{
				List<StoryEpisode.Element> episodeList = MasterStoryEpisode.GetByMasterStoryChapterId(masterChapterList[j].id);
				for (int k = 0; k < episodeList.Count; k++)
				{
					masterStoryEpisodeList.Add(episodeList[k]);
				}
			}
            // Sorts by ascending priotity across all chapters, e.g. 1, 2, 3.
            masterStoryEpisodeList.Sort((StoryEpisode.Element a, StoryEpisode.Element b) => a.priotity - b.priotity);
			for (int l = 0; l < masterStoryEpisodeList.Count; l++)
			{
				Jalsato.Service.Noraneco.GameData.Player.Episode episode = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisodeList[l].id);
				// Episodes with no player data, or not playable, get no row.
				if (episode == null || !episode.IsPlayable())
				{
					continue;
				}
				GameObject go = UnityEngine.Object.Instantiate<GameObject>(this.stageListItem.gameObject);
				go.SetActive(true);
				UIEventQuestStageItem item = go.GetComponent<UIEventQuestStageItem>();
				item.transform.SetParent(this.listContainer.transform, false);
				// Each new row goes to the top, so the sorted order is reversed on screen:
				// priotity 1, 2, 3 displays as 3, 2, 1.
				item.transform.SetAsFirstSibling();
				// Both callbacks are handed unchanged to every row.
				item.Init(masterStoryEpisodeList[l].id, onTapActiton, infoButtonAction);
				this.listItems.Add(item);
			}
			// Runs after all rows are parented, so the scroll setup sees the full list.
			this.StartCoroutine(UIUtility.InitializeVerticalScroll(this.scrollView, this.listContainer));
		}
	}
}
