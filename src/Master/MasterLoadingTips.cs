/*
 * Returns the loading tips for one episode, highest priority first.
 */
using System;
using System.Collections.Generic;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterLoadingTips : MasterWrapperBase<LoadingTips, LoadingTips.Element, int>
	{
		public static List<LoadingTips.Element> GetByMasterEpisodeId(int masterEpisodeId)
		{
			var list = new List<LoadingTips.Element>();
			foreach (var element in instance)
			{
				if (masterEpisodeId == element.masterEpisodeId)
				{
					list.Add(element);
				}
			}
			if (1 < list.Count)
			{
				// Sorts in descending order, so priority 5 comes before 2; List.Sort is unstable,
				// so equal priorities may come out in any order.
				list.Sort((a, b) => b.priority - a.priority);
			}
			return list;
		}
	}
}
