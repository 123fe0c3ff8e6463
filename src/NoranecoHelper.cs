/*
 * A debug settings component found in the scene by its GameObject name. ReplayData and BattleData
 * return their stored text only while the matching Override flag is true, and an empty string
 * otherwise; their setters always store the value. Pause forwards to replayEngine when one is set.
 * SaveBattleInit writes a replay file that combines the init JSON with the "trace" of a result
 * message.
 */
using UnityEngine;
using System.IO;
using LitJson;
using System;

namespace Jalsato.Service.Noraneco
{
  /// <summary>
  /// デバッグ用ヘルパークラス
  /// </summary>
  public class NoranecoHelper : MonoBehaviour
  {
    /// <summary>
    /// GetInstance looks for this exact name, so the object carrying this component must be named
    /// this.
    /// </summary>
    public const string GameObjectName = "NoranecoHelper";

    public bool OverridePlayerId = false;
    public int PlayerId = 0;

    public bool DisplayGrid = false;

    public bool InBattle = false;
    public bool DebugMode = false;

    public string BuildVersionNumber;
    public string MasterVersion;
    public string ReplayData
    {
      get
      {
        // With OverrideReplayData false, this returns "" even after a value was assigned.
        return OverrideReplayData ? replayData : string.Empty;
      }
      set
      {
        replayData = value;
      }
    }
    public bool EnableRTS = false;
    public int BattleSpeed;

    public bool OverrideReplayData = false;

    String replayData;

    private String battleData;

    public bool OverrideBattleData
    {
      get; 
      set;
    }
    public string BattleData
    {
      get
      {
        return OverrideBattleData ? battleData : string.Empty;
      }
      set
      {
        battleData = value;
      }
    }

    public ReplayEngine replayEngine { get; set; }

    public bool Pause
    {
      get
      {
        // With no engine, Pause reads false and assignments are ignored.
        return replayEngine == null ? false : replayEngine.Pause;
      }
      set
      {
        if (replayEngine != null)
        {
          replayEngine.Pause = value;
        }
      }
    }

    /// <summary>
    /// シーン上にアタッチされている自分のインスタンスを得る
    /// </summary>
    public static NoranecoHelper GetInstance()
    {
      // Returns null when no object has this name or it lacks the component.
      GameObject obj = GameObject.Find(GameObjectName);
      if (obj != null)
      {
        return obj.GetComponent<NoranecoHelper>();
      }
      return null;
    }

    public void SaveBattleInit(string init, string message)
    {
      JsonData json = JsonMapper.ToObject(message);
      JsonData trace = json["trace"];
      // init is inserted as written, so it must already be JSON; the result looks like
      // {"init_data":...,"trace":...}.
      var replay = "{\"init_data\":" + init + ",\"trace\":" + trace.ToJson() + "}";
      // The same file name as InitData's battle log; StreamWriter given only a path overwrites, so
      // each call replaces the previous file.
      string filePath = Application.persistentDataPath + "/battle.log";
      using (StreamWriter sw = new StreamWriter(filePath))
      {
        sw.Write(replay);
      }
    }
  }
}
