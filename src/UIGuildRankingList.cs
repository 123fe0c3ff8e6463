/*
 * Binds guild battle ranking entries to UIGuildRankingListNode rows. Each entry carries a term id,
 * rank, point total, guild and visit callback, passed unchanged to the node's Init. Every entry
 * goes in sort group 0.
 */
using Jalsato.Service.Noraneco.GameData;
using System;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildRankingListData
	{
		public int termId; 
		public int ranking;
		public int point;
		public Guild guild;
		public Action<Guild, GuildScene.VisitType> onVisit;
		
		public UIGuildRankingListData(int termId, int ranking, int point, Guild guild, Action<Guild, GuildScene.VisitType> onVisit)
		{
			this.termId = termId;
			this.ranking = ranking;
			this.point = point;	
			this.guild = guild;
			this.onVisit = onVisit;
		}
	}

	public class UIGuildRankingList : UIInfinityList<UIGuildRankingListData, UIGuildRankingListNode, GuildRankingSortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{
			
		}

		protected override void UpdateListNode(ListNode node, UIGuildRankingListData data)
		{
			var guildRankingListNode = node.node as UIGuildRankingListNode;
			guildRankingListNode.Init(data.termId, data.ranking, data.point, data.guild, data.onVisit); 
		}

		protected override int GetSortKey(UIGuildRankingListData data, GuildRankingSortType sortKey)
		{
			// The sort type argument is ignored, so rows always order by ranking.
			return data.ranking; 
		}
	}
}
