/*
 * Plain serializable classes that LitJson's JsonMapper fills from battle JSON: Assets describes
 * map assets, ServerData a battle's player, helper and stage, and UI its index entries. Each
 * static Load wraps the JSON text in a JsonReader and maps it by public field name, so renaming a
 * field changes which JSON key it reads.
 */
using System;
using LitJson;

namespace Jalsato.Service.Noraneco.GameData.Battle
{
	[Serializable]
	public class Assets
	{
		public int version = 0;
		public string mapName;
		/// <summary>
		/// Fields absent from the JSON keep these null defaults, so readers must check them before
		/// iterating.
		/// </summary>
		public AssetsInfo[] soldierIndex = null;
		public AssetsInfo[] officerIndex = null;
		public AssetsInfo[] gimmickIndex = null;
		public int[] dropItemIndex = null;
		public ObjectsInfo[] objectIds;
		
		public static Assets Load(string json)
		{
			JsonReader reader = new JsonReader(json);
			return JsonMapper.ToObject<Assets>(reader);
		}
	}

	[Serializable]
	public class AssetsInfo
	{
		public int index;
		public int number;
	}

	[Serializable]
	public class BossAssets
	{
		public int type;
		public int index;
	}

	[Serializable]
	public class Buff
	{
		public int type;
		public int value;
	}
		
	[Serializable]
	public class Character
	{
		public int id;
		public int masterObjectId;
		public int level;
		public int hp;
		public int hpMax;
		public int spCharge;
		public int spPercent;
		public int attack;
		public int defense;
		public int critical;
		public int activeSkillLevel;
		public int [] masterPassiveSkillIds;
		public int passiveSkillLevel;
		public Weapon weapon;
		public bool helper;
	}
		
	[Serializable]
	public class HelperPlayer
	{
		public int id;
		public string name;
		public int friendStatus;
	}
		
	[Serializable]
	public class Objects
	{
		public int id;
		public int number;
	}
		
	[Serializable]
	public class ObjectsInfo
	{
		public int id;
		public int number;
	}
	
	[Serializable]
	public class Player
	{
		public int id;
		public int level;
		public int rank;
		public int tutorial;
		public Character[] characters;
	}

	[Serializable]
	public class ServerData
	{
		public int error;
		public int version;
		public int battleId;
		public Player player;
		public HelperPlayer helperPlayer;
		public Stage stage;

		public static ServerData Load(string json)
		{
			JsonReader reader = new JsonReader(json);
			return JsonMapper.ToObject<ServerData>(reader);
		}
	}
	
	[Serializable]
	public class Soldier
	{
		public int type;
		public int tribe;
		public int element;
	}
	
	[Serializable]
	public class Stage
	{
		public int id;
		public int tutorial;
	}
		
	[Serializable]
	public class StartPosition
	{
		public int x;
		public int y;
		public int direction;
	}

    [Serializable]
    public class UI
    {
        public int version;
        public UIInfo[] soldierIndex;
		public UIInfo[] officerIndex;
		public UIInfo[] gimmickIndex;

        /// <summary>
        /// Like Assets.Load and ServerData.Load, this reads the whole JSON text into a new UI
        /// object.
        /// </summary>
        public static UI Load(string json)
		{
			JsonReader reader = new JsonReader(json);
			return JsonMapper.ToObject<UI>(reader);
		}
    }

    [Serializable]
    public class UIInfo
    {
        public int index;   // 0,1,2,...
        public int type;    // 1..n
    }

	[Serializable]
	public class Weapon
	{
		public int id;
		public int masterWeaponId;
		public int level;
		public int passiveSkillLevel;
		public int attack;
		public int defense;
		public int critical;
    }
}
