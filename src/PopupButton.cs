/*
 * A hand-built dropdown. Awake sets the button label to the first element, clones the "Node"
 * template under ScrollView/Content once per element, and grows the ScrollView and Scrollbar
 * heights to fit. OnClick shows PopupList and disables the button. Clicking a node copies its text
 * to the label, hides the list, and re-enables the button. The code expects children named Text,
 * PopupList, PopupList/ScrollView/Content/Node and PopupList/Scrollbar.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
  /// <summary>
  /// ミッションセレクターのボタン
  /// </summary>
  public class PopupButton : MonoBehaviour
  {
    private GameObject prefab;
    /// <summary>
    /// Must hold at least one entry, since Awake reads elements[0].
    /// </summary>
    public string[] elements = new string[] { "None" };

    private void Awake()
    {
      // 初期化
      // インスペクタから入力されているリストで初期化
      transform.FindChild("Text").GetComponent<Text>().text = elements [0];

      GameObject popupList = transform.FindChild("PopupList").gameObject;
      GameObject popupListContent = popupList.transform.FindChild("ScrollView/Content").gameObject;
      GameObject popupListNode = popupListContent.transform.FindChild("Node").gameObject;
      
      for (int i = 0; i < elements.Length; i++)
      {
        GameObject addObj = (GameObject)Instantiate(popupListNode);
        addObj.name = addObj.name.Replace("(Clone)", string.Empty);
        
        // 小要素オブジェクトの親の指定
        addObj.transform.SetParent(popupListContent.transform, false);
        // Activating each clone means the template's own active state does not carry over.
        addObj.SetActive(true);
        
        Text nodeText = addObj.transform.FindChild("Text").GetComponent<Text>();
        nodeText.text = elements[i];
        
        Button nodeButton = addObj.GetComponent<Button>();

        // リスナー登録
        nodeButton.onClick.AddListener(() => OnClickNode(addObj));
      }

      // 要素の合計に合わせて枠を広げる
      RectTransform scrollView = popupList.transform.FindChild("ScrollView").transform as RectTransform;
      // Height scales with the element count: a 30-high template with 4 elements gives 120.
      scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, scrollView.sizeDelta.y * elements.Length);
      RectTransform scrollbar = popupList.transform.FindChild("Scrollbar").transform as RectTransform;
      // The scrollbar takes the new ScrollView height so the two stay the same length.
      scrollbar.sizeDelta = new Vector2(scrollbar.sizeDelta.x, scrollView.sizeDelta.y);
    }

    // クリックで小要素を表示開始
    public void OnClick()
    {
      // 子オブジェクト（プルダウンリスト）を表示
      transform.FindChild("PopupList").gameObject.SetActive(true);
      // ボタンの判定を無効に
      GetComponent<Button>().interactable = false;
    }

    // クリックした場合
    private void OnClickNode(GameObject node)
    {
      Text popupButtonText = transform.FindChild("Text").GetComponent<Text>();
      Text buttonText = node.transform.FindChild("Text").GetComponent<Text>();
      if (popupButtonText != null && buttonText != null)
      {
        // 要素のテキストを更新
        popupButtonText.text = buttonText.text;
      }
      
      transform.FindChild("PopupList").gameObject.SetActive(false);
      // ボタンの判定を有効に
      GetComponent<Button>().interactable = true;
    }
  }
}
