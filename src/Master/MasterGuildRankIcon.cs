/*
 * Picks the rank icon row for a ranking within one battle term, and falls back to a fixed rank and
 * grade row.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterGuildRankIcon : MasterWrapperBase<GuildRankIcon, GuildRankIcon.Element, int>
	{
		public static GuildRankIcon.Element GetByTermIdAndRanking(int termId, int ranking)
		{
			GuildRankIcon.Element element = null;
			foreach (var e in instance)
			{
				if(e.masterGuildBattleTermId == termId)
				{
					// The first row in table order whose range holds the ranking wins; an endRank
					// of 0 means no upper bound, so startRank 11 with endRank 0 matches ranking
					// 50.
					if (e.startRank <= ranking && ranking <= e.endRank)
					{
						return e;
					}
					else if(e.startRank <= ranking && e.endRank == 0)
					{
						return e;
					}
					else if(e.rankId == 1 && e.gradeId == 4)
					{
						// Later fallback rows overwrite earlier ones; the fallback is returned
						// only if no range matches, and null if there is none.
						element = e;
					}
				}
			}
			return element;
		}
	}
}
