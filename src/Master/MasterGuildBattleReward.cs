/*
 * Collects every guild battle reward row that belongs to one battle term by scanning the whole
 * reward table.
 */
using System.Collections.Generic;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterGuildBattleReward : MasterWrapperBase<GuildBattleReward, GuildBattleReward.Element, int>
	{
		/// <summary>
		/// Returns a new list in table order; an unknown term gives an empty list, never null.
		/// </summary>
		public static List<GuildBattleReward.Element> GetByTermId(int termId)
		{
			var list = new List<GuildBattleReward.Element>();
			foreach (var element in instance)
			{
				if (element.masterGuildBattleTermId == termId)
				{
					list.Add(element);
				}
			}
			return list;
		}
	}
}
