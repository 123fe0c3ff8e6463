/*
 * Binds guild chat messages to scrolling list rows. Each data entry wraps one GuildChat and every
 * entry goes in sort group 0. A node refresh hands the chat to UIGuildChatMessageListNode.Init.
 */
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildChatMessageListData
	{
		public GuildChat guildChat;
		
		public UIGuildChatMessageListData(GuildChat guildChat)
		{
			this.guildChat = guildChat;
		}
	}
	
	public class UIGuildChatMessageList : UIInfinityList<UIGuildChatMessageListData, UIGuildChatMessageListNode, ChatSortType>
	{
		protected override void InitializeListData(ListData data)
		{
			data.sortGroup = 0;
		}

		protected override void InitializeListNode(ListNode node)
		{
			
		}

		protected override void UpdateListNode(ListNode node, UIGuildChatMessageListData data)
		{
			var guildChatMessageListNode = node.node as UIGuildChatMessageListNode;
			guildChatMessageListNode.Init(data.guildChat);
		}

		protected override int GetSortKey(UIGuildChatMessageListData data, ChatSortType sortKey)
		{
			// The int cast drops any fractional part of the time. The ChatSortType argument is
			// ignored, so messages always order by time.
			return (int) data.guildChat.time;
		}
	}
}
