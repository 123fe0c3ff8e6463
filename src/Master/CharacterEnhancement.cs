/*
 * Declares the character enhancement master. Each row holds limit-break caps, initial and maximum
 * levels for five stats (attack, defense, hp, spCharge, critical), material slots for awakening
 * and evolution, and sequence strings that describe cost growth. The row turns its three awake
 * slots and its three evolve slots into dictionaries of item id to quantity. Each dictionary is
 * built on first request and then cached. CanAwake and GetAwakeCountMax both come from the awake
 * dictionary, so they follow the awake slot fields. GetLevelMax sums the five maximum levels.
 */
using System;
using System.Collections.Generic;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Three-argument MasterBase form, giving the table, the row and an int key.
    /// </summary>
    public class CharacterEnhancement : MasterBase<CharacterEnhancement, CharacterEnhancement.Element, int>
    {
        /// <summary>
        /// Row type. The fields ending in MasterLevelParameterSequence stay as raw strings and are
        /// not parsed in this file.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 突破上限 */
            public Int32 attackLimitBreak;
            /** 突破上限 */
            public Int32 defenseLimitBreak;
            /** 突破上限 */
            public Int32 hpLimitBreak;
            /** 突破上限 */
            public Int32 spChargeLimitBreak;
            /** 突破上限 */
            public Int32 criticalLimitBreak;
            /** 必要アイテム */
            public Int32 awakeMasterItemId1;
            /** 必要アイテム数 */
            public Int32 awakeMaterialQuantity1;
            /** 必要アイテム */
            public Int32 awakeMasterItemId2;
            /** 必要アイテム数 */
            public Int32 awakeMaterialQuantity2;
            /** 必要アイテム */
            public Int32 awakeMasterItemId3;
            /** 必要アイテム数 */
            public Int32 awakeMaterialQuantity3;
            /** 必要アイテム */
            public Int32 evolveMasterItemId1;
            /** 必要アイテム数 */
            public Int32 evolveMaterialQuantity1;
            /** 必要アイテム */
            public Int32 evolveMasterItemId2;
            /** 必要アイテム数 */
            public Int32 evolveMaterialQuantity2;
            /** 必要アイテム */
            public Int32 evolveMasterItemId3;
            /** 必要アイテム数 */
            public Int32 evolveMaterialQuantity3;
            /** 進化に必要な必要金額 */
            public Int32 evolveSc;
            /** スキル進化 */
            public Int32 activeSkillMasterItemId;
            /** スキル進化 */
            public Int32 passiveSkillMasterItemId;
            /** 初期レベル */
            public Int32 attackLevelInit;
            /** 初期レベル */
            public Int32 defenseLevelInit;
            /** 初期レベル */
            public Int32 hpLevelInit;
            /** 初期レベル */
            public Int32 spChargeLevelInit;
            /** 初期レベル */
            public Int32 criticalLevelInit;
            /** 最大レベル */
            public Int32 attackLevelMax;
            /** 最大レベル */
            public Int32 defenseLevelMax;
            /** 最大レベル */
            public Int32 hpLevelMax;
            /** 最大レベル */
            public Int32 spChargeLevelMax;
            /** 最大レベル */
            public Int32 criticalLevelMax;
            /** 金額の上昇の仕方 */
            public String attackScMasterLevelParameterSequence;
            /** 金額の上昇の仕方 */
            public String defenseScMasterLevelParameterSequence;
            /** 金額の上昇の仕方 */
            public String hpScMasterLevelParameterSequence;
            /** 金額の上昇の仕方 */
            public String spChargeScMasterLevelParameterSequence;
            /** 金額の上昇の仕方 */
            public String criticalScMasterLevelParameterSequence;
            /** 素材ID */
            public Int32 attackMasterItemId1;
            /** 素材毎の使用数の上昇の仕方 */
            public String attackMaterial1MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 attackMasterItemId2;
            /** 素材毎の使用数の上昇の仕方 */
            public String attackMaterial2MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 attackMasterItemId3;
            /** 素材毎の使用数の上昇の仕方 */
            public String attackMaterial3MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 defenseMasterItemId1;
            /** 素材毎の使用数の上昇の仕方 */
            public String defenseMaterial1MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 defenseMasterItemId2;
            /** 素材毎の使用数の上昇の仕方 */
            public String defenseMaterial2MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 defenseMasterItemId3;
            /** 素材毎の使用数の上昇の仕方 */
            public String defenseMaterial3MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 hpMasterItemId1;
            /** 素材毎の使用数の上昇の仕方 */
            public String hpMaterial1MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 hpMasterItemId2;
            /** 素材毎の使用数の上昇の仕方 */
            public String hpMaterial2MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 hpMasterItemId3;
            /** 素材毎の使用数の上昇の仕方 */
            public String hpMaterial3MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 spChargeMasterItemId1;
            /** 素材毎の使用数の上昇の仕方 */
            public String spChargeMaterial1MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 spChargeMasterItemId2;
            /** 素材毎の使用数の上昇の仕方 */
            public String spChargeMaterial2MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 spChargeMasterItemId3;
            /** 素材毎の使用数の上昇の仕方 */
            public String spChargeMaterial3MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 criticalMasterItemId1;
            /** 素材毎の使用数の上昇の仕方 */
            public String criticalMaterial1MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 criticalMasterItemId2;
            /** 素材毎の使用数の上昇の仕方 */
            public String criticalMaterial2MasterLevelParameterSequence;
            /** 素材ID */
            public Int32 criticalMasterItemId3;
            /** 素材毎の使用数の上昇の仕方 */
            public String criticalMaterial3MasterLevelParameterSequence;

            /// <summary>
            /// Cache for GetRequiredMaterialToAwake; null means it has not been built yet. It is
            /// assigned in only one place, so edits to the awake slot fields after the first call
            /// are not seen.
            /// </summary>
            private Dictionary<int, int> requiredMaterialToAwake;
            /// <summary>
            /// Cache for GetRequiredMaterialsToEvolve, following the same rule for the evolve slot
            /// fields.
            /// </summary>
            private Dictionary<int, int> requiredMaterialsToEvolve;
            

            // 覚醒の次レベルMAX
            public Int32 GetLevelMax()
            {
                // Sums the five per-stat maximum levels; for example, maxima of 10, 10, 10, 5 and
                // 5 give 40. This is plain Int32 addition.
                return 
                    attackLevelMax + 
                    defenseLevelMax +
                    hpLevelMax +
                    spChargeLevelMax +
                    criticalLevelMax;
            }

            // 覚醒できるか
            public Boolean CanAwake(){
                // Awakening is possible exactly when at least one awake slot has both a positive
                // item id and a positive quantity. The call builds and caches the awake dictionary
                // on first use.
                return 0 < GetRequiredMaterialToAwake().Count;
            }

            // 覚醒の段階
            public Int32 GetAwakeCountMax()
            {
                // When no awake material is set, the result is 0, and the shared parameter is not
                // read.
                if (CanAwake())
                {
                    // Reads the shared character_limit_break_count_max parameter through
                    // MasterParameter, passing 0 as the second argument. The value does not depend
                    // on this row beyond the CanAwake check.
                    return MasterParameter.GetValue<Int32>("character_limit_break_count_max", 0);
                }
                else
                {
                    return 0;
                }
            }

            // 覚醒に必要なマスター素材
            public Dictionary<Int32, Int32> GetRequiredMaterialToAwake()
            {
                // Builds the dictionary only on the first call. Later calls return the same
                // instance, so a caller that modifies it changes what every later caller sees.
                if (requiredMaterialToAwake == null)
                {
                    Dictionary<Int32, Int32> dictionary = new Dictionary<Int32, Int32>();

                    // A slot counts only when both its id and its quantity are above zero; for
                    // example, id 500 with quantity 0 is skipped.
                    if (awakeMasterItemId1 > 0 && awakeMaterialQuantity1 > 0)
                    {
                        // Uses indexer assignment, not Add, so a repeated item id replaces the
                        // earlier quantity instead of throwing or summing. For example, 500×3 in
                        // slot 1 and 500×2 in slot 3 give {500: 2}.
                        dictionary[awakeMasterItemId1] = awakeMaterialQuantity1;
                    }
                    if (awakeMasterItemId2 > 0 && awakeMaterialQuantity2 > 0)
                    {
                        dictionary[awakeMasterItemId2] = awakeMaterialQuantity2;
                    }
                    if (awakeMasterItemId3 > 0 && awakeMaterialQuantity3 > 0)
                    {
                        dictionary[awakeMasterItemId3] = awakeMaterialQuantity3;
                    }

                    // Stored even when empty, so a row with no awake material caches an empty
                    // dictionary and CanAwake stays false without rebuilding it.
                    requiredMaterialToAwake = dictionary;
                }

                return requiredMaterialToAwake;
            }

            // 進化に必要なマスター素材
            public Dictionary<Int32, Int32> GetRequiredMaterialsToEvolve()
            {
                // Same lazy build as GetRequiredMaterialToAwake, over evolve slots 1 to 3;
                // evolveSc is not part of the result.
                if (requiredMaterialsToEvolve == null)
                {
                    Dictionary<Int32, Int32> dictionary = new Dictionary<Int32, Int32>();

                    // Each evolve slot follows the same rules: both values must be positive, and a
                    // later slot wins for a repeated item id.
                    if (evolveMasterItemId1 > 0 && evolveMaterialQuantity1 > 0)
                    {
                        dictionary[evolveMasterItemId1] = evolveMaterialQuantity1;
                    }
                    if (evolveMasterItemId2 > 0 && evolveMaterialQuantity2 > 0)
                    {
                        dictionary[evolveMasterItemId2] = evolveMaterialQuantity2;
                    }
                    if (evolveMasterItemId3 > 0 && evolveMaterialQuantity3 > 0)
                    {
                        dictionary[evolveMasterItemId3] = evolveMaterialQuantity3;
                    }

                    requiredMaterialsToEvolve = dictionary;
                }

                return requiredMaterialsToEvolve;
            }

            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
