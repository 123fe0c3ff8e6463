/*
 * Fills one guild chat row from a GuildChat record and lays it out in one of three ways. Init
 * writes the message, name and time text, then picks a layout from the category and the sender:
 * the local player's own conversation lines, conversation lines from other members, and every
 * other category as a system line. Each layout sets the same x positions, widths, backgrounds,
 * icon visibility and text colors, so the row's look depends only on the latest Init call and not
 * on an earlier one.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using GameData;
    using Jalsato.Service.Common;

    public class ChatMessage : MonoBehaviour
    {
        public UIText messageText;
        public UIImage bg;
        public UIText chatName;
        public UIText time;
        public CommonIconWidget commonIcon;
        /// <summary>
        /// Background shown only for the local player's own lines; the member and system layouts
        /// use bg instead.
        /// </summary>
        public UIImage selfBg;
		/// <summary>
		/// Shown only in the system layout, in place of commonIcon.
		/// </summary>
		public UIImage operatorCharaIcon;

        /// <summary>
        /// The chat time is floored to a whole int before UIUtility.GetLast gets it along with the
        /// server's current time, e.g. 12.7 becomes 12.
        /// </summary>
        public void Init(GuildChat guildChat)
        {
            messageText.text = guildChat.message;
            chatName.text = guildChat.name;
			// 時刻チェンジ
			time.text = UIUtility.GetLast(ServerTime.now, (int)System.Math.Floor(guildChat.time));

            switch (guildChat.category)
            {
                case GuildChat.Category.Conversation:
                    // Only Conversation lines are split by sender: a playerId equal to
                    // NoranecoMain.Instance.UserId selects the player's own layout.
                    if (guildChat.playerId == NoranecoMain.Instance.UserId)
                    {
                        InitForPlayerMessage(guildChat);
                    }
                    else
                    {
                        InitForMemberMessage(guildChat);
                    }
                    break;
                // Any category other than Conversation lands here and gets the system layout.
                default:
                    InitForSystemMessage(guildChat);
                    break;
            }
        }

        /// <summary>
        /// Right-aligned layout for the player's own lines: the icon group sits at x 447, the name
        /// at 228, the time at -310 and the message at -77.
        /// </summary>
        private void InitForPlayerMessage(GuildChat guildChat)
        {
            RectTransform rectTransform = commonIcon.transform.parent.GetComponent<RectTransform>();
            // Only x changes and y keeps its current value; 447 puts the icon group on the side
            // opposite the -446 used by the other two layouts.
            rectTransform.anchoredPosition = new Vector2(447f, rectTransform.anchoredPosition.y);

            // The name and time swap widths between layouts: here the name is 254 wide and the
            // time 424, the reverse of the member and system layouts.
            chatName.rectTransform.sizeDelta = new Vector2(254f, chatName.rectTransform.sizeDelta.y);
            chatName.rectTransform.anchoredPosition = new Vector2(228f, chatName.rectTransform.anchoredPosition.y);

            time.rectTransform.sizeDelta = new Vector2(424f, time.rectTransform.sizeDelta.y);
            time.rectTransform.anchoredPosition = new Vector2(-310f, time.rectTransform.anchoredPosition.y);
            messageText.rectTransform.anchoredPosition = new Vector2(-77f, messageText.rectTransform.anchoredPosition.y);

            selfBg.gameObject.SetActive(true);
			bg.gameObject.SetActive(false);
            operatorCharaIcon.gameObject.SetActive(false);
            commonIcon.gameObject.SetActive(true);
            commonIcon.InitializeCharacterMode(guildChat.masterObjectId, true);

			// リアクト向け：メッセージと名前の色を戻す
			messageText.color = Color.white;
			// The name uses NormalButtonColor here, while member and system lines use
			// DisabledButtonColor.
			chatName.color = UIUtility.NormalButtonColor;
        }

        /// <summary>
        /// Uses the same positions and sizes as InitForMemberMessage; the differences are that
        /// operatorCharaIcon replaces the character icon, so masterObjectId is not read, and the
        /// message takes DecideButtonColor.
        /// </summary>
        private void InitForSystemMessage(GuildChat guildChat)
        {
            RectTransform rectTransform = commonIcon.transform.parent.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(-446f, rectTransform.anchoredPosition.y);

            chatName.rectTransform.sizeDelta = new Vector2(424f, chatName.rectTransform.sizeDelta.y);
            chatName.rectTransform.anchoredPosition = new Vector2(-142f, chatName.rectTransform.anchoredPosition.y);

            time.rectTransform.sizeDelta = new Vector2(254f, time.rectTransform.sizeDelta.y);
            time.rectTransform.anchoredPosition = new Vector2(396f, time.rectTransform.anchoredPosition.y);
            messageText.rectTransform.anchoredPosition = new Vector2(91f, messageText.rectTransform.anchoredPosition.y);

            selfBg.gameObject.SetActive(false);
            bg.gameObject.SetActive(true);
            // The character icon is hidden only in the system layout; the other two layouts
            // turn it back on.
            commonIcon.gameObject.SetActive(false);
            operatorCharaIcon.gameObject.SetActive(true);

			// リアクト向け：メッセージと名前の色を変える
			messageText.color = UIUtility.DecideButtonColor;
			chatName.color = UIUtility.DisabledButtonColor;
        }

        /// <summary>
        /// Left-aligned layout on bg, with commonIcon showing the sender's character from
        /// masterObjectId and the message in white.
        /// </summary>
        private void InitForMemberMessage(GuildChat guildChat)
        {
            RectTransform rectTransform = commonIcon.transform.parent.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(-446f, rectTransform.anchoredPosition.y);

            chatName.rectTransform.sizeDelta = new Vector2(424f, chatName.rectTransform.sizeDelta.y);
            chatName.rectTransform.anchoredPosition = new Vector2(-142f, chatName.rectTransform.anchoredPosition.y);

            time.rectTransform.sizeDelta = new Vector2(254f, time.rectTransform.sizeDelta.y);
            time.rectTransform.anchoredPosition = new Vector2(396f, time.rectTransform.anchoredPosition.y);
            messageText.rectTransform.anchoredPosition = new Vector2(91f, messageText.rectTransform.anchoredPosition.y);

            selfBg.gameObject.SetActive(false);
            bg.gameObject.SetActive(true);
            operatorCharaIcon.gameObject.SetActive(false);
            commonIcon.gameObject.SetActive(true);
            commonIcon.InitializeCharacterMode(guildChat.masterObjectId, true);

			// リアクト向け：メッセージと名前の色を戻す
			messageText.color = Color.white;
			chatName.color = UIUtility.DisabledButtonColor;
        }
    }
}
