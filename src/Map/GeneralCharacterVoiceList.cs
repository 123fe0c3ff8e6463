/*
 * Maps each object name to a character's voice asset names: one name for damage and lists for
 * death and find. It also holds a damage percentage that defaults to 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class GeneralCharacterVoiceList : ScriptableObject
    {
        [Serializable]
        public class GeneralCharacterVoiceDictonary
        {
            public string ObjectName;
            public GeneralCharacterVoiceNames AssetNames;
        }

        [Serializable]
        public class GeneralCharacterVoiceNames
        {
            public string   Damage;
            public List<string> Dead;
            public List<string> Find;
        }

        public List<GeneralCharacterVoiceDictonary> PlayGeneralCharacterVoiceList;

        public int DamagePercent = 10;

    }
}
