/*
 * Wraps the Dropdown on the same GameObject and reports the text of the chosen option to a
 * callback. Init refills the options and fires the callback once for the starting choice; OnSelect
 * takes an option index and reports that option's text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
  public class DebugSelectMasterCharacter : MonoBehaviour
  {
    private Dropdown dropdown;

    private Action<string> selectedCallback;

    public void Init(List<string> characterIds, int firstSelectIndex, Action<string> selectedFunc)
    {
      // An out-of-range start, such as -1 from a failed IndexOf, falls back to the first option.
      if (firstSelectIndex < 0 || characterIds.Count <= firstSelectIndex)
      {
        firstSelectIndex = 0;
      }
      dropdown = gameObject.GetComponent<Dropdown>();  // ゲームオブジェクトにアタッチされたものを取得するのでインスペクタに表示が無くても良い
      dropdown.ClearOptions();
      dropdown.AddOptions(characterIds);
      dropdown.value = firstSelectIndex;
      selectedCallback = selectedFunc;
      if (selectedCallback != null)
      {
        // Firing here lets the owner record the preselected entry without waiting for user input.
        selectedCallback(dropdown.options[firstSelectIndex].text);
      }
    }

    public void OnSelect(int count)
    {
      if (selectedCallback != null)
      {
        selectedCallback(dropdown.options[count].text);
      }
    }
  }
}
