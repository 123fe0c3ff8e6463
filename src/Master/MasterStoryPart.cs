/*
 * Lists story parts, either all of them or only those of one part type.
 */
using System.Collections.Generic;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterStoryPart : MasterWrapperBase<StoryPart, StoryPart.Element, int>
	{
		/// <summary>
		/// Copies every element into a new list, so adding to or removing from it leaves the
		/// table's own collection unchanged.
		/// </summary>
		public static List<StoryPart.Element> All()
		{
			var list = new List<StoryPart.Element>();
			foreach (var element in instance)
			{
				list.Add(element);
			}
			return list;
		}

		public static List<StoryPart.Element> GetByStoryPartType(StoryPart.StoryPartType masterStoryPartType)
		{
			var list = new List<StoryPart.Element>();
			foreach (var element in instance)
			{
				if (element.type == (int)masterStoryPartType)
				{
					list.Add(element);
				}
			}
			return list;
		}
	}
}
