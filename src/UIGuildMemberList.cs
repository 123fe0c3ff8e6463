/*
 * Binds guild member ranking entries, each a rank paired with a member, to UIGuildMemberListNode
 * rows. Every entry goes in sort group 0.
 */
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildMemberListData
	{
		public int ranking;
		public Guild.Member member;
		
		public UIGuildMemberListData(int ranking, Guild.Member member)
		{
			this.ranking = ranking;
			this.member = member;
		}
	}

	public class UIGuildMemberList : UIInfinityList<UIGuildMemberListData, UIGuildMemberListNode, GuildMemberSortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{
			
		}

		protected override void UpdateListNode(ListNode node, UIGuildMemberListData data)
		{
			var guildMemberListNode = node.node as UIGuildMemberListNode;
			guildMemberListNode.Init(data.ranking, data.member); 
		}

		protected override int GetSortKey(UIGuildMemberListData data, GuildMemberSortType sortKey)
		{
			// The sort type argument is ignored, so rows always order by ranking.
			return data.ranking; 
		}
	}
}
