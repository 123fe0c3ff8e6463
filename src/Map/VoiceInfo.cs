/*
 * Holds character voice data as a Unity asset. VoiceList maps each object name to one asset name
 * per event, with Attack alone a list. PlayingPercentage and Priority hold per-event numbers whose
 * defaults come from their field initializers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class VoiceInfo : ScriptableObject
    {
        /// <summary>
        /// Entry in VoiceList; the other voice and sound lists in this namespace use the same
        /// name-plus-names shape.
        /// </summary>
        [Serializable]
        public class VoiceDictonary
        {
            public string ObjectName;
            public VoiceNames AssetNames;
        }

        [Serializable]
        public class VoiceNames
        {
            public List<string>  Attack;
            public string       FinishAttack;
            public string       HeavyAttack;
            public string       ActiveSkill;
            public string       Avoid;
            public string       Damage;
            public string       Blowing;
            public string       Pinch;
            public string       Dead;
            public string       Kill;
            public string       Gate;
            public string       Sally;
            public string       Switch;    
            public string       FillSP;
            public string       GameOver;
            public string       Win;
        }

        [Serializable]
        public class PlayingPercent
        {
            /// <summary>
            /// Only five events have a percentage, with defaults ranging from 25 for Damage to 100
            /// for Blowing.
            /// </summary>
            public int Attack = 50;
            public int FinishAttack = 50;
            public int Avoid = 50;
            public int Damage = 25;
            public int Blowing = 100;
        }

        [Serializable]
        public class PlayingPriority
        {
            /// <summary>
            /// Dead has no initializer, so it defaults to 0, unlike the other events.
            /// </summary>
            public int Dead;
            public int Attack = 20;
            public int FinishAttack = 18;
            public int HeavyAttack = 17;
            public int ActiveSkill = 1;
            
            public int Avoid = 20;
            public int Damage = 9;
            public int Blowing = 6;
            public int Pinch = 4;            
            public int Kill = 3;
            public int Gate = 2;
            public int Sally = 17;
            public int Switch = 17;
            public int FillSP = 5;

            /// <summary>
            /// GameOver and Win default to -1, the only negative priorities.
            /// </summary>
            public int GameOver = -1;
            public int Win = -1;
        }

        public PlayingPercent PlayingPercentage;
        public PlayingPriority Priority;
        public List<VoiceDictonary> VoiceList;
    }
}
