/*
 * Holds one lazily created shared object that carries the characters picked on a debug character
 * selection screen, plus a static flag for whether that mode is on. GetCharacterAssetNames reads a
 * slot's character and weapon names from the text of the chosen entry's characterName and
 * weaponName fields.
 */
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
  /// <summary>
  /// デバッグ用キャラ選択のデータ受け渡し用クラス
  /// </summary>
  public class DebugSelectCharacterData
  {
    /// <summary>
    /// キャラ選択モードで起動しているかどうかのフラグ
    /// </summary>
    public static bool CharacterSelectModeEnable = false;
    public bool isFinish;
    public List<DebugSelectCharacter.EditCharacter> usingCharacters = new List<DebugSelectCharacter.EditCharacter>();
    static private DebugSelectCharacterData instance;

    /// <summary>
    /// キャラデータを返す
    /// </summary>
    public void GetCharacterAssetNames(int index, out string charaName, out string weaponName)
    {
      // An index at or beyond Count falls back to entry 0, so the list must hold at least one
      // entry; with 2 entries, index 5 returns entry 0's names.
      if (usingCharacters.Count > index)
      {
        charaName = usingCharacters[index].characterName.text;
        weaponName = usingCharacters[index].weaponName.text;
      }
      else
      {
        charaName = usingCharacters[0].characterName.text;
        weaponName = usingCharacters[0].weaponName.text;
      }
    }

    /// <summary>
    /// Creates the object on the first call; every later call returns that same object.
    /// </summary>
    public static DebugSelectCharacterData SharedInstance()
    {
      if (instance == null)
      {
        instance = new DebugSelectCharacterData();
      }
      return instance;
    }
  }
}
