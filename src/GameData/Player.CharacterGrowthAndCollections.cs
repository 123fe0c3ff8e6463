/*
 * Client-side model of a player's characters, battle decks, items, materials, guild membership and
 * guild shop state, built on shared game-data collection bases. Growth and equip operations on
 * MyCharacter follow one pattern: a Can* method returns an ErrorCode, the matching action calls it
 * and throws NoranecoException unless Ok, then changes local state (consuming materials from the
 * player's MaterialCollection, raising levels or flags) and finally queues a request with
 * CommunicationEngine. Characters, decks and collections reach the owning Player through a player_
 * reference set by AttachPlayer, so that must happen before any method that reads player_. Deck
 * cost checks combine character master costs with a rank-based capacity from MasterExchange, and
 * item and material quantities are capped by MasterParameter limits.
 */
namespace Jalsato.Service.Noraneco.GameData
{
    using System.Collections.Generic;

    using LitJson;

    using Jalsato.Master;

    using Jalsato.Service.Noraneco.Master;
    using Jalsato.Service.Noraneco.ServerAPI;


    /// <summary>
    /// プレイヤー情報。
    /// </summary>
    public partial class Player
    {
        /// <summary>
        /// 自キャラ。
        /// </summary>
        partial class MyCharacter : Character, GameDataCollectionElementBase
        {
            /// <summary>
            /// Gets the given required materials to level up character.
            /// </summary>
            /// <returns>The required materials to level up.</returns>
            public Dictionary<int, int> GetRequiredMaterialsToLevelUp(int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
            {
                // One dictionary is shared by all fifteen slot calls below, keyed by master item
                // id, so when two parameters or slots use the same item their counts are summed
                // into a single entry.
                Dictionary<int, int> result = new Dictionary<int, int>();
                // Each of the five parameters has up to three material slots; every call compares
                // the character's current level (this.attackLevel) with the requested target (the
                // attackLevel argument). Example: current attack 3, target 5, slot 1 item 101 with
                // per-level costs 2 and 4 at levels 4 and 5 adds {101: 6}.
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.attackMasterItemId1, masterEnhancement.attackMaterial1MasterLevelParameterSequence, this.attackLevel, attackLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.attackMasterItemId2, masterEnhancement.attackMaterial2MasterLevelParameterSequence, this.attackLevel, attackLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.attackMasterItemId3, masterEnhancement.attackMaterial3MasterLevelParameterSequence, this.attackLevel, attackLevel, result);

                // A parameter whose target equals or is below its current level adds nothing, so
                // callers can pass current levels for the parameters they are not raising.
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.defenseMasterItemId1, masterEnhancement.defenseMaterial1MasterLevelParameterSequence, this.defenseLevel, defenseLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.defenseMasterItemId2, masterEnhancement.defenseMaterial2MasterLevelParameterSequence, this.defenseLevel, defenseLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.defenseMasterItemId3, masterEnhancement.defenseMaterial3MasterLevelParameterSequence, this.defenseLevel, defenseLevel, result);

                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.hpMasterItemId1, masterEnhancement.hpMaterial1MasterLevelParameterSequence, this.hpLevel, hpLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.hpMasterItemId2, masterEnhancement.hpMaterial2MasterLevelParameterSequence, this.hpLevel, hpLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.hpMasterItemId3, masterEnhancement.hpMaterial3MasterLevelParameterSequence, this.hpLevel, hpLevel, result);

                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.spChargeMasterItemId1, masterEnhancement.spChargeMaterial1MasterLevelParameterSequence, this.spChargeLevel, spChargeLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.spChargeMasterItemId2, masterEnhancement.spChargeMaterial2MasterLevelParameterSequence, this.spChargeLevel, spChargeLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.spChargeMasterItemId3, masterEnhancement.spChargeMaterial3MasterLevelParameterSequence, this.spChargeLevel, spChargeLevel, result);

                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.criticalMasterItemId1, masterEnhancement.criticalMaterial1MasterLevelParameterSequence, this.criticalLevel, criticalLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.criticalMasterItemId2, masterEnhancement.criticalMaterial2MasterLevelParameterSequence, this.criticalLevel, criticalLevel, result);
                GetRequiredMaterialsToLevelUpParameter(masterEnhancement.criticalMasterItemId3, masterEnhancement.criticalMaterial3MasterLevelParameterSequence, this.criticalLevel, criticalLevel, result);

                // Empty when no parameter is raised or every slot is disabled.
                return result;
            }
            /// <summary>
            /// Gets the required materials to level up character parameter.
            /// </summary>
            /// <returns>The required materials to level up parameter.</returns>
            /// <param name="masterItemId">Master item identifier.</param>
            /// <param name="sequence">Sequence.</param>
            /// <param name="levelBefore">Level before.</param>
            /// <param name="levelAfter">Level after.</param>
            /// <param name="materials">Materials.</param>
            private void GetRequiredMaterialsToLevelUpParameter(int masterItemId, string sequence, int levelBefore, int levelAfter, Dictionary<int, int> materials)
            {
                // A slot counts as disabled and is skipped when its item id is not positive or its
                // sequence is null, empty or the literal "0".
                if (masterItemId > 0
                    && sequence != null
                    && sequence != string.Empty
                    && sequence != "0"
                )
                {
                    // Visits each level step from levelBefore up to but not including levelAfter;
                    // a target at or below the current level runs no iterations. Example:
                    // levelBefore 3, levelAfter 5 visits i = 3 and 4.
                    for (int i = levelBefore; i < levelAfter; ++i)
                    {
                        // i + 1 is the level being reached, so the cost of going from 3 to 4 is
                        // read from the entry for level 4.
                        LevelParameter.Element masterLevelParameter = MasterLevelParameter.Get(sequence, i + 1);
                        // When the sequence has no entry for that level, the step costs one unit
                        // of the item rather than nothing.
                        int addValue = masterLevelParameter == null ? 1 : masterLevelParameter.value;
                        // Steps whose table value is zero or negative are ignored, so such steps
                        // neither lower the total nor create a zero-count entry.
                        if (addValue > 0)
                        {
                            // Accumulates into an entry that may come from an earlier slot or
                            // parameter sharing this item id.
                            if (materials.ContainsKey(masterItemId))
                            {
                                materials[masterItemId] += addValue;
                            }
                            else
                            {
                                materials[masterItemId] = addValue;
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// Gets the required sc to level up character.
            /// </summary>
            /// <returns>The required sc to level up.</returns>
            public int GetRequiredScToLevelUp(int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
            {
                // Each parameter has a single sc sequence, and each result only depends on that
                // parameter's current and target levels; the five totals are independent.
                int attackSc = GetRequiredScToLevelUpParameter( masterEnhancement.attackScMasterLevelParameterSequence, this.attackLevel, attackLevel);
                int defenseSc = GetRequiredScToLevelUpParameter(masterEnhancement.defenseScMasterLevelParameterSequence, this.defenseLevel, defenseLevel);
                int hpSc = GetRequiredScToLevelUpParameter(masterEnhancement.hpScMasterLevelParameterSequence, this.hpLevel, hpLevel);
                int spChargeSc = GetRequiredScToLevelUpParameter(masterEnhancement.spChargeScMasterLevelParameterSequence, this.spChargeLevel, spChargeLevel);
                int criticalSc = GetRequiredScToLevelUpParameter(masterEnhancement.criticalScMasterLevelParameterSequence, this.criticalLevel, criticalLevel);

                // Total sc across all five parameters; zero when no parameter is raised.
                return attackSc + defenseSc + hpSc + spChargeSc + criticalSc;
            }
            /// <summary>
            /// Gets the required sc to level up parameter.
            /// </summary>
            /// <returns>The required sc to level up parameter.</returns>
            /// <param name="sequence">Sequence.</param>
            /// <param name="levelBefore">Level before.</param>
            /// <param name="levelAfter">Level after.</param>
            private int GetRequiredScToLevelUpParameter(string sequence, int levelBefore, int levelAfter)
            {
                int sc = 0;
                // A null, empty or "0" sequence makes the parameter cost no sc at any level.
                if (sequence != null
                    && sequence != string.Empty
                    && sequence != "0"
                )
                {
                    // Same level-step walk as the material version: levels levelBefore + 1 through
                    // levelAfter are charged.
                    for (int i = levelBefore; i < levelAfter; ++i)
                    {
                        LevelParameter.Element masterLevelParameter = MasterLevelParameter.Get(sequence, i + 1);
                        // Unlike the material version, zero and negative table values are added as
                        // they are, while a missing entry adds 1. Example: levels 2 to 4 with
                        // entries 100 at level 3 and none at level 4 gives 101.
                        sc += masterLevelParameter == null ? 1 : masterLevelParameter.value;
                    }
                }
                return sc;
            }

            /// <summary>
            /// 指定したレベルまでキャラのアクティブスキルをレベルupできるか？
            /// </summary>
            /// <param name="activeSkillLevel">変更するアクティブスキルのLV.</param>
            public ErrorCode CanEnhanceActiveSkill(int activeSkillLevel)
            {
                // The target must be strictly above the current level; asking for the same or a
                // lower level is rejected before any master lookup.
                if ((activeSkillLevel <= this.activeSkillLevel))
                {
                    return ErrorCode.InvalidOperation;
                }

                // Upper bound comes from the exchange master; a target exactly equal to the
                // maximum is allowed.
                if (activeSkillLevel > MasterExchange.GetCharacterActiveSkillLevelMax())
                {
                    return ErrorCode.ExceedLimit;
                }

                // Computed from the current level, so it covers every level step between current
                // and target.
                Dictionary<int, int> materials = GetRequiredMaterialToEnhanceActiveSkill(activeSkillLevel);

                foreach (KeyValuePair<int, int> iter in materials)
                {
                    // Every required entry must be held in at least the needed quantity; the first
                    // shortfall ends the check. Requires player_ to be attached.
                    if (!player_.materialCollection_.Contains(iter.Key, iter.Value))
                    {
                        return ErrorCode.MaterialShortage;
                    }
                }

                // Reached only when the target is in range and all materials are on hand.
                return ErrorCode.Ok;
            }

            /// <summary>
            /// 指定したレベルまでキャラのアクティブスキルをレベルupする。
            /// </summary>
            /// <param name="activeSkillLevel">変更するアクティブスキルのLV.</param>
            public void EnhanceActiveSkill(int activeSkillLevel)
            {
                // Validation is repeated here so callers cannot skip the range and stock checks;
                // any non-Ok code becomes an exception and nothing is changed.
                ErrorCode errorCode = CanEnhanceActiveSkill(activeSkillLevel);

                if (errorCode != ErrorCode.Ok)
                {
                    throw new NoranecoException(string.Format("Cannot enhance character active skill: id={0}, errorCode={1}.", id, errorCode));
                }

                // Must be computed before SetActiveSkillLevel below, because the sum starts from
                // this.activeSkillLevel and would come out empty once the level is raised.
                Dictionary<int, int> materials = GetRequiredMaterialToEnhanceActiveSkill(activeSkillLevel);

                foreach (KeyValuePair<int, int> iter in materials)
                {
                    // Consumption follows a successful CanEnhanceActiveSkill check on the same
                    // amounts, so MaterialCollection.Consume should find enough of each item.
                    player_.materialCollection_.Consume(iter.Key, iter.Value);
                }

                // The local level is raised before the server request is queued, so the client
                // shows the new level right away.
                SetActiveSkillLevel(activeSkillLevel);

                PlayerCharacterEnhanceActiveSkill command = new PlayerCharacterEnhanceActiveSkill();
                command.request.characterId = id;
                command.request.activeSkillLevel = activeSkillLevel;

                // The command is only added to the communication engine here; when it is sent is
                // up to that engine.
                CommunicationEngine.GetInstance().AddCommand(command);
            }

            /// <summary>
            /// 指定したレベルまでキャラのアクティブスキルをレベルupするのに必要な素材一覧を取得する。
            /// </summary>
            /// <param name="activeSkillLevel">変更するアクティブスキルのLV.</param>
            public Dictionary<int, int> GetRequiredMaterialToEnhanceActiveSkill(int activeSkillLevel)
            {
                // Active skill growth uses one item type, named by the character's enhancement
                // master.
                int masterItemID = masterEnhancement.activeSkillMasterItemId;

                int requiredValue = 0;
                // Sums the exchange value for each level reached. Example: current level 2, target
                // 4 adds the values for levels 3 and 4.
                for (int iter = this.activeSkillLevel; iter < activeSkillLevel; iter++)
                {
                    requiredValue += MasterExchange.GetMaxToValueByTypeAndFromValue(Exchange.Type.CharacterActiveSkillLevelToRequiredExp, iter + 1);
                }

                // Always a single entry; when the target is at or below the current level the
                // count is 0, a case CanEnhanceActiveSkill rejects before this is used.
                Dictionary<int, int> result = new Dictionary<int, int>()
                {
                    { masterItemID, requiredValue }
                };
                return result;
            }


            /// <summary>
            /// 指定したレベルまでキャラのパッシブスキルをレベルupできるか？
            /// </summary>
            /// <param name="passiveSkillLevel">変更するパッシブスキルのLV.</param>
            public ErrorCode CanEnhancePassiveSkill(int passiveSkillLevel)
            {
                // Passive skill checks mirror the active skill ones: the target must be above the
                // current passive level.
                if ((passiveSkillLevel <= this.passiveSkillLevel))
                {
                    return ErrorCode.InvalidOperation;
                }

                // Cap for passive skills comes from its own exchange lookup, separate from the
                // active skill cap.
                if (passiveSkillLevel > MasterExchange.GetCharacterPassiveSkillLevelMax())
                {
                    return ErrorCode.ExceedLimit;
                }

                Dictionary<int, int> materials = GetRequiredMaterialToEnhancePassiveSkill(passiveSkillLevel);

                foreach (KeyValuePair<int, int> iter in materials)
                {
                    // Requires each computed material in the player's stock, as for active skills.
                    if (!player_.materialCollection_.Contains(iter.Key, iter.Value))
                    {
                        return ErrorCode.MaterialShortage;
                    }
                }

                return ErrorCode.Ok;
            }
            /// <summary>
            /// 指定したレベルまでキャラのパッシブスキルをレベルupする。
            /// </summary>
            /// <param name="passiveSkillLevel">変更するパッシブスキルのLV.</param>
            public void EnhancePassiveSkill(int passiveSkillLevel)
            {
                // Throws on any non-Ok code before touching materials or level.
                ErrorCode errorCode = CanEnhancePassiveSkill(passiveSkillLevel);

                if (errorCode != ErrorCode.Ok)
                {
                    throw new NoranecoException(string.Format("Cannot enhance character passive skill: id={0}, errorCode={1}.", id, errorCode));
                }

                // Read before SetPassiveSkillLevel so the cost still starts from the old level.
                Dictionary<int, int> materials = GetRequiredMaterialToEnhancePassiveSkill(passiveSkillLevel);

                foreach (KeyValuePair<int, int> iter in materials)
                {
                    player_.materialCollection_.Consume(iter.Key, iter.Value);
                }

                // Local passive level changes first; the request queued below tells the server the
                // same target level.
                SetPassiveSkillLevel(passiveSkillLevel);

                PlayerCharacterEnhancePassiveSkill command = new PlayerCharacterEnhancePassiveSkill();
                command.request.characterId = id;
                command.request.passiveSkillLevel = passiveSkillLevel;

                CommunicationEngine.GetInstance().AddCommand(command);
            }

            /// <summary>
            /// 指定したレベルまでキャラのパッシブスキルをレベルupするのに必要な素材一覧を取得する。
            /// </summary>
            /// <param name="passiveSkillLevel">変更するパッシブスキルのLV.</param>
            public Dictionary<int, int> GetRequiredMaterialToEnhancePassiveSkill(int passiveSkillLevel)
            {
                // Passive skill growth consumes the enhancement master's passive skill item.
                int masterItemID = masterEnhancement.passiveSkillMasterItemId;

                int requiredValue = 0;
                for (int iter = this.passiveSkillLevel; iter < passiveSkillLevel; iter++)
                {
                    // Uses the passive-skill exchange type; each step adds the value for the level
                    // reached, iter + 1.
                    requiredValue += MasterExchange.GetMaxToValueByTypeAndFromValue(Exchange.Type.CharacterPassiveSkillLevelToRequiredExp, iter + 1);
                }

                Dictionary<int, int> result = new Dictionary<int, int>()
                {
                    { masterItemID, requiredValue }
                };
                return result;
            }

            /// <summary>
            /// キャラを更に育てられるか?
            /// </summary>
            public ErrorCode CanAwake(CharacterParameter parameter, int masterItemId)
            {
                // Each parameter can be awakened once: a non-zero unlocked flag for the chosen
                // parameter means it is already done, giving ExceedLimit.
                switch (parameter)
                {
                    case CharacterParameter.Attack:
                        if (attackAwakeningUnlocked != 0)
                        {
                            return ErrorCode.ExceedLimit;
                        }
                        break;
                    case CharacterParameter.Defense:
                        if (defenseAwakeningUnlocked != 0)
                        {
                            return ErrorCode.ExceedLimit;
                        }
                        break;
                    case CharacterParameter.Critical:
                        if (criticalAwakeningUnlocked != 0)
                        {
                            return ErrorCode.ExceedLimit;
                        }
                        break;
                    case CharacterParameter.Hp:
                        if (hpAwakeningUnlocked != 0)
                        {
                            return ErrorCode.ExceedLimit;
                        }
                        break;
                    case CharacterParameter.SpCharge:
                        if (spChargeAwakeningUnlocked != 0)
                        {
                            return ErrorCode.ExceedLimit;
                        }
                        break;
                    default:
                        // Any CharacterParameter value other than the five handled here is
                        // refused.
                        return ErrorCode.InvalidParameter;
                }

                // The awakening master list maps item ids to counts; the caller chooses one of
                // these items through masterItemId and only that entry is checked.
                Dictionary<int, int> materials = masterEnhancement.GetRequiredMaterialToAwake();

                foreach (KeyValuePair<int, int> iter in materials)
                {
                    // Dictionary keys are unique, so at most one entry matches and the loop
                    // returns on it.
                    if (iter.Key == masterItemId)
                    {
                        if (!player_.materialCollection_.Contains(iter.Key, iter.Value))
                        {
                            return ErrorCode.MaterialShortage;
                        }
                        return ErrorCode.Ok;
                    }
                }

                // The chosen item is not in the awakening list for this character.
                return ErrorCode.InvalidParameter;
            }
            /// <summary>
            /// キャラを更に育てる。
            /// </summary>
            public void Awake(CharacterParameter parameter, int masterItemId)
            {
                // Validates parameter, one-time flag, item choice and stock; throws before
                // changing anything on failure.
                ErrorCode errorCode = CanAwake(parameter, masterItemId);

                if (errorCode != ErrorCode.Ok)
                {
                    throw new NoranecoException(string.Format("Cannot Awake Character: characterParameter={0}, masterItemId={1}, errorCode={2}", parameter, masterItemId, errorCode));
                }
                // Read again from the master; only the entry for the chosen item is consumed,
                // other alternatives stay untouched.
                var materials = masterEnhancement.GetRequiredMaterialToAwake();

                foreach (var iter in materials)
                {
                    if (iter.Key == masterItemId)
                    {
                        player_.materialCollection_.Consume(iter.Key, iter.Value);
                        break;
                    }
                }

                // Setting the flag to 1 makes a later CanAwake for this parameter return
                // ExceedLimit; CanAwake has already rejected any parameter not listed here.
                switch (parameter)
                {
                    case CharacterParameter.Attack:
                        SetAttackAwakeningUnlocked(1);
                        break;
                    case CharacterParameter.Defense:
                        SetDefenseAwakeningUnlocked(1);
                        break;
                    case CharacterParameter.Critical:
                        SetCriticalAwakeningUnlocked(1);
                        break;
                    case CharacterParameter.Hp:
                        SetHpAwakeningUnlocked(1);
                        break;
                    case CharacterParameter.SpCharge:
                        SetSpChargeAwakeningUnlocked(1);
                        break;
                }

                // The request carries the parameter as its integer value together with the item
                // the player chose.
                PlayerCharacterLimitBreak command = new PlayerCharacterLimitBreak();
                command.request.characterId = id;
                command.request.characterParameter = (int)parameter;
                command.request.masterItemId = masterItemId;

                CommunicationEngine.GetInstance().AddCommand(command);
            }

            /// <summary>
            /// 指定武器を装備できるか？
            /// </summary>
            public ErrorCode CanEquip(IWeapon weapon)
            {
                // The weapon's master category has to equal the weapon category in this
                // character's master data.
                if (weapon.masterWeapon.category != masterObject.weaponCategory)
                {
                    return ErrorCode.WeaponCategory;
                }

                // Only weapons whose master part is Whole may be equipped.
                if (weapon.masterWeapon.part != Jalsato.Service.Noraneco.Master.Weapon.Part.Whole)
                {
                    return ErrorCode.WeaponPart;
                }

                // Ownership is checked last, against the player's weapon collection.
                if (!player_.weaponCollection_.Contains(weapon))
                {
                    return ErrorCode.NotOwn;
                }

                return ErrorCode.Ok;
            }

            /// <summary>
            /// 指定武器を装備する。
            /// </summary>
            public void Equip(IWeapon weapon)
            {
                // The swap below needs MyWeapon members such as characterId and owner, so the
                // interface argument is cast first.
                MyWeapon my = weapon as MyWeapon;

                ErrorCode errorCode = CanEquip(weapon);

                if (errorCode != ErrorCode.Ok)
                {
                    throw new NoranecoException(string.Format("cannot equip weapon: {0},{1},{2}.", id, my.id, errorCode));
                }
                // The weapon this character has now; it is either unequipped or handed over to the
                // new weapon's current holder.
                MyWeapon mywp = this.weapon_;
                // characterId 0 means the new weapon is not held by anyone, so this character's
                // old weapon simply becomes unequipped.
                if( my.characterId == 0 ){
                    mywp.SetCharacterId(0);
                }else{
                    // Otherwise the two characters trade: the old weapon moves to the other
                    // character and that character's weaponId is pointed at it. This reads
                    // my.characterId before it is overwritten two lines below.
                    mywp.SetCharacterId(my.characterId);
                    my.owner.weaponId = mywp.id;    // 他キャラと入れ替える
                }
                // The new weapon is tied to this character only after the previous holder has been
                // handled.
                my.SetCharacterId(this.id);
                weaponId = my.id;

                // The request names only this character and the new weapon id.
                PlayerCharacterEquip command = new PlayerCharacterEquip();

                command.request.characterId = id;
                command.request.weaponId = my.id;

                CommunicationEngine.GetInstance().AddCommand(command);
            }
        }

        /// <summary>
        /// キャラクターコレクション。
        /// </summary>
        private class CharacterCollection : GameData.GameDataCollectionBase<CharacterCollection, int, MyCharacter, IMyCharacter >, ICharacterCollection
        {
            /// <summary>
            /// Back-reference handed down to every character by AttachPlayer and to new characters
            /// on append.
            /// </summary>
            Player player_;

            public CharacterCollection()
            {
            }

            /// <summary>
            /// Only characters already in the collection receive the player here; characters
            /// appended later get whatever player_ holds at the moment they are appended.
            /// </summary>
            public void AttachPlayer(Player player)
            {
                player_ = player;

                foreach (MyCharacter ch in collection.Values)
                {
                    ch.AttachPlayer(player);
                }
            }

            /// <summary>
            /// マスターキャラIDでキャラを単体追加する。
            /// </summary>
            /// <param name="id">キャラの識別子.</param>
            /// <param name="masterObjectId">マスターキャラの識別子.</param>
            public void AppendByMasterObjectId(int id, int masterObjectId, int weaponId)
            {
                // Duplicate character ids are refused with an exception instead of being
                // overwritten.
                if (collection.ContainsKey(id))
                {
                    throw new NoranecoException("Player already has the Character by id=" + id);
                }

                MyCharacter newValue = new MyCharacter();
                newValue.Init(id, masterObjectId, weaponId);
                newValue.AttachPlayer(player_);
                // Stored under the key the new character reports after Init.
                collection.Add(newValue.GetKey(), newValue);
            }
        }
        /// <summary>
        /// キャラデッキ。
        /// </summary>
        private class CharacterDeck : GameDataCollectionElementBase, ICharacterDeck
        {
            /// <summary>
            /// Set by AttachPlayer; needed by every method that resolves ids to characters or reads
            /// the player's rank.
            /// </summary>
            Player player_;

            /// <summary>
            /// Slot 0 always holds the deck's default character: it can't be emptied, and that
            /// character can't be moved into an empty slot.
            /// </summary>
            public const int DEFAULT_CHARACTER_INDEX = 0;   //!< デフォルトのキャラクター位置。
            /// <summary>
            /// A slot holding 0 is empty, and cost and lookups skip it.
            /// </summary>
            public const int EMPTY_CHARACTER_ID = 0;        //!< キャラなしを表すキャラクター識別子。

            /// <summary>
            /// One entry per deck slot, each a character id or EMPTY_CHARACTER_ID; the list length
            /// fixes the number of slots.
            /// </summary>
            List<int> characterIds; //!< インデックス位置とキャラクターの対応を保持。

            public CharacterDeck()
            {
            }

            public int id
            {
                get;
                private set;
            }

            /// <summary>
            /// インデックスが有効値かどうかを判定。
            /// </summary>
            private bool IsValidIndex(int index)
            {
                // Valid slots run from 0 to characterIds.Count - 1; SetCharacter also uses this to
                // tell whether a search found the character (-1 fails).
                return (0 <= index && index < characterIds.Count); 
            }

            /// <summary>
            /// インデックス位置のキャラクターを取得。
            /// </summary>
            public IMyCharacter GetCharacter(int index)
            {
                if (!IsValidIndex(index))
                {
                    throw new NoranecoException(string.Format("Invalid index: {0}.", index));
                }

                // Resolves the slot's stored id through the player's character collection; for an
                // empty slot the lookup id is 0.
                return player_.characterCollection_.TryGet(characterIds[index]);
            }

            /// <summary>
            /// 編成数を取得。
            /// </summary>
            public int Count()
            {
                // Counts slots, empty ones included, not the number of assigned characters.
                return characterIds.Count;
            }

            /// <summary>
            /// 指定キャラがデッキ編成されているかどうかを判定。
            /// </summary>
            public bool Contains(ICharacter character)
            {
                // Characters that are not the player's own never count as in the deck, even if
                // their id matches a slot.
                return (character.IsMy() && characterIds.Contains(character.id));
            }

            public void LoadData(JsonData data)
            {
                id = Utils.TryGetInt(data, "id");
                // Slot ids are read straight from the decoded JSON; DEFAULT_CHARACTER_INDEX is
                // passed as the third argument of TryGetList.
                characterIds = Utils.TryGetList<int>(data, "characterIds", DEFAULT_CHARACTER_INDEX);
            }

            /// <summary>
            /// 管理キーを取得。
            /// </summary>
            public int GetKey()
            {
                return id;
            }

            public void AttachPlayer(Player player)
            {
                player_ = player;
            }

            /// <summary>
            /// インデックス位置へキャラをアサイン可能かどうかを判定。
            /// </summary>
            /// <param name="character">未アサインを表す場合null.</param>
            public ErrorCode CanSetCharacter(int index, ICharacter character)
            {
                // Checks run in order: slot range, clearing rules, default-character rule,
                // ownership, then cost.
                if (!IsValidIndex(index))
                {
                    return ErrorCode.OutOfRange;
                }

                if (character == null)
                {
                    // デフォルト位置のキャラを外すのは禁止。
                    if (index == DEFAULT_CHARACTER_INDEX)
                    {
                        // Clearing slot 0 would leave the deck without its default character.
                        return ErrorCode.InvalidOperation;
                    }
                }
                else
                {
                    // デフォルトキャラを他の編成にアサインするのは禁止。
                    if ((character.id == characterIds[DEFAULT_CHARACTER_INDEX])
                        && (index != DEFAULT_CHARACTER_INDEX)
                        && (characterIds[index] == EMPTY_CHARACTER_ID)
                    )
                    {
                        return ErrorCode.InvalidOperation;
                    }
                    // 自キャラかどうか。
                    if ((!character.IsMy()) || (!player_.characterCollection.Contains(character.my)))
                    {
                        return ErrorCode.NotOwn;
                    }
                }

                // コストを超えていないか？
                if ((character != null) && (EstimateCost(index, character) > GetCapacity()))
                {
                    return ErrorCode.CostOverrun;
                }

                return ErrorCode.Ok;
            }

            /// <summary>
            /// 現在の編成コストの許容量を取得。
            /// </summary>
            /// <returns></returns>
            public int GetCapacity()
            {
                // Capacity follows the player's current rank; a rank change changes which
                // assignments pass.
                return GetCapacityAtPlayerRank(player_.rank);
            }

            /// <summary>
            /// playerRankにおけるキャラクター編成コストの許容量を取得。
            /// </summary>
            /// <returns></returns>
            public int GetCapacityAtPlayerRank(int playerRank)
            {
                // Ranks below 1 are treated as rank 1 so the exchange lookup always gets a
                // positive source value.
                if (playerRank < 1)
                {
                    playerRank = 1;
                }

                // Looks up the exchange element for this rank; without one the capacity is 0, so
                // any assignment costing more than 0 fails.
                Exchange.Element element = MasterExchange.GetMaxByTypeAndFromValue(Exchange.Type.PlayerRankToBattleDeckCost, playerRank);

                return element == null ? 0 : element.toValue;
            }

            /// <summary>
            /// 現在の編成コストを取得。
            /// </summary>
            public int GetCost()
            {
                // Sum of master costs for every occupied slot.
                int cost = 0;
                for (int i = 0; i < characterIds.Count; ++i)
                {
                    if (characterIds[i] != EMPTY_CHARACTER_ID)
                    {
                        cost += GetCharacter(i).masterObject.cost;
                    }
                }
                return cost;
            }

            /// <summary>
            /// Deck cost after putting character into slot index. When the character is already in
            /// the deck, SetCharacter only swaps slots, so the current total is returned unchanged.
            /// Otherwise the slot's occupant is subtracted and the new character added. Example:
            /// slots A(5), B(3), empty; placing C(4) at index 1 gives 8 - 3 + 4 = 9.
            /// </summary>
            private int EstimateCost(int index, ICharacter character)
            {
                int cost = 0;

                // 現在の編成内にあるキャラか？
                bool isIncluded = false;
                for (int i = 0; i < characterIds.Count; ++i)
                {
                    if (characterIds[i] != EMPTY_CHARACTER_ID)
                    {
	                    // Current total of occupied slots, built in the same pass that looks for
	                    // the character.
	                    cost += GetCharacter(i).masterObject.cost;

	                    if ((character != null) && (characterIds[i] == character.id))
	                    {
	                        isIncluded = true;
	                    }
                    }
                }

                // Only a character from outside the deck changes the total.
                if (!isIncluded)
                {
                    // 新しいものを足して古いものを削る。
                    if (characterIds[index] != EMPTY_CHARACTER_ID)
                    {
                        cost -= GetCharacter(index).masterObject.cost;
                    }
                    if (character != null)
                    {
                        cost += character.masterObject.cost;
                    }
                }

                return cost;
            }

            /// <summary>
            /// インデックス指定位置にキャラをアサイン。
            /// </summary>
            /// <param name="index"></param>
            /// <param name="character">未アサインを表す場合null.</param>
            public void SetCharacter(int index, ICharacter character)
            {
                // Invalid requests throw here, so every path below works on a checked index and
                // character.
                ErrorCode errorCode = CanSetCharacter(index, character);
                if (errorCode != ErrorCode.Ok)
                {
                    throw new NoranecoException(string.Format("Cannot set character: {0},{1}.", index, errorCode));
                }

                // Clearing a slot stores EMPTY_CHARACTER_ID.
                int id = (character == null) ? EMPTY_CHARACTER_ID : character.id;

                // Assigning a slot its current value returns early, so no request is queued.
                if (characterIds[index] == id)
                {
                    // 入れ替えない。
                    return;
                }

                if (character != null)
                {
                    // 指定のキャラが現行デッキに含まれているか探す。
                    int hitIndex = -1;
                    // Finds the slot that already holds this character, if any.
                    for (int i = 0; i < characterIds.Count; ++i)
                    {
                        if (characterIds[i] == id)
                        {
                            hitIndex = i;
                            break;
                        }
                    }

                    // If found, the character's old slot receives the target slot's previous
                    // occupant (possibly empty), so a character never sits in two slots.
                    if (IsValidIndex(hitIndex))
                    {
                        // なければ省いてよくて、あれば入れ替え。
                        characterIds[hitIndex] = characterIds[index];
                    }
                }

                // Written after the swap so the swap reads the old occupant of index.
                characterIds[index] = id;

                // The request names the deck, slot and new id; the swapped slot is not part of it.
                PlayerCharacterDeckSet command = new PlayerCharacterDeckSet();
                command.request.deckId = this.id;
                command.request.index = index;
                command.request.characterId = id;

                CommunicationEngine.GetInstance().AddCommand(command);
            }
        }
        /// <summary>
        /// キャラデッキコレクション。
        /// </summary>
        private class CharacterDeckCollection : GameDataCollectionBase<CharacterDeckCollection, int, CharacterDeck, ICharacterDeck>, ICharacterDeckCollection
        {
            /// <summary>
            /// Set by SwitchCurrentDeck and cleared by CommitChangeDeck, so several switches send
            /// one request at most.
            /// </summary>
            bool isChanged = false;

            public CharacterDeckCollection()
            {
            }

            /// <summary>
            /// キャラデッキ一覧。
            /// </summary>
            public CharacterDeck[] decks
            {
                get;
                private set;
            }

            /// <summary>
            /// デッキの現在の位置。
            /// </summary>
            public int index
            {
                get;
                private set;
            }

            /// <summary>
            /// デコードデータから情報設定。
            /// </summary>
            public override void LoadData(JsonData data)
            {
                base.LoadData(data);

                // decks is rebuilt on every load in the collection's enumeration order; deck
                // indexes used by GetDeck and SwitchCurrentDeck refer to this order.
                decks = new CharacterDeck[collection.Count];

                int iter = 0;
                foreach (CharacterDeck deck in collection.Values)
                {
                    decks[iter++] = deck;
                }
            }

            /// <summary>
            /// Playerへ参照をセットし、子要素へも参照をセットする。
            /// </summary>
            public void AttachPlayer(Player player, int usingDeckId)
            {
                // Uses decks, so LoadData has to run before AttachPlayer.
                foreach (CharacterDeck deck in decks)
                {
                    deck.AttachPlayer(player);
                }

                // Falls back to the first deck when no deck has usingDeckId.
                index = 0;
                for (int iter = 0; iter < decks.Length; ++iter)
                {
                    if (decks[iter].id == usingDeckId)
                    {
                        index = iter;
                        break;
                    }
                }
            }

            /// <summary>
            /// 現在選択されているキャラクターデッキを取得。
            /// </summary>
            public ICharacterDeck GetCurrentDeck()
            {
                // index is set by AttachPlayer or SwitchCurrentDeck.
                return decks[index];
            }

            /// <summary>
            /// 対象デッキを取得。
            /// </summary>
            /// <param name="index"></param>
            public ICharacterDeck GetDeck(int index)
            {
                // Out-of-range indexes throw here, while SwitchCurrentDeck reports the same case
                // as an error code.
                if ((index < 0) || (decks.Length <= index))
                {
                    throw new NoranecoException(string.Format("deck index exceed limit. {0}", index));
                }

                return decks[index];
            }

            /// <summary>
            /// 現在選択するデッキを切り替える。
            /// </summary>
            /// <param name="index">切り替えるデッキの選択インデックス.</param>
            public ErrorCode SwitchCurrentDeck(int index)
            {
                // An out-of-range index is logged and leaves the current selection and isChanged
                // as they were.
                if ((index < 0) || (decks.Length <= index))
                {
                    Debug.LogError("deck index exceed limit. {0}", index);
                    return ErrorCode.ExceedLimit;
                }
                else
                {
                    // Marks a change even when the same index is selected again, so the next
                    // commit still sends a request.
                    this.index = index;
                    isChanged = true;
                    return ErrorCode.Ok;
                }
            }

            /// <summary>
            /// デッキ選択を確定。
            /// </summary>
            public void CommitChangeDeck()
            {
                // Sends the id of the deck selected at commit time; without a pending switch
                // nothing is queued.
                if (isChanged)
                {
                    PlayerCharacterDeckSwitch command = new PlayerCharacterDeckSwitch();
                    command.request.deckId = decks[index].id;
                    CommunicationEngine.GetInstance().AddCommand(command);
                    isChanged = false;
                }
            }
        }
        /// <summary>
        /// フレンド、ヘルパーに関する人数情報
        /// </summary>
        public class FriendCount
        {
            public int friends;         //!< フレンド人数 
            public int requests;        //!< フレンド申請人数
            public int approvals;       //!< フレンド許可人数
            public int helperHcBonus;   //!< ヘルパー支援HCボーナス数
        };
        /// <summary>
        /// アイテム個体。
        /// </summary>
        private class Item : GameData.GameDataCollectionElementBase, IItem
        {
            public Item()
            {
            }

            /// <summary>
            /// ライブラリアイテムの識別子。
            /// </summary>
            public int masterItemId
            {
                get;
                private set;
            }

            /// <summary>
            /// ライブラリアイテム。
            /// </summary>
            public Master.Item.Element masterItem
            {
                get;
                private set;
            }

            /// <summary>
            /// 個数。
            /// </summary>
            public int quantity
            {
                get;
                private set;
            }

            /// <summary>
            /// 情報をセットする。
            /// </summary>
            public void LoadData(JsonData data)
            {
                // Reads both fields and runs the same setup as Init, including the master lookup.
                Init(Utils.TryGetInt(data, "masterItemId"), Utils.TryGetInt(data, "quantity"));
            }

            /// <summary>
            /// 情報をセットする。
            /// </summary>
            /// <param name="masterItemId">ライブラリアイテムの識別子.</param>
            /// <param name="quantity">個数.</param>
            public void Init(int masterItemId, int quantity)
            {
                this.masterItemId = masterItemId;
                // An unknown id leaves masterItem null after a warning; the item is still stored
                // with its id and quantity.
                this.masterItem = TryGetMasterItem(masterItemId);
                this.quantity = quantity;
            }

            private Jalsato.Service.Noraneco.Master.Item.Element TryGetMasterItem(int masterItemId)
            {
                Jalsato.Service.Noraneco.Master.Item.Element result = Jalsato.Service.Noraneco.Master.Item.Get(masterItemId);

                if (result == null)
                {
                    Debug.LogWarning("Not found MasterItem by id={0}", masterItemId);
                }
                return result;
            }

            /// <summary>
            /// 管理キーを取得する。
            /// </summary>
            public int GetKey()
            {
                // Keyed by master item id, so the collection holds one Item per master item.
                return masterItemId;
            }

            /// <summary>
            /// アイテム所持数の増減。
            /// </summary>
            /// <param name="gain">所持数を増加させる値。</param>
            public int AddQuantity(int gain)
            {
                // Returns the change actually applied after capping at item_quantity_max, read
                // with a default of 0. Example: quantity 95, max 99, gain 10 gives 99 and returns
                // 4. The cap also applies to a zero or negative gain, and there is no lower bound.
                int beforeCount = this.quantity;

                quantity += gain;

                int quantityMax = MasterParameter.GetValue<int>("item_quantity_max", 0);
                if (quantity > quantityMax)
                {
                    quantity = quantityMax;
                }

                return (quantity - beforeCount);
            }

            /// <summary>
            /// アイテム消費。
            /// </summary>
            /// <param name="quantity"></param>
            public void Consume(int quantity)
            {
                // No bounds check here; ItemCollection.Consume never asks for more than the held
                // quantity.
                this.quantity -= quantity;
            }
        }
        /// <summary>
        /// アイテムコレクション。
        /// </summary>
        private class ItemCollection : GameDataCollectionBase<ItemCollection, int, Item, IItem>, IItemCollection
        {
            public ItemCollection()
            {
            }

            /// <summary>
            /// 指定個数のアイテムを追加する。
            /// </summary>
            /// <param name="masterItemId">アイテムの識別子.</param>
            /// <param name="quantity">個数.</param>
            public int Append(int masterItemId, int quantity)
            {
                // Unknown master ids log an error and return 0 without creating an entry.
                Jalsato.Service.Noraneco.Master.Item.Element masterItem = Jalsato.Service.Noraneco.Master.Item.Get(masterItemId);

                if (masterItem == null)
                {
                    Debug.LogError("MasterItem is not found: " + masterItemId);
                    return 0;
                }

                var item = TryGet(masterItem.id);

                // 若のアイテムの情報が付与されていない場合は追加する
                if (item == null)
                {
                    // A new entry starts at zero so AddQuantity below applies the cap and reports
                    // the real gain.
                    item = new Item();
                    item.Init(masterItem.id, 0);
                    collection.Add(item.GetKey(), item);
                }

                // Returns how many were actually added, which can be less than requested once the
                // cap is reached.
                return item.AddQuantity(quantity);
            }

            /// <summary>
            /// 指定数が消費可能かどうか。
            /// </summary>
            /// <param name="masterItemId">アイテムの識別子.</param>
            /// <param name="quantity">個数.</param>
            public bool CanConsume(int masterItemId, int quantity)
            {
                // Dry run: succeeds when the full amount is held. A zero or negative quantity hits
                // the invalid-input branch, which returns 0, so the comparison is true.
                return Consume(masterItemId, quantity, false) >= quantity;
            }

            /// <summary>
            /// 指定数を消費する。
            /// </summary>
            /// <param name="masterItemId">アイテムの識別子.</param>
            /// <param name="quantity">個数.</param>
            public int Consume(int masterItemId, int quantity)
            {
                return Consume(masterItemId, quantity, true);
            }

            /// <summary>
            /// Shared by CanConsume and Consume; with doConsume false it only reports the amount
            /// that would be taken.
            /// </summary>
            private int Consume(int masterItemId, int quantity, bool doConsume)
            {
                // Non-positive ids or quantities log an error and count as nothing consumed.
                if ((masterItemId <= 0) || (quantity <= 0))
                {
                    Debug.LogError("consume items invalid: {0},{1}", masterItemId, quantity);
                    return 0;
                }

                Item item = TryGet(masterItemId);

                if (item == null)
                {
                    return 0;
                }

                // 足りない時はあるだけチャージ。
                int consume = ((item.quantity > quantity) ? quantity : item.quantity);

                if (doConsume)
                {
                    item.Consume(consume);
                }

                return consume;
            }
        }

        /// <summary>
        /// 素材。
        /// </summary>
        [System.Serializable]
        private class Material : GameData.GameDataCollectionElementBase, IMaterial
        {
            public Material()
            {
            }

            /// <summary>
            /// ライブラリのアイテムID。
            /// </summary>
            public int masterItemId
            {
                get;
                private set;
            }

            /// <summary>
            /// ライブラリのアイテム。
            /// </summary>
            public Master.Item.Element masterItem
            {
                get;
                private set;
            }

            /// <summary>
            /// 所持個数。
            /// </summary>
            public int quantity
            {
                get;
                private set;
            }

            /// <summary>
            /// 情報をセットする。
            /// </summary>
            public void LoadData(JsonData data)
            {
                masterItemId = Utils.TryGetInt(data, "masterItemId");
                quantity = Utils.TryGetInt(data, "quantity");
                // The master lookup runs after the id is read; an unknown id only logs a warning.
                masterItem = TryGetMasterItem(masterItemId);
            }

            public int GetKey()
            {
                return masterItemId;
            }

            /// <summary>
            /// 消費。
            /// </summary>
            /// <param name="quantity"></param>
            public void Consume(int quantity)
            {
                // Unlike Item.Consume, a shortfall throws and leaves the quantity unchanged.
                if (this.quantity < quantity)
                {
                    throw new NoranecoException(string.Format("Consumed material insufficient: masterItemId={0}, owned={1}, consumed={2}", masterItemId, this.quantity, quantity));
                }

                this.quantity -= quantity;
            }

            /// <summary>
            /// 情報をセットする。
            /// </summary>
            /// <param name="masterItemId">ライブラリのアイテムID.</param>
            /// <param name="quantity">所持個数.</param>
            public void Init(int masterItemId, int quantity)
            {
                this.masterItemId = masterItemId;
                this.quantity = quantity;
                this.masterItem = TryGetMasterItem(masterItemId);
            }

            private Jalsato.Service.Noraneco.Master.Item.Element TryGetMasterItem(int masterItemId)
            {
                Jalsato.Service.Noraneco.Master.Item.Element result = Jalsato.Service.Noraneco.Master.Item.Get(masterItemId);

                if (result == null)
                {
                    Debug.LogWarning("Not found MasterItem by id={0}", masterItemId);
                }
                return result;
            }

            /// <summary>
            /// 個数を増減させる。
            /// </summary>
            /// <param name="gain">増減させるアイテム個数。</param>
            public int AddQuantity(int gain)
            {
                int beforeCount = this.quantity;

                quantity += gain;

                // Same capping as items but with material_quantity_max, default 0 when the
                // parameter is absent; returns the change actually applied.
                int quantityMax = MasterParameter.GetValue<int>("material_quantity_max", 0);
                if (quantity > quantityMax)
                {
                    quantity = quantityMax;
                }

                return (quantity - beforeCount);
            }
        }

        /// <summary>
        /// 素材コレクション。
        /// </summary>
        [System.Serializable]
        private class MaterialCollection : GameDataCollectionBase<MaterialCollection, int, Material, IMaterial>, IMaterialCollection
        {
            public MaterialCollection()
            {
            }

            /// <summary>
            /// 指定アイテムを取得。なければ裏で素材を増やしつつ返す。
            /// </summary>
            /// <param name="masterItemId">アイテムの識別子.</param>
            public IMaterial TryGetByMasterItemId(int masterItemId)
            {
                // Missing materials are created with zero quantity so callers get an entry to
                // display.
                Material material = TryGet(masterItemId);

                if (material == null)
                {
                    // For an unknown master item Append adds nothing, so the second lookup does
                    // not find a new entry.
                    Append(masterItemId, 0);
                    material = TryGet(masterItemId);
                }

                return material;
            }

            /// <summary>
            /// Contains the specified masterItemId and quantity.
            /// </summary>
            /// <param name="masterItemId">Master item identifier.</param>
            /// <param name="quantity">Quantity.</param>
            public bool Contains(int masterItemId, int quantity)
            {
                Material material = TryGet(masterItemId);

                // A missing material counts as 0 held, so a required quantity of 0 or less is
                // always met.
                var count = material == null ? 0 : material.quantity;
                return (count >= quantity);
            }

            /// <summary>
            /// 消費。
            /// </summary>
            /// <param name="masterItemId"></param>
            /// <param name="quantity"></param>
            public void Consume(int masterItemId, int quantity)
            {
                // Throws when the material is missing, and Material.Consume throws when it is
                // short; the character growth paths check Contains first.
                Material material = TryGet(masterItemId);

                if (material == null)
                {
                    throw new NoranecoException(string.Format("Consumed material not found: masterItemId={0}, quantity={1}", masterItemId, quantity));
                }

                material.Consume(quantity);
            }

            /// <summary>
            /// 素材を追加する。
            /// </summary>
            /// <param name="masterItemId">ライブラリのアイテムID.</param>
            /// <param name="quantity">個数.</param>
            public int Append(int masterItemId, int quantity)
            {
                // Unknown master items log an error and return 0 without creating an entry.
                var item = Jalsato.Service.Noraneco.Master.Item.Get(masterItemId);

                if (item == null)
                {
                    Debug.LogError("MasterItem is not found: " + masterItemId);
                    return 0;
                }

                Material material = TryGet(item.id);

                // 若の素材の情報が付与されていない場合は追加する
                if (material == null)
                {
                    // Created at zero and then raised through AddQuantity so the material cap
                    // applies.
                    material = new Material();
                    material.Init(item.id, 0);
                    collection.Add(material.GetKey(), material);
                }

                // Returns the amount actually added after capping.
                return material.AddQuantity(quantity);
            }

            /// <summary>
            /// キャラ、武器の強化素材を取得する。
            /// </summary>
            /// <returns>キャラ、武器の強化素材のリスト</returns>
            public System.Collections.Generic.IList<IMaterial> GetEnhanceMaterials()
            {
                // Collects only materials whose master category is CharacterEnhanceMaterial.
                List<IMaterial> materials = new List<IMaterial>();

                // 所持素材から、キャラ,武器強化素材を取得する
                foreach (Player.Material material in collection.Values)
                {
                    // Materials whose master item could not be resolved are skipped.
                    if (material.masterItem != null)
                    {
                        switch (material.masterItem.category)
                        {
                            case Master.Item.Category.CharacterEnhanceMaterial:
                                materials.Add(material);
                                break;
                        }
                    }
                }

                return materials;
            }
            /// <summary>
            /// Gets the evolve materials.
			/// キャラ、武器の進化素材を取得する
            /// </summary>
            /// <returns>キャラ、武器の進化素材のリスト</returns>
            public System.Collections.Generic.IList<IMaterial> GetEvolveMaterials()
            {
                // Collects materials whose master category is CharacterEvolveMaterial or
                // WeaponEvolveMaterial, skipping unresolved ones.
                List<IMaterial> materials = new List<IMaterial>();

                // 所持素材から、キャラ,武器進化素材を取得する
                foreach (Player.Material material in collection.Values)
                {
                    if (material.masterItem != null)
                    {
                        switch (material.masterItem.category)
                        {
                            case Master.Item.Category.CharacterEvolveMaterial:
                            case Master.Item.Category.WeaponEvolveMaterial:
                                materials.Add(material);
                                break;
                        }
                    }
                }

                return materials;
            }
        }
        /// <summary>
        /// ギルド情報。
        /// </summary>
        private class PlayerGuild
        {
            Player player;

            public PlayerGuild(Player player)
            {
                this.player = player;
            }

            /// <summary>
            /// ギルドの識別子。
            /// </summary>
            public int id
            {
                get;
                private set;
            }

            /// <summary>
            /// 自分の役職。
            /// </summary>
            public Guild.Member.Role role
            {
                get;
                private set;
            }

            /// <summary>
            /// Returns a guild record with id 0 and the default role; real values come later
            /// through Update.
            /// </summary>
            public static PlayerGuild Load(Player player)
            {
                PlayerGuild result = new PlayerGuild(player);

                return result;
            }

            /// <summary>
            /// ギルド情報を更新する。
            /// </summary>
            /// <param name="id">ギルドの識別子.</param>
            /// <param name="role">自分の役職.</param>
            public void Update(int id, Guild.Member.Role role)
            {
                // 加入ギルドが変更されていたら通知
                if (this.id != id && player.onGuildChange != null)
                {
                    // Joining or switching guilds raises only onGuildChange, even if the role also
                    // changed.
                    player.onGuildChange(id, role);
                }
                // 役職が変更されていたら通知
                else if (this.role != role && player.onGuildRoleChange != null)
                {
                    // Also reached when the guild id changed but no onGuildChange handler is set;
                    // the role change is then reported on its own.
                    player.onGuildRoleChange(role);
                }

                // Fields change after notifications, so handlers still see the old id and role on
                // this object and get the new ones as arguments.
                this.id = id;
                this.role = role;
            }
        }

        /// <summary>
        /// プレイヤーのギルドショップ情報
        /// </summary>
        public partial class PlayerGuildShop
        {
            /// <summary>
            /// ギルドショップラインナップの識別子。
            /// </summary>
            public int masterGuildShopLineupId
            {
                get;
                private set;
            }
            public void SetMasterGuildShopLineupId(int masterGuildShopLineupId)
            {
                this.masterGuildShopLineupId = masterGuildShopLineupId;
            }

            /// <summary>
            /// 購入済み商品のインデックス番号、商品ラインナップ表に登録されている並びの添字番号
            /// </summary>
            public List<int> boughtItemIndices
            {
                get;
                private set;
            }
            /// <summary>
            /// Stores the given list itself, not a copy.
            /// </summary>
            public void SetBoughtItemIndices(List<int> boughtItemIndices)
            {
                this.boughtItemIndices = boughtItemIndices;
            }

            /// <summary>
            /// 商品ラインナップの有効期限
            /// </summary>
            public int expireAt
            {
                get;
                private set;
            }
            public void SetExpireAt(int expireAt)
            {
                this.expireAt = expireAt;
            }

            public Master.GuildShopLineup.Element GetMasterGuildShopLineup()
            {
                // Ids of 0 or less mean no lineup and return null without a master lookup.
                return masterGuildShopLineupId > 0 ? Master.GuildShopLineup.Get(masterGuildShopLineupId) : null;
            }
        }
    }
}
