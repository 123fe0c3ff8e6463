/*
 * Posts the input field's text through the guild chat manager when the send button is released.
 * Clear empties the field.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class GuildChatInputWidget : Widget 
	{
		public InputField inputField;
		public CommonButtonWidget sendButton;

		public void Init()
		{
			sendButton.button.onUpAction = () => 
			{
				Singleton<GuildChatManager>.Instance.Post(inputField.text, (error) =>
				{
					// The field is emptied only on success, so text that failed to post stays in
					// place for another try.
					if (error != ErrorCode.Ok)
						return;

					inputField.text = string.Empty;
				});
			};
		}

		public void Clear()
		{
			inputField.text = string.Empty;
		}
	}
}
