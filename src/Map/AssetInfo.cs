/*
 * A ScriptableObject asset listing effect assets and their pool counts by category; keyed groups
 * are stored as lists of EffectKvp because Unity does not serialize dictionaries, and
 * AssetInfoMaster turns them into dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map
{
    public class AssetInfo : ScriptableObject
    {
        public List<EffectKvp> SpecialAttackEffects;
        public List<EffectKvp> SkillEffects;
        public List<EffectKvp> GimmickEffects;
        public List<EffectKvp> StrongEnemyEffects;
        public List<EffectKvp> HugeBossEffects;
        /// <summary>
        /// Unkeyed; AssetInfoMaster splits these into state and other effects by asset name prefix.
        /// </summary>
        public List<Effect> OtherEffects;
        public List<Effect> CommonEffects;

        [System.Serializable]
        public class Effect
        {
            public string AssetName;
            public bool IsBullet;
            public int PoolNumber;
            public int PoolNumberMin;
            public int LimitPoolNumber;
            public int SetupPoolNumber;
            public int BgLoadPoolNumber;
            public int LimitPoolNumberSave;
            public int SetupPoolNumberSave;
            public int BgLoadPoolNumberSave;
            public int AfterimageNumber;

            public Effect() {
            }
        }

        [System.Serializable]
        public class EffectKvp
        {
            /// <summary>
            /// AssetInfoMaster files Value under this key and skips entries whose key is null or
            /// empty.
            /// </summary>
            public string Key;
            public List<AssetInfo.Effect> Value;

            public EffectKvp() {
            }
        }
    }
}
