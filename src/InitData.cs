/*
 * Builds JSON init text for a debug battle or building run. Each method parses the given map JSON
 * into "map" and adds a "conf" object whose "log_file" points into the persistent data folder.
 * Battle also sets a frame limit and a cost limit, and adds user data from BattleUserData.
 */
using System.IO;
using Jalsato.Service.Common;
using LitJson;

namespace Jalsato.Service.Noraneco
{
  class InitData
  {
    const string battleLogFileName = "battle.log";
    const string buildingLogFileName = "building.log";

    /// <summary>
    /// デバッグ用のマップデータで、戦闘を行う為に必要な初期化データを生成（JSON）
    /// </summary>
    public static string Battle(ulong userId, string map)
    {
      var data = new JsonData();
      // map must be JSON text, because it is parsed rather than stored as a string.
      data["map"] = JsonMapper.ToObject(map);
      var conf = new JsonData();
      // 60 * 60 * 3 = 10800 frames, three minutes at 60 frames per second.
      conf["end_frame"] = 60 * 60 * 3; // 60フレーム * 60 * 3
      conf["offense_cost_limit"] = 999; // INITDATAスペックシートにて999固定と記載
      conf["log_file"] = GetLogPath() + battleLogFileName;
      data["conf"] = conf;
      var userJsonString = BattleUserData.ToJson(userId, 1);
      data["user"] = JsonMapper.ToObject(userJsonString);
      return data.ToJson();
    }

    public static string Building(string map)
    {
      var data = new JsonData();
      data["map"] = JsonMapper.ToObject(map);
      var conf = new JsonData();
      conf["log_file"] = GetLogPath() + buildingLogFileName;
      conf["mode"] = "building";
      data["conf"] = conf;
      return data.ToJson();
    }

    static string GetLogPath()
    {
      // The trailing separator lets callers append a bare file name, giving for example
      // <persistent path>/battle.log.
      return UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar;
    }
  }
}
