/*
 * Simple popup. Awake finds the OK button and the title and body texts among its children by name,
 * and Show fills the texts. Clicking OK runs onOk and then destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
  public class UIPopup : MonoBehaviour
  {
    Button buttonOk;

    Text textTitle;
    Text textBody;

    void Awake()
    {
      buttonOk = this.transform.FindChild("ButtonOk").GetComponent<Button>();
      if (buttonOk != null)
      {
        buttonOk.onClick.AddListener(() => {
          if (onOk != null)
          {
            onOk();
          }
          // onOk runs before destruction, so subscribers still see the popup alive.
          Destroy(gameObject);
        });
      }

      textTitle = this.transform.FindChild("TitleText").GetComponent<Text>();
      textBody = this.transform.FindChild("BodyText").GetComponent<Text>();
    }

    public event System.Action onOk;

    /// <summary>
    /// Must be called after Awake, which assigns both text fields.
    /// </summary>
    public void Show(string title, string body)
    {
      textTitle.text = title;
      textBody.text = body;
    }

  }
}
