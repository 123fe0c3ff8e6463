/*
 * Lists the story chapters that belong to one story part.
 */
using System.Collections.Generic;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterStoryChapter : MasterWrapperBase<StoryChapter, StoryChapter.Element, int>
	{
		/// <summary>
		/// Scans the full table in table order; an unknown part id gives an empty list.
		/// </summary>
		public static List<StoryChapter.Element> GetByMasterStoryPartId(int masterStoryPartId)
		{
			var list = new List<StoryChapter.Element>();
			foreach (var element in instance)
			{
				if (element.masterStoryPartId == masterStoryPartId)
				{
					list.Add(element);
				}
			}
			return list;
		}
	}
}
