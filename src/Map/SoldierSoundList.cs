/*
 * Maps each object name to a soldier's sound names: one attack name and lists for damage and
 * death. It also holds a damage percentage that defaults to 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class SoldierSoundList : ScriptableObject
	{
		[Serializable]
		public class SoldierSoundDictonary
		{
			public string ObjectName;
			public SoldierSoundNames AssetNames;
		}

		[Serializable]
		public class SoldierSoundNames
		{
			public string   Attack;
			public List<string> Damage;
			public List<string> Dead;
		}

		public List<SoldierSoundDictonary> PlaySoldierSoundList;

		public int DamagePercent = 10;

	}
}
