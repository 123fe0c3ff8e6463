/*
 * A ScriptableObject asset that lists named, described effects in two lists, one for special
 * attacks and one for skills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
   /// <summary>
   /// デバッグ用キャラ選択画面で使用出来るエフェクトの情報を格納するスクリプタブルオブジェクト
   /// </summary>
	public class DebugSelectCharacterEffect : ScriptableObject
	{
    /// <summary>
    /// Serializable so Unity can store and edit the entries inside the asset.
    /// </summary>
    [Serializable]
    public class EffectInfo
    {
      public string Name;//エフェクトの名前
      public string Description;//エフェクトの解説文
    }
    //必殺技で使用するのエフェクト一覧
    public List<EffectInfo> SpecialAttackEffectLists;
    //スキルで使用するエフェクト一覧
    public List<EffectInfo> SkillEffectLists;
  }
}
