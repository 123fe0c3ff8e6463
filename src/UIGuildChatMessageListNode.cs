/*
 * Renders one guild chat row. Init fills the message, sender name and a relative time, then picks
 * one of three layouts. The local player's conversation messages are mirrored to the right on the
 * self background; other members' messages sit on the left. Any non-conversation category is drawn
 * as a system message with the operator icon instead of a character icon. Each layout method sets
 * every position, size, alignment, visibility and color it touches, so a reused row keeps nothing
 * from its previous layout.
 */
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildChatMessageListNode : MonoBehaviour
	{
		public UIText messageText;
		public UIImage bg;
		public UIText chatName;
		public UIText time;
		public CommonIconWidget commonIcon;
		public UIImage selfBg;
		public UIImage operatorCharaIcon;
		
		public void Init(GuildChat guildChat)
		{
			messageText.text = guildChat.message;
			chatName.text = guildChat.name;
			// Floor is applied before the int cast, so fractional times round down, negative ones
			// included.
			time.text = UIUtility.GetLast(ServerTime.now, (int) System.Math.Floor(guildChat.time));
			
			switch (guildChat.category)
			{
				case GuildChat.Category.Conversation:

					// Only conversation messages are split by sender, by comparing the message's
					// playerId with the local user id.
					if (guildChat.playerId == NoranecoMain.Instance.UserId)
					{
						InitForPlayerMessage(guildChat);
					}
					else
					{
						InitForMemberMessage(guildChat);
					}

					break;
				
				default:
					InitForSystemMessage(guildChat);
					break;
			}
		}

		private void InitForPlayerMessage(GuildChat guildChat)
		{
			// The icon's parent RectTransform is moved rather than the icon itself, and only x
			// changes. The right-side x of 447 mirrors the -446 used by the other two layouts.
			var transform = commonIcon.transform.parent.GetComponent<RectTransform>();
			transform.anchoredPosition = new Vector2(447.0f, transform.anchoredPosition.y);
			chatName.rectTransform.sizeDelta = new Vector2(424.0f, chatName.rectTransform.sizeDelta.y);
			chatName.rectTransform.anchoredPosition = new Vector2(142.0f, chatName.rectTransform.anchoredPosition.y);
			// The name and time swap sides compared with the other layouts: the name goes to x 142
			// right-aligned, the time to x -394 left-aligned.
			chatName.alignment = TextAnchor.UpperRight;

			time.rectTransform.sizeDelta = new Vector2(254.0f, time.rectTransform.sizeDelta.y);
			time.rectTransform.anchoredPosition = new Vector2(-394.0f, time.rectTransform.anchoredPosition.y);
			time.alignment = TextAnchor.UpperLeft;

			messageText.rectTransform.anchoredPosition = new Vector2(-77.0f, messageText.rectTransform.anchoredPosition.y);
			
			selfBg.gameObject.SetActive(true);
			bg.gameObject.SetActive(false);
			operatorCharaIcon.gameObject.SetActive(false);
			
			commonIcon.InitializeCharacterMode(guildChat.masterObjectId, true);
			commonIcon.SetVisible(true);
			// Tap is disabled so the chat icon opens nothing.
			commonIcon.DisableTap();
			
			messageText.color = Color.white;
			chatName.color = UIUtility.NormalButtonColor;
		}

		private void InitForSystemMessage(GuildChat guildChat)
		{
			var transform = commonIcon.transform.parent.GetComponent<RectTransform>();
			transform.anchoredPosition = new Vector2(-446.0f, transform.anchoredPosition.y);
			chatName.rectTransform.sizeDelta = new Vector2(424.0f, chatName.rectTransform.sizeDelta.y);
			chatName.rectTransform.anchoredPosition = new Vector2(-142.0f, chatName.rectTransform.anchoredPosition.y);
			chatName.alignment = TextAnchor.UpperLeft;

			time.rectTransform.sizeDelta = new Vector2(254.0f, time.rectTransform.sizeDelta.y);
			time.rectTransform.anchoredPosition = new Vector2(396.0f, time.rectTransform.anchoredPosition.y);
			time.alignment = TextAnchor.UpperRight;
			
			messageText.rectTransform.anchoredPosition = new Vector2(91.0f, messageText.rectTransform.anchoredPosition.y);
			
			selfBg.gameObject.SetActive(false);
			bg.gameObject.SetActive(true);
			// System messages hide the character icon and do not initialize it, so masterObjectId
			// is not read here.
			commonIcon.SetVisible(false);
			operatorCharaIcon.gameObject.SetActive(true);
			
			messageText.color = UIUtility.DecideButtonColor;
			chatName.color = UIUtility.DisabledButtonColor;
		}

		/// <summary>
		/// Uses the same positions as the system layout; it differs in showing the character icon,
		/// hiding the operator icon, and using white message text.
		/// </summary>
		private void InitForMemberMessage(GuildChat guildChat)
		{
			var transform = commonIcon.transform.parent.GetComponent<RectTransform>();
			transform.anchoredPosition = new Vector2(-446.0f, transform.anchoredPosition.y);
 			chatName.rectTransform.sizeDelta = new Vector2(424.0f, chatName.rectTransform.sizeDelta.y);
 			chatName.rectTransform.anchoredPosition = new Vector2(-142.0f, chatName.rectTransform.anchoredPosition.y);
 			chatName.alignment = TextAnchor.UpperLeft;
			
			time.rectTransform.sizeDelta = new Vector2(254.0f, time.rectTransform.sizeDelta.y);
			time.rectTransform.anchoredPosition = new Vector2(396.0f, time.rectTransform.anchoredPosition.y);
			time.alignment = TextAnchor.UpperRight;
		
			messageText.rectTransform.anchoredPosition = new Vector2(91.0f, messageText.rectTransform.anchoredPosition.y);

			selfBg.gameObject.SetActive(false);
			bg.gameObject.SetActive(true);
			operatorCharaIcon.gameObject.SetActive(false);
			
			commonIcon.InitializeCharacterMode(guildChat.masterObjectId, true);
			commonIcon.SetVisible(true);
			commonIcon.DisableTap();
			
			messageText.color = Color.white;
			chatName.color = UIUtility.DisabledButtonColor;
		}
	}
}
