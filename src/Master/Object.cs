/*
 * Holds the object master row and the helpers that resolve its related rows. Element caches what
 * it fetches: it looks up its weapon and character enhancement in other masters on first use, and
 * it packs its three passive-skill slots into a list once. It computes its evolve counts by
 * walking the evolve chain through MasterObject.Get and then stores them. IsSuitableForPc combines
 * the type, the AI group and both cached lookups into one check.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class Object : MasterBase<Object, Object.Element, int> {

        public enum ElementType {
            None = 0,
            Fire = 1,
            Water = 2,
            Thunder = 3,
            Plant = 4,
            Light = 5,
            Dark = 6,
        }

        public enum Type {
            None = 0 ,
            Boss = 10000,
            StrongEnemy = 20000,
            Soldier = 30000,
            HugeBoss = 40000,
            Artillery = 50000,
            PoisonPipe = 50001,
        }

        /// <summary>
        /// Inside Object, the name PassiveSkill resolves to this nested class, not to the
        /// passive-skill master type of the same name in the namespace. Code in this class that
        /// wants the master type has to qualify it.
        /// </summary>
        public class PassiveSkill
        {
            public int masterPassiveSkillId;
            public int finalMasterPassiveSkillId;
            public int finalPassiveSkillUnlockedLevel;

            public PassiveSkill(int masterPassiveSkillId, int finalMasterPassiveSkillId, int finalPassiveSkillUnlockedLevel)
            {
                this.masterPassiveSkillId = masterPassiveSkillId;
                this.finalMasterPassiveSkillId = finalMasterPassiveSkillId;
                this.finalPassiveSkillUnlockedLevel = finalPassiveSkillUnlockedLevel;
            }
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string name;
            public string description;
            public string tag;
            public int masterStoryPartId;
            public int type;
            public int rarity;
            public int element;
            public int cost;
            public int masterAssetId;
            public int masterAIGroupId;
            public int weaponCategory;
            public int masterCharacterActiveSkillId;
            public int masterCharacterSpecialAttackId;
            public int masterCharacterSpecialAttack2Id;
            public int masterCharacterSpecialAttack3Id;
            public int masterCharacterSpecialAttack4Id;
            public int masterCharacterSpecialAttack5Id;
            public int masterCharacterSpecialAttack6Id;
            public int masterPassiveSkillId1;
            public int masterPassiveSkillId2;
            public int masterPassiveSkillId3;
            public int finalMasterPassiveSkillId1;
            public int finalMasterPassiveSkillId2;
            public int finalMasterPassiveSkillId3;
            public int finalPassiveSkill1UnlockedLevel;
            public int finalPassiveSkill2UnlockedLevel;
            public int finalPassiveSkill3UnlockedLevel;
            public int masterWeaponId;
            public int attackMin;
            public int attackMax;
            public float attackExponent;
            public int defenseMin;
            public int defenseMax;
            public float defenseExponent;
            public int hpMin;
            public int hpMax;
            public float hpExponent;
            public int spChargeMin;
            public int spChargeMax;
            public float spChargeExponent;
            public int criticalMin;
            public int criticalMax;
            public float criticalExponent;
            public int evolveOriginMasterObjectId;
            public int evolveToMasterObjectId;
            public int searchRange;
            public int moveSpeed;
            public int pointMin;
            public int pointMax;
            public float pointExponent;
            public int gimmickParameter1;
            public int gimmickParameter2;
            public int poise;

            /// <summary>
            /// These are lazily filled caches. The list is always set on first use, while the two
            /// lookup caches stay null for as long as their lookup keeps failing.
            /// </summary>
            System.Collections.Generic.List<PassiveSkill> passiveSkills;
            CharacterEnhancement.Element characterEnhancement_;
            Weapon.Element weapon_;

            public int GetKey()
            {
                return id;
            }

            public CharacterActiveSkill.Element GetMasterCharacterActiveSkill()
            {
                return MasterCharacterActiveSkill.Get(masterCharacterActiveSkillId);
            }

            public string activeSkillName
            {
                get {
                    var activeSkill = GetMasterCharacterActiveSkill();
                    // The skill's name is treated as a text key and localized. With no active
                    // skill row, a fixed fallback key is localized instead.
                    if (activeSkill != null)
                    {
                        return MasterText.Localize(activeSkill.name);
                    }
                    return MasterText.Localize("weapon_passive_skill_empty");
                }
            }

            public string activeSkillDescription
            {
                get
                {
                    var activeSkill = GetMasterCharacterActiveSkill();
                    if (activeSkill != null)
                    {
                        return MasterText.Localize(activeSkill.description);
                    }
                    return string.Empty;
                }
            }

            public System.Collections.Generic.List<PassiveSkill> GetPassiveSkills()
            {
                // The list is built on the first call and the same instance is returned
                // afterwards, so changes a caller makes to it persist on this row. It always holds
                // three entries, one per numbered slot, even when the ids are 0.
                if (passiveSkills == null)
                {
                    passiveSkills = new System.Collections.Generic.List<PassiveSkill>
                    {
                        new PassiveSkill(masterPassiveSkillId1, finalMasterPassiveSkillId1, finalPassiveSkill1UnlockedLevel),
                        new PassiveSkill(masterPassiveSkillId2, finalMasterPassiveSkillId2, finalPassiveSkill2UnlockedLevel),
                        new PassiveSkill(masterPassiveSkillId3, finalMasterPassiveSkillId3, finalPassiveSkill3UnlockedLevel),
                    };
                }
                return passiveSkills;
            }

            public bool IsSuitableForPc()
            {
                // Checks type and masterAIGroupId first. Because && short-circuits, the weapon
                // lookup and its warning run only when those checks pass, and the enhancement
                // lookup runs only when a weapon was found.
                return (type == (int)Object.Type.StrongEnemy && masterAIGroupId == 0 && GetWeapon() != null && GetCharacterEnhancement() != null);
            }

            public CharacterEnhancement.Element GetCharacterEnhancement()
            {
                // The lookup uses this object's own id, not a separate id field. A failed lookup
                // leaves the cache null, so every later call repeats the lookup and logs the
                // warning again.
                if (characterEnhancement_ == null)
                {
                    characterEnhancement_ = MasterCharacterEnhancement.Get(this.id);
                    if (characterEnhancement_ == null)
                    {
                        Debug.LogWarning("MasterCharacterEnhancement not found: masterObjectId={0}", this.id);
                    }
                }
                return characterEnhancement_;
            }

            public Weapon.Element GetWeapon()
            {
                // An id of 0 returns null without a lookup or a warning, and the cache is left
                // untouched.
                if(this.masterWeaponId == 0)
                {
                    return null;
                }
                // As with the enhancement, a missing row is not cached, so the lookup and the
                // warning repeat on each call.
                if (weapon_ == null)
                {
                    weapon_ = MasterWeapon.Get(this.masterWeaponId);
                    if (weapon_ == null)
                    {
                        Debug.LogWarning("MasterWeapon not found: masterObjectId={0}, weaponId={1}", this.id, this.masterWeaponId);
                    }
                }
                return weapon_;
            }

            /// <summary>
            /// -1 marks a count that has not been computed yet. Once a count is stored, later calls
            /// return it without walking the chain again.
            /// </summary>
            int maxEvolvedCount_ = -1;
            int evolvedCount_ = -1;
            /// <summary>
            /// Caps both chain walks at 5 steps, which also stops a chain whose rows point back to
            /// an earlier row from looping forever.
            /// </summary>
            const int MAX_EVOLVED_COUNT = 5;

            /// <summary>
            /// 最大進化回数を取得する
            /// </summary>
            public int GetMaxEvolvedCount()
            {
                // Walks the evolve chain from its origin, following evolveToMasterObjectId for at
                // most 5 steps. A row that points to itself, a missing row or an id of 0 or less
                // ends the walk. For example, with origin A→B→C where C points to itself, the loop
                // breaks at i=2 and counts C, giving a result of 2. A chain with no origin gives -1.
                if(maxEvolvedCount_ < 0) {
                    var currentMasterObjectId = this.evolveOriginMasterObjectId;
                    int i;
                    for (i = 0; i < MAX_EVOLVED_COUNT; ++i)
                    {
                        if(currentMasterObjectId <= 0)
                        {
                            break;
                        }
                        var currentMasterObject = MasterObject.Get(currentMasterObjectId);
                        if (currentMasterObject == null)
                        {
                            break;
                        }
                        if (currentMasterObjectId == currentMasterObject.evolveToMasterObjectId)
                        {
                            ++i;
                            break;
                        }
                        currentMasterObjectId = currentMasterObject.evolveToMasterObjectId;
                    }
                    // Only the self-loop case adds one to i. A walk that ends on a missing row, or
                    // on an id of 0, after reaching k rows gives k-1, and a walk that runs all 5
                    // steps gives 4. A result of -1 equals the not-computed marker, so it is never
                    // cached and the walk reruns on every call.
                    maxEvolvedCount_ = i - 1;
                }
                return maxEvolvedCount_;
            }

            /// <summary>
            /// このキャラクターが進化している回数を取得する
            /// </summary>
            public int GetEvolvedCount()
            {
                if(evolvedCount_ < 0)
                {
                    var currentMasterObjectId = this.evolveOriginMasterObjectId;
                    int i;
                    for (i = 0; i < MAX_EVOLVED_COUNT; ++i)
                    {
                        // Counts steps from the chain's origin until this row's own id is reached.
                        // For A→B→C seen from C, A is at i=0, B at i=1, and C at i=2 matches
                        // this.id, so the result is 2. Seen from A the result is 0, and an origin
                        // of 0 also gives 0.
                        if (currentMasterObjectId <= 0 || currentMasterObjectId == this.id)
                        {
                            break;
                        }
                        var currentMasterObject = MasterObject.Get(currentMasterObjectId);
                        // Stops early on a missing row or a self-pointing row. A row that is not
                        // on its origin's chain therefore gets the number of steps taken before
                        // that stop, at most 5.
                        if (currentMasterObject == null || currentMasterObjectId == currentMasterObject.evolveToMasterObjectId)
                        {
                            break;
                        }
                        currentMasterObjectId = currentMasterObject.evolveToMasterObjectId;
                    }
                    // The result is never negative, so unlike the maximum count it is always
                    // cached after the first call.
                    evolvedCount_ = i;
                }
                return evolvedCount_;
            }
        }

    }
}
