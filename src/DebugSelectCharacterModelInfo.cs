using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
  /// <summary>
  /// デバッグ用キャラ選択で使用するモデルの情報を格納するスクリプタブルオブジェクトのクラス
  /// </summary>
  public class DebugSelectCharacterModelInfo : ScriptableObject
  {
    //キャラクターのリスト
    public List<string> CharaModelLists;
    //キャラクターが装備するウェポンのリスト
    public List<string> WeaponModelLists;
  }
}
