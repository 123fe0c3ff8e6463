/*
 * Init sets up the message list and input children, and points the terms and report buttons at the
 * pages that UIUtility opens.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;

namespace Jalsato.Service.Noraneco
{
	public class GuildChatMenuWidget : Widget
	{
		public UIButton openButton;
		public GuildChatMessageListWidget guildChatMessageList;
		public GuildChatInputWidget guildChatInput;
		public UIButton reportButton;
		public UIButton consentMatterButton;

		public void Init()
		{
			guildChatMessageList.Init();
			guildChatInput.Init();
			consentMatterButton.onUpAction = () => UIUtility.OpenChatTerms();
			reportButton.onUpAction = () => UIUtility.OpenInquiry();
		}
	}
}
