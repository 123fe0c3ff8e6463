/*
 * Collects the reward set rows tied to one story reward id.
 */
using System.Collections.Generic;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterStoryRewardSet :MasterWrapperBase<StoryRewardSet, StoryRewardSet.Element, int>
	{
		/// <summary>
		/// Scans every row in table order; an unknown reward id gives an empty list.
		/// </summary>
		public static List<StoryRewardSet.Element> GetStoryRewardList(int masterStoryRewardId)
		{
			List<StoryRewardSet.Element> list = new List<StoryRewardSet.Element>();
			foreach(var element in instance)
			{
				if (element.masterStoryRewardId == masterStoryRewardId)
				{
					list.Add(element);
				}
			}

			return list;
		}
	}
}
