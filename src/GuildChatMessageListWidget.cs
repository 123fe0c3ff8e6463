/*
 * Keeps the guild chat history in a local list and renders it through a chat list view. Init
 * clears the history and starts a coroutine that registers BuildMessageList and Clear with the
 * chat manager, then requests messages and scrolls to the newest on success. Each batch passes
 * through MergeList, which appends it and trims the oldest entries to a cap, and the whole history
 * is then rebuilt into the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class GuildChatMessageListWidget : Widget 
	{
		public RectTransform listContainer;
		public UIGuildChatMessageListNode chatMessage;
		public UIScrollView chatScrollView;

		public UIGuildChatMessageList guildChatList;

		/// <summary>
		/// Oldest messages are first. BuildMessageList appends to this list, Clear empties it and
		/// GetUnreadNum counts over it.
		/// </summary>
		private List<GuildChat> messageList = new List<GuildChat>();

		public void Init()
		{
			Clear();
            StartCoroutine(InitAsync());
		}

        private IEnumerator InitAsync()
		{
            bool isFinish = false;
			// Stays hidden until BuildMessageList has messages to show and switches it back on.
			listContainer.gameObject.SetActive(false);
			Singleton<GuildChatManager>.Instance.Init(BuildMessageList, Clear);
            isFinish = false;
			// The coroutine ends only after this callback sets isFinish, whatever the error code.
			Singleton<GuildChatManager>.Instance.Get((error) =>
			{
				if (error == ErrorCode.Ok)
				{
					SetFocusLatest();
				}
                isFinish = true;
            }, true);
            while (!isFinish) yield return null;
        }

		public void Clear()
		{
			if (messageList != null)
			{
				messageList.Clear();
			}
		}

		public void SetFocusLatest()
		{
			if (chatScrollView != null)
			{
				// Position 0 is the end that SetFocus assigns to the last message.
				chatScrollView.verticalNormalizedPosition = 0.0f;
			}
		}

        // チャット履歴のfocusを調整する
		public void SetFocus(int index)
		{
			if (index < 0)
				return;

			var viewportRectTransform = chatScrollView.GetComponent<RectTransform>();
			float viewportSizeY = viewportRectTransform.sizeDelta.y;
			float contentSizeY = listContainer.sizeDelta.y;
			
			// Content that fits inside the viewport cannot scroll, and the divisor below would be
			// zero or negative.
			if (contentSizeY <= viewportSizeY)
				return;
			
			var nodes = listContainer.GetComponentsInChildren<ChatMessage>(false);
			int nodesCount = nodes.Length;
			
			// Centers the node in the viewport, assuming all nodes are the same height. Example: a
			// viewport 400 high, content 1000 high, 10 nodes and index 4 give 4.5 / 10 = 0.45.
			// Subtracting 0.2 gives 0.25, dividing by 0.6 gives about 0.417, and the stored value
			// is 1 - 0.417 = 0.583.
			float posY_normalized = (index + 0.5f) / nodesCount;
			float posY_AdjustedNormalized = posY_normalized - 0.5f * viewportSizeY / contentSizeY;
			float posY = posY_AdjustedNormalized / (1.0f - viewportSizeY / contentSizeY);
			
			chatScrollView.verticalNormalizedPosition = Mathf.Clamp(1.0f - posY, 0.0f, 1.0f);
		}

        // 最下部のチャットが見れている部分だけ新しいのが届いたら下にスクロールする
		public bool ShouldSetFocusLatest()
		{
            if (chatScrollView.isDragging)
                return false;

            var viewportRectTransform = chatScrollView.GetComponent<RectTransform>();
			float viewportSizeY = viewportRectTransform.sizeDelta.y;
			float contentSizeY = listContainer.sizeDelta.y;
			// True when the view is within about one viewport of the newest end. A viewport of 400
			// over content of 2000 gives 0.2, so a position of 0.1 returns true and 0.5 returns
			// false.
			float viewRatio = viewportSizeY / contentSizeY;
			return chatScrollView.verticalNormalizedPosition < viewRatio;
		}

		private List<GuildChat> MergeList(List<GuildChat> addList)
		{
			if (addList != null && addList.Count > 0)
			{
				messageList.AddRange(addList);
			}
			
			// The cap is read from the master parameter, with 300 as the second argument. With a
			// cap of 300, 295 stored plus 10 added leaves 5 to remove from the front.
			int maxLog = MasterParameter.GetValue("guild_chat_message_max", 300);
			int deleteCount = messageList.Count - maxLog;
			
			if (deleteCount > 0)
			{
				for (int i = 0; i < deleteCount; ++i)
				{
					messageList.RemoveAt(0);
				}
			}
			
			return messageList;
		}

		private void BuildMessageList(List<GuildChat> list)
		{
			// MergeList returns the whole history, so the view is rebuilt from every kept message,
			// not only the new batch.
			list = MergeList(list);

			if (list == null || list.Count <= 0)
				return;

			var dataList = new List<UIGuildChatMessageListData>();

			int userId = NoranecoMain.Instance.UserId;

			foreach (var item in list)
			{
				dataList.Add(new UIGuildChatMessageListData(item));
			}

			listContainer.gameObject.SetActive(true);

			guildChatList.InitializeWithInstantiate(dataList.ToArray(), chatMessage, 
				ChatSortType.TimeStamp, SortOrder.Ascending, null, null, null, false);
			
			chatMessage.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows the player's own message at once, without waiting for the server. It is built from
		/// the player's name, the first character of the current deck and the server time, and then
		/// the view scrolls to the newest message.
		/// </summary>
		public void Post(string message)
		{
			int length = messageList.Count;

			var player = GameDataManager.Instance.player;
			var deck = player.characterDeckCollection.GetCurrentDeck();
			var myChara = deck.GetCharacter(0);

			var chat = new GuildChat();
			chat.SetMessage(message);
			chat.SetMessageType(GuildChat.MessageType.Text);
			chat.SetPlayerId(NoranecoMain.Instance.UserId);
			chat.SetName(player.name);
			chat.SetMasterObjectId(myChara.masterObject.id);
			chat.SetTime(ServerTime.now);
			chat.SetCategory(GuildChat.Category.Conversation);

			var list = new List<GuildChat>();
			list.Add(chat);

			BuildMessageList(list);

			SetFocusLatest();
		}

		public int GetUnreadNum(int playerId, double time)
		{
			if (messageList == null)
				return 0;

			int num = 0;
			int numMax = messageList.Count;
			GuildChat chat = null;

			for (int i = 0; i < numMax; ++i)
			{
				chat = messageList[i];

				// Counts newer messages sent by other players. With time 100, messages at 90, 110
				// and 120, where the one at 120 is the player's own, give 1.
				if (time < chat.time && playerId != chat.playerId)
				{
					num++;
				}
			}

			return num;
		}
	}
}
