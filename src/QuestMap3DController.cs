/*
 * Story-mode quest map that gives the base class a fixed camera crane position, a fixed camera
 * position and a page move distance. The initial page is the page of the selected episode's
 * chapter. Without a selection, it is the index saved for the difficulty, with Hard using its own
 * key and every other difficulty sharing one key. OnSwitchPage updates the localized title, saves
 * the page index under the same per-difficulty key, then runs the base logic. The chapter lookups
 * scan all chapters and match on originChapterId. GetOriginChapter goes from a chapter id to the
 * chapter it names as its origin, and GetDifficultyChapter goes the other way.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {
	public class QuestMap3DController : QuestMap3DControllerBase
	{
		private Vector3 cameraCraneDeffaultPos = new Vector3 (15.0f, 0, 0);

		// Canonical位置
		private Vector3 cameraDeffaultPos = new Vector3 (0, 0, -60);

		/// <summary>
		/// Camera travel per page, returned by GetCameraMoveDistance.
		/// </summary>
		private float chapterMoveX  = 36.6f;

		#region Public Method

		public void InitForStory(QuestMapController questMap, Player.Part originPart, StoryEpisode.Element selection, StoryPart.QuestModeDifficulty difficulty)
		{
			InitCommon(questMap, originPart, selection, difficulty);
		}

		protected override Vector3 GetCameraCraneDeffaultPosition ()
		{
			return this.cameraCraneDeffaultPos;
		}

		protected override Vector3 GetCameraDeffaultPosition ()
		{
			return this.cameraDeffaultPos;
		}

		protected override float GetCameraMoveDistance ()
		{
			return this.chapterMoveX;
		}

		protected override void OnSwitchPage ()
		{
			// ストーリータイトル更新
			questMap.singleTitleAndSerif.storyTitleVaule.text = MasterText.Localize(string.Format("story_map_area_tile_{0}", currentPageIndex + 1));

			if (difficulty == StoryPart.QuestModeDifficulty.Hard)
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_PAGE_INDEX_HARD_MODE, this.currentPageIndex);
			else
				UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_PAGE_INDEX, this.currentPageIndex);

			base.OnSwitchPage ();
		}

		#endregion

		#region Private Method

		protected override int GetInitialPageIndex(StoryPart.QuestModeDifficulty difficulty)
		{
			// A selected episode takes precedence over any saved page index.
			if (selection != null)
			{
				return this.GetPageIndexByEpisode(selection);
			}

			// Defaults to page 0 when nothing has been saved.
			if (difficulty == StoryPart.QuestModeDifficulty.Hard)
				return UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_PAGE_INDEX_HARD_MODE, 0);
			else
				return UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_PAGE_INDEX, 0);
		}

		// 選択したエピソードが属するページを調べる
		private int GetPageIndexByEpisode(StoryEpisode.Element masterStoryEpisode)
		{
			// A null episode, or an id with no episode data, falls back to page 0.
			if (masterStoryEpisode == null)
			{
				return 0;
			}

			var episodeData = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisode.id);
			if (episodeData == null)
			{
				return 0;
			}

			return episodeData.chapter.masterStoryChapter.pageIndex;
		}

		protected override Player.Chapter GetOriginChapter(int masterStoryChapterId)
		{
			var chapterMaster = StoryChapter.Get(masterStoryChapterId);
			if (chapterMaster == null)
			{
				return null;
			}

			var allChapters = StoryUtility.Instance.GetAllChapters();
			// Returns the first match in the dictionary's enumeration order. Returns null when the
			// chapter master is missing or no chapter matches.
			foreach (var chapter in allChapters.Values)
			{
				if (chapterMaster.originChapterId == chapter.masterStoryChapter.id)
				{
					return chapter;
				}
			}

			return null;
		}

		protected override Player.Chapter GetDifficultyChapter (Player.Chapter chapter)
		{
			var allChapters = StoryUtility.Instance.GetAllChapters();
			foreach (var diffChapter in allChapters.Values)
			{
				// Matches the chapter whose originChapterId equals the given chapter's id. Returns
				// null when none matches.
				if (chapter.masterStoryChapter.id == diffChapter.masterStoryChapter.originChapterId)
				{
					return diffChapter;
				}
			}

			return null;
		}

		#endregion
	}
}
