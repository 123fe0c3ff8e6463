/*
 * Dev dialog for choosing a player name. OnClickOk trims the input, shows a toast for empty text,
 * and sends the rest to Moderation.ValidateWord. done becomes true only when that validation
 * reports success, and nothing here resets it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco.Dev
{
  /// <summary>
  /// 開発コマンド: プレイヤー名変更
  /// </summary>
  public class PlayerNameEditor : MonoBehaviour
  {
    public InputField inputField;
    public Button okButton;

    public string text
    {
      get
      {
        return inputField.text;
      }
      set
      {
        inputField.text = value;
      }
    }

    public bool done { get; private set; }

    void Awake()
    {
      // Sort order 15200 places this canvas below the 19000 used by the character selectors.
      GetComponent<Canvas>().sortingOrder = 15200;
    }

    /// <summary>
    /// OKボタン押下
    /// </summary>
    public void OnClickOk()
    {
      // Trimming makes a name of only spaces count as empty.
      string newName = inputField.text.Trim();
      if (string.IsNullOrEmpty(newName))
      {
        Toast.SharedInstance().PopupMessage("Set name plz!");
        return;
      }
      Moderation.Instance.ValidateWord(newName, (bool success, string error) =>
      {
				if (!success)
				{
					Toast.SharedInstance().PopupMessage(error);
					return;
				}
				// Set only inside the callback; a failed check shows the error and leaves done
				// unchanged.
				done = true;
      });
    }
  }
}
