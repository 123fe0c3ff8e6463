/*
 * Root of a battle result: Load maps JSON text through LitJson onto config, defense, offense and
 * map by field name.
 */
using System;
using LitJson;

namespace Jalsato.Service.Noraneco.GameData.BattleResult
{
	[Serializable]
    public class Result
    {
		public Config config;
		public Defense defense;
        public Offense offense;
        public Map map;

		public static Result Load(string json)
		{
			JsonReader reader = new JsonReader(json);
			return JsonMapper.ToObject<Result>(reader);
		}
	}
}
