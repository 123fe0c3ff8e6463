/*
 * Queries story episodes by chapter, by the from field, by type and by tutorial id, and reads an
 * episode's quest id. Every list query scans the whole table in table order and builds a new list,
 * and an empty result is an empty list.
 */
using System.Collections.Generic;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterStoryEpisode : MasterWrapperBase<StoryEpisode, StoryEpisode.Element, int>
	{
		public static List<StoryEpisode.Element> GetByMasterStoryChapterId(int masterStoryChapterId)
		{
			var list = new List<StoryEpisode.Element>();
			foreach (var element in instance)
			{
				if (element.masterStoryChapterId == masterStoryChapterId)
				{
					list.Add(element);
				}
			}
			return list;
		}

		/// <summary>
		/// Matches on the from field, so it returns the episodes whose from equals the given
		/// episode id.
		/// </summary>
		public static List<StoryEpisode.Element> GetByFromMasterStoryEpisodeId(int masterStoryEpisodeId)
		{
			var list = new List<StoryEpisode.Element>();
			foreach (var element in instance)
			{
				if (element.from == masterStoryEpisodeId)
				{
					list.Add(element);
				}
			}
			return list;
		}

		/// <summary>
		/// Applies the same filter as GetByMasterStoryChapterId, so both methods return the same
		/// rows.
		/// </summary>
		public static List<StoryEpisode.Element> GetByChapterId(int masterStoryChapterId)
		{
			List<StoryEpisode.Element> ret = new List<StoryEpisode.Element> ();

			foreach (var element in instance)
			{
				if(element.masterStoryChapterId == masterStoryChapterId)
				{
					ret.Add (element);
				}
			}

			return ret;
		}

		/// <summary>
		/// The row stores type as an int, so the enum is cast before the comparison.
		/// </summary>
		public static List<StoryEpisode.Element> GetByType(StoryEpisode.EpisodeType episodeType)
		{
			List<StoryEpisode.Element> ret = new List<StoryEpisode.Element> ();

			foreach (var element in instance)
			{
				if(element.type == (int)episodeType)
				{
					ret.Add (element);
				}
			}

			return ret;
		}

		public static int GetMasterQuestId(int id)
		{
			StoryEpisode.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterQuest:Data Not Found: id: " + id);
				return 0;
			}
			return element.masterQuestId;
		}

		/// <summary>
		/// Returns the id of the first episode with this tutorial id, or 0 if there is none.
		/// </summary>
		public static int GetByTutorialId(int tutorialId)
		{
			foreach (var element in instance)
			{
				if(element.tutorialId == tutorialId)
				{
					return element.id;
				}
			}
			return 0;
		}
	}
}
