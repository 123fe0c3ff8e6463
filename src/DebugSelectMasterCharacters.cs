/*
 * Fills four identical character dropdowns from the master object table, with player characters
 * first and other characters after them. Each dropdown starts on the ID saved in DebugSettingData,
 * and every pick is written straight back there. Apply saves the settings and then passes the four
 * IDs to the callback given to Init. Init must run before Apply, because Apply does nothing until
 * isInitialized is set.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
  public class DebugSelectMasterCharacters : MonoBehaviour
  {
    public DebugSelectMasterCharacter charaSelecter1;
    public DebugSelectMasterCharacter charaSelecter2;
    public DebugSelectMasterCharacter charaSelecter3;
    public DebugSelectMasterCharacter charaSelecter4;

    private int selectCharaObjectId1;
    private int selectCharaObjectId2;
    private int selectCharaObjectId3;
    private int selectCharaObjectId4;

    private Action<int, int, int, int> applyCallback;

    private bool isInitialized = false;

    /// <summary>
    /// Maps each dropdown label to its object ID; because the label starts with the ID, two objects
    /// with the same localized name still get distinct keys.
    /// </summary>
    Dictionary<string, int> assetNameToObjectIds = new Dictionary<string, int>();

    private void Awake()
    {
      // Sort order 19000 draws this canvas above canvases with a lower order, such as the 15200
      // used by PlayerNameEditor.
      GetComponentInChildren<Canvas>().sortingOrder = 19000;
    }

    public void Init(Action<int, int, int, int> func)
    {
      applyCallback = func;
      // Replacing the map keeps labels from an earlier Init from lingering.
      assetNameToObjectIds = new Dictionary<string, int>();

      List<string> playerCharacterIds = new List<string>();
      List<int>    playerObjectIds    = new List<int>();

      var allObjects = Master.Object.GetAll();

      List<string> mobCharacterIds = new List<string>();
      List<int>    mobObjectIds    = new List<int>();
      foreach (var kv in allObjects)
      {
        // Only objects whose masterAssetId passes MasterAsset.IsCharacter are offered.
        if (!MasterAsset.IsCharacter(kv.Value.masterAssetId)) { continue; }
        // char と objectId とセットで記憶しておく
        var name = kv.Key + ":" + MasterText.Localize(kv.Value.name);
        // For key 1000070 with a localized name N, the label is "1000070:N".
        assetNameToObjectIds[name] = kv.Key;

        // プレイヤーキャラクターの objectId の範囲
        if (1000065 <= kv.Key && kv.Key <= 1000094)
        {
          // プレイヤーキャラクターとして以下のリストに入力する
          playerCharacterIds.Add(name);
          // Name and ID lists grow together, so a label and its ID share an index; the IndexOf
          // lookups below rely on this.
          playerObjectIds.Add(kv.Key);
        }
        else
        {
          // モブとして以下のリストに入力する
          mobCharacterIds.Add(name);
          mobObjectIds.Add(kv.Key);
        }
      }

      //-- リストの結合 --//

      foreach (string mobCharacterId in mobCharacterIds)
      {
        // Appending the other entries after the player ones keeps players at the top while both
        // lists stay index-aligned.
        playerCharacterIds.Add(mobCharacterId);
      }
      foreach (int mobObjectId in mobObjectIds)
      {
        playerObjectIds.Add(mobObjectId);
      }

      // キャラセレクターを初期化する
      var selected1 = playerObjectIds.IndexOf(DebugSettingData.instance.selectMasterCharaId1);
      // When the saved ID is not listed, IndexOf gives -1 and the selector starts on option 0; its
      // Init then calls SelectChara1 at once, replacing the saved ID with the shown choice.
      charaSelecter1.Init(playerCharacterIds, selected1, SelectChara1);

      // キャラセレクターを初期化する
      var selected2 = playerObjectIds.IndexOf(DebugSettingData.instance.selectMasterCharaId2);
      charaSelecter2.Init(playerCharacterIds, selected2, SelectChara2);

      // キャラセレクターを初期化する
      var selected3 = playerObjectIds.IndexOf(DebugSettingData.instance.selectMasterCharaId3);
      charaSelecter3.Init(playerCharacterIds, selected3, SelectChara3);

      // キャラセレクターを初期化する
      var selected4 = playerObjectIds.IndexOf(DebugSettingData.instance.selectMasterCharaId4);
      charaSelecter4.Init(playerCharacterIds, selected4, SelectChara4);

      // Set only after all four selectors are filled.
      isInitialized = true;
    }

    /// <summary>
    /// 選択されたキャラ
    /// </summary>
    public void SelectChara1(string key)
    {
      // Keys come from the labels built in Init, each of which was added to the map.
      selectCharaObjectId1 = assetNameToObjectIds[key];
      // This changes the settings in memory only; they are written to storage when Apply calls
      // Save.
      DebugSettingData.instance.selectMasterCharaId1 = selectCharaObjectId1;
    }

    /// <summary>
    /// 選択されたキャラ
    /// </summary>
    public void SelectChara2(string key)
    {
      selectCharaObjectId2 = assetNameToObjectIds[key];
      DebugSettingData.instance.selectMasterCharaId2 = selectCharaObjectId2;
    }

    /// <summary>
    /// 選択されたキャラ
    /// </summary>
    public void SelectChara3(string key)
    {
      selectCharaObjectId3 = assetNameToObjectIds[key];
      DebugSettingData.instance.selectMasterCharaId3 = selectCharaObjectId3;
    }

    /// <summary>
    /// 選択されたキャラ
    /// </summary>
    public void SelectChara4(string key)
    {
      selectCharaObjectId4 = assetNameToObjectIds[key];
      DebugSettingData.instance.selectMasterCharaId4 = selectCharaObjectId4;
    }

    /// <summary>
    /// 各キャラを設定に反映する
    /// </summary>
    public void Apply()
    {
      // Called before Init, Apply neither saves nor calls back.
      if (!isInitialized) { return; }

      // Saving happens even when no callback was given.
      DebugSettingData.instance.Save();

      if (applyCallback == null) { return; }

      Set(applyCallback);
    }

    /// <summary>
    /// Static, so the saved IDs can be passed to a callback without opening this UI; the arguments
    /// are in slot order 1 to 4.
    /// </summary>
    public static void Set(Action<int, int, int, int> func)
    {
      func(DebugSettingData.instance.selectMasterCharaId1, DebugSettingData.instance.selectMasterCharaId2, DebugSettingData.instance.selectMasterCharaId3, DebugSettingData.instance.selectMasterCharaId4);
    }
  }
}
