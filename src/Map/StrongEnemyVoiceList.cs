/*
 * Maps each object name to a strong enemy's voice names: a list for heavy attacks and single names
 * for damage, death and find. It also holds a damage percentage that defaults to 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class StrongEnemyVoiceList : ScriptableObject
    {
        [Serializable]
        public class StrongEnemyVoiceDictonary
        {
            public string ObjectName;
            public StrongEnemyVoiceNames AssetNames;
        }

        [Serializable]
        public class StrongEnemyVoiceNames
        {
            public List<string>  HeavyAttack;
            public string       Damage;
            public string       Dead;
            public string       Find;
        }

        public List<StrongEnemyVoiceDictonary> PlayStrongEnemyVoiceList;

    	public int DamagePercent = 10;


    }
}
