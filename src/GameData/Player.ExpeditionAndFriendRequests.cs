/*
 * Keeps the player's expedition state in step with the server and wraps the friend-request API
 * calls. Each call builds a ServerAPI parameter object, sets an onReceiveResponse delegate and
 * queues it with CommunicationEngine.GetInstance().AddCommand, so results arrive later through the
 * caller's onFinish callback as an ErrorCode. The expedition setters for team, deck and weapon
 * change the shared expedition object first and only then queue the request, so local state
 * already holds the change when the server's reply is handled. GetExpedition rebuilds that same
 * object from a server response. The friend methods turn ServerAPI.Error values into ErrorCode and
 * build Friend objects from list responses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
	/**
	 * プレイヤ
	 */
	public partial class Player
	{
        /// <summary>
        /// Asks the server for the current expedition. On success it replaces the expedition's
        /// weapons, team, deck, parts and timestamps with the server's data. The callback runs from
        /// the response handler, not before this method returns.
        /// </summary>
        public void GetExpedition(Action<ErrorCode, Expedition> onFinish)
        {
            ServerAPI.ExpeditionGet param = new ServerAPI.ExpeditionGet();
            param.onReceiveResponse = delegate(ServerAPI.ExpeditionGet.Response response)
                {
                    ErrorCode errorCode = ErrorCode.Ok;

                    if (response.success == true)
                    {
                        // Weapons are kept twice: in a list in server order, and in a dictionary
                        // keyed by id so each character can find its equipped weapon in one
                        // lookup. A repeated id stays twice in the list, but in the dictionary the
                        // later entry overwrites the earlier one.
                        List<Weapon> weapons = new List<Weapon>();
                        Dictionary<int, Weapon> weaponDictionary = new Dictionary<int, Weapon>();
                        for (int i = 0; i < response.expedition.weapons.Count; ++i)
                        {
                            Weapon weapon = new Weapon();
                            weapon.SetId(response.expedition.weapons[i].id);
                            weapon.SetMasterWeaponId(response.expedition.weapons[i].masterWeaponId);
                            weapon.SetLevel(response.expedition.weapons[i].level);
                            weapon.SetSkillLevel(response.expedition.weapons[i].passiveSkillLevel);

                            weapons.Add(weapon);
                            weaponDictionary[weapon.id] = weapon;
                        }

                        List<Character> characters = new List<Character>();
                        List<Character> deckCharacters = new List<Character>();
                        for (int i = 0; i < response.expedition.characters.Count; ++i)
                        {
                            int weaponId = response.expedition.characters[i].weaponId;
                            Weapon weapon = null;
                            // A character whose weaponId is not among the returned weapons gets
                            // logged and is still added, with a null weapon.
                            if (weaponDictionary.ContainsKey(weaponId) == true)
                            {
                                weapon = weaponDictionary[weaponId];
                            }
                            else
                            {
                                Debug.LogError("Equipped weapon excluded from weapons. id={0}", weaponId);
                            }

                            Character character = new Character();
                            character.SetId(response.expedition.characters[i].id);
                            character.SetMasterObjectId(response.expedition.characters[i].masterObjectId);
                            character.SetLevel(response.expedition.characters[i].level);
                            character.SetAttack(response.expedition.characters[i].attack);
                            character.SetDefense(response.expedition.characters[i].defense);
                            character.SetCritical(response.expedition.characters[i].critical);
                            character.SetHp(response.expedition.characters[i].hp);
                            character.SetHpMax(response.expedition.characters[i].hpMax);
                            character.SetSpCharge(response.expedition.characters[i].spCharge);
                            character.SetSpPercent(response.expedition.characters[i].spPercent);
                            character.SetActiveSkillLevel(response.expedition.characters[i].activeSkillLevel);
                            character.SetPassiveSkillLevel(response.expedition.characters[i].passiveSkillLevel);
                            character.SetMasterPassiveSkillIds(response.expedition.characters[i].masterPassiveSkillIds);
                            character.SetWeapon(weapon);

                            characters.Add(character);
                        }
                        
                        // The deck is rebuilt in the order of deckCharacterIds by matching each id
                        // against the team just built. An id with no team match is skipped without
                        // a log. The deck holds the same Character instances as the team list, so
                        // a change made through one list shows in the other.
                        for (int i = 0; i < response.expedition.deckCharacterIds.Count; ++i)
                        {
                            for (int j = 0; j < characters.Count; ++j)
                            {
                                if (characters[j].id == response.expedition.deckCharacterIds[i])
                                {
                                    deckCharacters.Add(characters[j]);
                                    break;
                                }
                            }
                        }

                        // Parts are not taken from the typed response. They are parsed from the
                        // raw response.json text with LitJson and loaded through the story object.
                        Dictionary<int, Part> parts = story.LoadExpeditionParts(LitJson.JsonMapper.ToObject(response.json));

                        expedition.SetTeamCharacters(characters);
                        expedition.SetDeckCharacters(deckCharacters);
                        expedition.SetWeapons(weapons);
                        expedition.SetParts(parts);
                        expedition.SetStartedAt(response.expedition.startedAt);
                        expedition.SetBattledAt(response.expedition.battledAt);
                        expedition.SetExpireAt(response.expedition.expireAt);
                        expedition.SetCanRestartAt(response.expedition.canRestartAt);
                    }
                    else
                    {
                        // On failure no expedition field is touched, so the callback below sees
                        // whatever state the expedition already had.
                        errorCode = ErrorCode.Unknown;
                        Debug.LogError("unexpected response error code : " + response.error);
                    }
                    
                    // Runs on success and on failure alike, and passes the player's expedition
                    // field rather than a newly built object.
                    onFinish(errorCode, expedition);
                };

            CommunicationEngine.GetInstance().AddCommand(param);
        }

        /// <summary>
        /// Queues a reset request with no response handler. The local expedition is not changed
        /// here, so the caller must refresh it separately, for example with GetExpedition.
        /// </summary>
        public void DevExpeditionReset()
        {
            ServerAPI.DevExpeditionReset apiParam = new ServerAPI.DevExpeditionReset();
            CommunicationEngine.GetInstance().AddCommand(apiParam);
        }

        /// <summary>
        /// Clears the local expedition and the expedition parts cached in StoryUtility. The only
        /// call shown is at the start of SetExpeditionTeam, so picking a new team starts the
        /// expedition over.
        /// </summary>
        private void RestartExpedition()
        {
            expedition.Restart();
            StoryUtility.Instance.ClearExpeditionParts();
        }

        /// <summary>
        /// Builds the team with each character's currently equipped weapon. weaponIds is filled in
        /// the same order as characterIds, so index i of both lists refers to the same member,
        /// which SetExpeditionTeam relies on.
        /// </summary>
        public void SetExpeditionTeamCharacters(List<int> characterIds, Action<ErrorCode> onFinish)
        {
            List<int> weaponIds = new List<int>();
            for (int i = 0; i < characterIds.Count; ++i)
            {
                MyCharacter character = characterCollection_.TryGet(characterIds[i]);
                weaponIds.Add(character.weapon.id);
            }

            SetExpeditionTeam(characterIds, weaponIds, onFinish);
        }

        /// <summary>
        /// Replaces the expedition team locally and then tells the server. characterIds[i] is
        /// paired with weaponIds[i]. Characters and weapons are copied from the player's own
        /// collections into new expedition Character and Weapon objects.
        /// </summary>
        public void SetExpeditionTeam(List<int> characterIds, List<int> weaponIds, Action<ErrorCode> onFinish)
        {
            // This comes before the count and lookup checks below, so a call that throws still
            // leaves the expedition restarted.
            RestartExpedition();

            // The lists are paired by index, so their lengths must match. For example, 3 character
            // ids with 2 weapon ids throws here before anything is built.
            if (characterIds.Count != weaponIds.Count)
            {
                throw new NoranecoException(string.Format("# of characters({0}) and weapons({1}) inconsistent.", characterIds.Count, weaponIds.Count));
            }

            List<Character> characters = new List<Character>(characterIds.Count);
            List<Weapon> weapons = new List<Weapon>(weaponIds.Count);

            // Weapons are built first so that the character loop can attach weapons[i] to the i-th
            // character.
            for (int i = 0; i < weaponIds.Count; ++i)
            {
                MyWeapon myWeapon = weaponCollection_.TryGet(weaponIds[i]);
                if (myWeapon == null)
                {
                    throw new NoranecoException(string.Format("PlayerWeapon not found: id={0}", weaponIds[i]));
                }

                Weapon weapon = new Weapon();
                weapon.SetId(myWeapon.id);
                weapon.SetMasterWeaponId(myWeapon.masterWeapon.id);
                weapon.SetLevel(myWeapon.level);
                weapon.SetSkillLevel(myWeapon.skillLevel);
                weapons.Add(weapon);
            }

            for (int i = 0; i < characterIds.Count; ++i)
            {
                MyCharacter myCharacter = characterCollection_.TryGet(characterIds[i]);
                if (myCharacter == null)
                {
                    throw new NoranecoException(string.Format("PlayerCharacter not found: id={0}", characterIds[i]));
                }

                // Walks every passive skill slot of the character's master object. Slots where
                // GetMasterPassiveSkill returns null are left out, so the id list can be shorter
                // than the master's slot count.
                List<int> characterPassiveSkillIds = new List<int>();
                for (int j = 0; j < myCharacter.masterObject.GetPassiveSkills().Count; ++j)
                {
                    PassiveSkill.Element passiveSkillElement = myCharacter.GetMasterPassiveSkill(j);
                    if (passiveSkillElement != null)
                    {
                        characterPassiveSkillIds.Add(passiveSkillElement.id);
                    }
                }

                Character character = new Character();
                character.SetId(myCharacter.id);
                character.SetMasterObjectId(myCharacter.masterObject.id);
                character.SetLevel(myCharacter.level);
                character.SetAttack(myCharacter.attack);
                character.SetDefense(myCharacter.defense);
                character.SetCritical(myCharacter.critical);
                character.SetHp(myCharacter.hp);
                // HpMax is taken from the current hp, and SpPercent starts at 0, so every member
                // joins the new team with hp equal to its maximum and no SP.
                character.SetHpMax(myCharacter.hp);
                character.SetSpCharge(myCharacter.spCharge);
                character.SetSpPercent(0);
                character.SetActiveSkillLevel(myCharacter.activeSkillLevel);
                character.SetPassiveSkillLevel(myCharacter.passiveSkillLevel);
                character.SetMasterPassiveSkillIds(characterPassiveSkillIds);
                character.SetWeapon(weapons[i]);
                characters.Add(character);
            }

            // Team and weapons are stored locally before the request is queued. If the server
            // later reports failure, this local team is not rolled back; the failure only reaches
            // onFinish.
            expedition.SetTeamCharacters(characters);
            expedition.SetWeapons(weapons);

            ServerAPI.ExpeditionTeamSet param = new ServerAPI.ExpeditionTeamSet();
            // The server receives the caller's id lists unchanged, in the same index pairing.
            param.request.characterIds = characterIds;
            param.request.weaponIds = weaponIds;
            param.onReceiveResponse = delegate(ServerAPI.ExpeditionTeamSet.Response response)
                {
                    ErrorCode errorCode = ErrorCode.Ok;
                    if (response.success == false)
                    {
                        errorCode = ErrorCode.Unknown;
                        Debug.LogError("unexpected response error code : " + response.error);
                    }
                    onFinish(errorCode);
                };
            CommunicationEngine.GetInstance().AddCommand(param);
        }

        /// <summary>
        /// Returns the expedition team. When the team is empty, it first chooses one automatically:
        /// characters are sorted by total, highest first, and up to Expedition.GetTeamMemberMax()
        /// of them are taken.
        /// </summary>
        public List<Character> GetExpeditionTeamCharacters()
        {
            if (expedition.teamCharacters.Count == 0)
            {
                // 戦力が高い順に一定数を自動的にセットする
                List<ICharacter> totalSortedCharacters = new List<ICharacter>();
                foreach (IMyCharacter myCharacter in characterCollection)
                {
                    totalSortedCharacters.Add(myCharacter);
                }

                // The comparator b.total - a.total sorts in descending order. For example, totals
                // 900, 1200 and 700 with a team maximum of 2 give ids in the order 1200 then 900.
                totalSortedCharacters.Sort((a, b) => { return b.total - a.total; });

                List<int> characterIds = new List<int>();
                for (int i = 0; i < totalSortedCharacters.Count && i < Expedition.GetTeamMemberMax(); ++i)
                {
                    characterIds.Add(totalSortedCharacters[i].id);
                }

                // The callback is empty, so a server error here goes unnoticed. The team is set
                // locally before the request is queued, so the return below already sees it. If
                // the player owns no characters, the team stays empty and every later call runs
                // this path again.
                SetExpeditionTeamCharacters(characterIds, delegate (ErrorCode errorCode) { });
            }

            return expedition.teamCharacters;
        }

        /// <summary>
        /// Builds the deck from team members, in the order of characterIds. Ids that are not in the
        /// current team are dropped from the local deck but are still sent to the server
        /// unfiltered. This uses expedition.teamCharacters, so it reflects the local team at the
        /// moment of the call.
        /// </summary>
        public void SetExpeditionDeckCharacters(List<int> characterIds, Action<ErrorCode> onFinish)
        {
            List<Character> deckCharacters = new List<Character>();
            for (int i = 0; i < characterIds.Count; ++i)
            {
                for (int j = 0; j < expedition.teamCharacters.Count; ++j)
                {
                    if (expedition.teamCharacters[j].id == characterIds[i])
                    {
                        deckCharacters.Add(expedition.teamCharacters[j]);
                        break;
                    }
                }
            }

            expedition.SetDeckCharacters(deckCharacters);

            ServerAPI.ExpeditionDeckSet param = new ServerAPI.ExpeditionDeckSet();
            param.request.characterIds = characterIds;
            param.onReceiveResponse = delegate(ServerAPI.ExpeditionDeckSet.Response response)
                {
                    ErrorCode errorCode = ErrorCode.Ok;
                    if (response.success == false)
                    {
                        errorCode = ErrorCode.Unknown;
                        Debug.LogError("unexpected response error code : " + response.error);
                    }
                    onFinish(errorCode);
                };
            CommunicationEngine.GetInstance().AddCommand(param);
        }

        /// <summary>
        /// Returns the stored deck list itself. Unlike the team getter, nothing is filled in
        /// automatically when it is empty.
        /// </summary>
        public List<Character> GetExpeditionDeckCharacters()
        {
            return expedition.deckCharacters;
        }

        /// <summary>
        /// The weapon list is produced by the expedition from this player's data, not stored here,
        /// so both lookups in this file rebuild it on each call.
        /// </summary>
        public List<Weapon> GetExpeditionWeapons()
        {
            return expedition.GetWeapons(this);
        }

        /// <summary>
        /// Checks whether a team member may equip an expedition weapon, without changing anything.
        /// Both lookups run first, then the checks run in a fixed order: a missing character gives
        /// NotFound, a missing weapon gives NotOwn, a category mismatch gives WeaponCategory, and a
        /// weapon whose part is not Whole gives WeaponPart. For example, a weapon of the right
        /// category but with a partial part returns WeaponPart.
        /// </summary>
        public ErrorCode CanEquipExpeditionWeapon(int characterId, int weaponId)
        {
            Character character = null;
            for (int i = 0; i < expedition.teamCharacters.Count; ++i)
            {
                if (expedition.teamCharacters[i].id == characterId)
                {
                    character = expedition.teamCharacters[i];
                    break;
                }
            }

            Weapon weapon = null;
            List<Weapon> weapons = GetExpeditionWeapons();
            for (int i = 0; i < weapons.Count; ++i)
            {
                if (weapons[i].id == weaponId)
                {
                    weapon = weapons[i];
                    break;
                }
            }

            if (character == null)
            {
                return ErrorCode.NotFound;
            }

            if (weapon == null)
            {
                return ErrorCode.NotOwn;
            }

            if (weapon.masterWeapon.category != character.masterObject.weaponCategory)
            {
                return ErrorCode.WeaponCategory;
            }

            if (weapon.masterWeapon.part != global::Jalsato.Service.Noraneco.Master.Weapon.Part.Whole)
            {
                return ErrorCode.WeaponPart;
            }

            return ErrorCode.Ok;
        }

        /// <summary>
        /// Equips a weapon on a team member, swapping weapons with whichever other member holds it,
        /// and then tells the server. An invalid request throws, carrying the ErrorCode from
        /// CanEquipExpeditionWeapon, instead of being reported through onFinish.
        /// </summary>
        public void EquipExpeditionWeapon(int characterId, int weaponId, Action<ErrorCode> onFinish)
        {
            ErrorCode errorCode = CanEquipExpeditionWeapon(characterId, weaponId);
            if (errorCode != ErrorCode.Ok)
            {
                throw new NoranecoException(string.Format("cannot equip weapon: characterId={0}, weaponId={1}, errorCode={2}", characterId, weaponId, errorCode));
            }

            Character character = null;
            Character otherCharacter = null;
            // One pass finds the target character and any other member holding weaponId, and stops
            // once both are found. The target itself never counts as the other holder, so
            // re-equipping the target's own weapon leaves otherCharacter null.
            for (int i = 0; i < expedition.teamCharacters.Count; ++i)
            {
                if (expedition.teamCharacters[i].id == characterId)
                {
                    character = expedition.teamCharacters[i];
                    if (otherCharacter != null) break;
                }
                else if (expedition.teamCharacters[i].weapon.id == weaponId)
                {
                    otherCharacter = expedition.teamCharacters[i];
                    if (character != null) break;
                }
            }

            Weapon weapon = null;
            List<Weapon> weapons = GetExpeditionWeapons();
            for (int i = 0; i < weapons.Count; ++i)
            {
                if (weapons[i].id == weaponId)
                {
                    weapon = weapons[i];
                    break;
                }
            }

            // When another member holds the weapon, the two swap. For example, if A holds w1 and B
            // holds w2, equipping w2 on A gives B w1 and A w2, with each weapon's owner updated to
            // match.
            if (otherCharacter != null)
            {
                otherCharacter.SetWeapon(character.weapon);
                character.weapon.self.SetOwner(otherCharacter);
            }

            character.SetWeapon(weapon);
            weapon.SetOwner(character);

            // The local swap is already done when this is queued. The server is sent only the
            // target character and weapon ids, not the other member involved in the swap.
            ServerAPI.ExpeditionWeaponEquip param = new ServerAPI.ExpeditionWeaponEquip();
            param.request.characterId = characterId;
            param.request.weaponId = weaponId;
            param.onReceiveResponse = delegate(ServerAPI.ExpeditionWeaponEquip.Response response)
                {
                    ErrorCode ec = ErrorCode.Ok;
                    if (response.success == false)
                    {
                        ec = ErrorCode.Unknown;
                        Debug.LogError("unexpected response error code : " + response.error);
                    }
                    onFinish(ec);
                };
            CommunicationEngine.GetInstance().AddCommand(param);
        }

        /**
		 * 取得できるフレンドの最大数
		 */
        public int GetFriendCountMax() {
			// Derived from the player's current rank through MasterExchange, so the limit changes
			// whenever rank changes.
			return MasterExchange.GetFriendCountMax (rank);
		}

        /**
		 * フレンド申請できる最大数
		 */
        public int GetFriendRequestCountMax() {
			// Read from master data on every call, not cached.
			return MasterParameter.GetValue<int> ("friend_request_count_max");
		}

        /**
		 * フレンド承認できる最大数
		 */
        public int GetFriendApproveCountMax() {
			// Read from master data on every call, not cached.
			return MasterParameter.GetValue<int> ("friend_approve_count_max");
		}

        /**
		 * 各カウント数一覧の取得
		 */
        public void GetFriendCount(Action<ErrorCode, FriendCount> onFinish) {
			// Fetches the friend-related counts. Only ServerAPI.Error.NONE gives Ok, and every
			// other error falls to default and stays Unknown.
			ServerAPI.FriendCount param = new ServerAPI.FriendCount ();
			param.onReceiveResponse = delegate(ServerAPI.FriendCount.Response response) {
				ErrorCode errorCode = ErrorCode.Unknown;

				// A FriendCount is passed to onFinish even on error or when response.count is
				// null; in those cases it keeps only the values its constructor gives it.
				FriendCount count = new FriendCount ();

				switch (response.error) {
				default:
					break;
				case ServerAPI.Error.NONE:
					if (response.count != null) {
						// ゼロより大きい場合のみ更新
						if (0 < response.count.friends) count.friends = response.count.friends;
						if (0 < response.count.requests) count.requests = response.count.requests;
						if (0 < response.count.approvals) count.approvals = response.count.approvals;
						if (0 < response.count.helperHcBonus) count.helperHcBonus = response.count.helperHcBonus;
					}

					errorCode = ErrorCode.Ok;
					break;
				}

				// onFinish may be null in the friend methods. The expedition methods above call it
				// without this check.
				if (onFinish != null)
					onFinish (errorCode, count);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}

        /**
		 * フレンド検索の実行
		 */
        public void SearchFriend(int targetPlayerId, string name, Action<ErrorCode, List<Friend>> onFinish) {
			// Searches for players by id and name. Each result becomes a Friend whose character
			// carries a display-only weapon.
			ServerAPI.FriendSearch param = new ServerAPI.FriendSearch ();
			param.request.targetPlayerId = targetPlayerId;
			param.request.name = name;
			param.onReceiveResponse = delegate(ServerAPI.FriendSearch.Response response) {
				ErrorCode errorCode = ErrorCode.Unknown;
				List<Friend> friends = new List<Friend> ();

				switch (response.error) {
				case ServerAPI.Error.NONE:
					if (response.list != null) {
						foreach (var elem in response.list) {
							// This weapon gets no id, only master id, level and skill level, so it
							// cannot be matched against the player's own weapons.
							Weapon weapon = new Weapon ();
							weapon.SetMasterWeaponId (elem.character.weapon.masterWeaponId);
							weapon.SetLevel (elem.character.weapon.level);
							weapon.SetSkillLevel (elem.character.weapon.passiveSkillLevel);

							Friend friend = new Friend ();
							friend.SetPlayerId (elem.playerId);
							friend.SetRank (elem.rank);
							friend.SetName (elem.name);
							friend.SetComment (elem.comment);
							friend.SetLastAccessedAt (elem.lastAccessedAt);
							// Search results carry no creation time, so createdAt is set to 0
							// here. The list is sorted by last access instead.
							friend.SetCreatedAt (0);
							friend.character.SetMasterObjectId (elem.character.masterObjectId);
							friend.character.SetLevel (elem.character.level);
							friend.character.SetAttack (elem.character.attack);
							friend.character.SetDefense (elem.character.defense);
							friend.character.SetHp (elem.character.hp);
							friend.character.SetSpCharge (elem.character.spCharge);
							friend.character.SetCritical (elem.character.critical);
							friend.character.SetActiveSkillLevel (elem.character.activeSkillLevel);
							friend.character.SetPassiveSkillLevel (elem.character.passiveSkillLevel);
							friend.character.SetMasterPassiveSkillIds (elem.character.masterPassiveSkillIds);
							friend.character.SetWeapon (weapon);
							friend.guild.SetId (elem.guild.id);
							friend.guild.SetName (elem.guild.name);
 							friends.Add (friend);
						}
						// Sorted by lastAccessedAt in descending order, so the most recently
						// active player comes first.
						friends.Sort ((a, b) => b.lastAccessedAt - a.lastAccessedAt);
					}

					errorCode = ErrorCode.Ok;
					break;
				// The three not-found errors are merged into NotFound, and any other error stays
				// Unknown. On any error the list passed to onFinish is empty.
				case ServerAPI.Error.PLAYER_NOT_FOUND:
				case ServerAPI.Error.DATA_NOT_FOUND:
				case ServerAPI.Error.PLAYER_CHARACTER_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				}

				if (onFinish != null)
					onFinish (errorCode, friends);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}


        /**
		 * フレンドを申請する
		 */
        public void RequestFriend(int targetPlayerId, Action<ErrorCode> onFinish) {
			// Sends a friend request. Each server error has its own ErrorCode, so callers can tell
			// whether the limit that was reached is their own or the target's.
			ServerAPI.FriendRequest param = new ServerAPI.FriendRequest ();
			param.request.targetPlayerId = targetPlayerId;
			param.onReceiveResponse = delegate(ServerAPI.FriendRequest.Response response) {
				// Starts as Unknown, so a server error not listed in the switch reaches the caller
				// as Unknown.
				ErrorCode errorCode = ErrorCode.Unknown;

				switch (response.error) {
				case ServerAPI.Error.NONE:
					errorCode = ErrorCode.Ok;
					break;
				case ServerAPI.Error.PLAYER_NOT_FOUND:
				case ServerAPI.Error.DATA_NOT_FOUND:
				case ServerAPI.Error.PLAYER_CHARACTER_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				case ServerAPI.Error.FRIEND_DUPLICATED:
					errorCode = ErrorCode.FriendDuplicated;
					break;
				case ServerAPI.Error.FRIEND_REQUEST_DUPLICATED:
					errorCode = ErrorCode.FriendRequestDuplicated;
					break;
				case ServerAPI.Error.FRIEND_REQUEST_EACH_OTHER:
					errorCode = ErrorCode.FriendRequestEachOther;
					break;
				case ServerAPI.Error.FRIEND_IS_FULL:
					errorCode = ErrorCode.FriendIsFull;
					break;
				case ServerAPI.Error.FRIEND_REQUEST_IS_FULL:
					errorCode = ErrorCode.FriendRequestIsFull;
					break;
				case ServerAPI.Error.TARGET_FRIEND_IS_FULL:
					errorCode = ErrorCode.TargetFriendIsFull;
					break;
				case ServerAPI.Error.TARGET_FRIEND_REQUEST_IS_FULL:
					errorCode = ErrorCode.TargetFriendRequestIsFull;
					break;
				}

				if (onFinish != null)
					onFinish (errorCode);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}

        /**
		 * 申請中フレンド一覧の取得
		 */
        public void GetFriendRequestList(Action<ErrorCode, List<Friend>> onFinish) {
			// Fetches the friend requests this player has sent. The elements are built the same
			// way as in SearchFriend, except that createdAt comes from the server.
			ServerAPI.FriendRequestList param = new ServerAPI.FriendRequestList ();
			param.onReceiveResponse = delegate(ServerAPI.FriendRequestList.Response response) {
				ErrorCode errorCode = ErrorCode.Unknown;
				List<Friend> friends = new List<Friend> ();

				switch (response.error) {
				case ServerAPI.Error.NONE:
					if (response.list != null) {
						foreach (var elem in response.list) {
							Weapon weapon = new Weapon ();
							weapon.SetMasterWeaponId (elem.character.weapon.masterWeaponId);
							weapon.SetLevel (elem.character.weapon.level);
							weapon.SetSkillLevel (elem.character.weapon.passiveSkillLevel);

							Friend friend = new Friend ();
							friend.SetPlayerId (elem.playerId);
							friend.SetRank (elem.rank);
							friend.SetName (elem.name);
							friend.SetComment (elem.comment);
							friend.SetLastAccessedAt (elem.lastAccessedAt);
							friend.SetCreatedAt (elem.createdAt);
							friend.character.SetMasterObjectId (elem.character.masterObjectId);
							friend.character.SetLevel (elem.character.level);
							friend.character.SetAttack (elem.character.attack);
							friend.character.SetDefense (elem.character.defense);
							friend.character.SetHp (elem.character.hp);
							friend.character.SetSpCharge (elem.character.spCharge);
							friend.character.SetCritical (elem.character.critical);
							friend.character.SetActiveSkillLevel (elem.character.activeSkillLevel);
							friend.character.SetPassiveSkillLevel (elem.character.passiveSkillLevel);
							friend.character.SetMasterPassiveSkillIds (elem.character.masterPassiveSkillIds);
							friend.character.SetWeapon (weapon);
							friend.guild.SetId (elem.guild.id);
							friend.guild.SetName (elem.guild.name);
							friends.Add (friend);
						}
						// Sorted by createdAt in descending order, so the newest request comes
						// first. Search results use lastAccessedAt instead.
						friends.Sort ((a, b) => b.createdAt - a.createdAt);
					}

					errorCode = ErrorCode.Ok;
					break;
				case ServerAPI.Error.PLAYER_NOT_FOUND:
				case ServerAPI.Error.DATA_NOT_FOUND:
				case ServerAPI.Error.PLAYER_CHARACTER_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				}

				if (onFinish != null)
					onFinish (errorCode, friends);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}

        /**
		 * 申請をキャンセルする
		 */
        public void CancelFriendRequest(int targetPlayerId, Action<ErrorCode> onFinish) {
			// Withdraws a request this player sent. Only the not-found errors are mapped; anything
			// else other than NONE comes back as Unknown.
			ServerAPI.FriendRequestCancel param = new ServerAPI.FriendRequestCancel ();
			param.request.targetPlayerId = targetPlayerId;
			param.onReceiveResponse = delegate(ServerAPI.FriendRequestCancel.Response response) {
				ErrorCode errorCode = ErrorCode.Unknown;

				switch (response.error) {
				case ServerAPI.Error.NONE:
					errorCode = ErrorCode.Ok;
					break;
				case ServerAPI.Error.PLAYER_NOT_FOUND:
				case ServerAPI.Error.DATA_NOT_FOUND:
				case ServerAPI.Error.PLAYER_CHARACTER_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				}

				if (onFinish != null)
					onFinish (errorCode);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}

        /**
		 * 承認中フレンド一覧の取得
		 */
        public void GetFriendApproveList(Action<ErrorCode, List<Friend>> onFinish) {
			// Fetches incoming requests that are waiting for approval. Elements are built and
			// sorted exactly as in GetFriendRequestList.
			ServerAPI.FriendApproveList param = new ServerAPI.FriendApproveList ();
			param.onReceiveResponse = delegate(ServerAPI.FriendApproveList.Response response) {
				ErrorCode errorCode = ErrorCode.Unknown;
				List<Friend> friends = new List<Friend> ();

				switch (response.error) {
				case ServerAPI.Error.NONE:
					if (response.list != null) {
						foreach (var elem in response.list) {
							Weapon weapon = new Weapon ();
							weapon.SetMasterWeaponId (elem.character.weapon.masterWeaponId);
							weapon.SetLevel (elem.character.weapon.level);
							weapon.SetSkillLevel (elem.character.weapon.passiveSkillLevel);

							Friend friend = new Friend ();
							friend.SetPlayerId (elem.playerId);
							friend.SetRank (elem.rank);
							friend.SetName (elem.name);
							friend.SetComment (elem.comment);
							friend.SetLastAccessedAt (elem.lastAccessedAt);
							friend.SetCreatedAt (elem.createdAt);
							friend.character.SetMasterObjectId (elem.character.masterObjectId);
							friend.character.SetLevel (elem.character.level);
							friend.character.SetAttack (elem.character.attack);
							friend.character.SetDefense (elem.character.defense);
							friend.character.SetHp (elem.character.hp);
							friend.character.SetSpCharge (elem.character.spCharge);
							friend.character.SetCritical (elem.character.critical);
							friend.character.SetActiveSkillLevel (elem.character.activeSkillLevel);
							friend.character.SetPassiveSkillLevel (elem.character.passiveSkillLevel);
							friend.character.SetMasterPassiveSkillIds (elem.character.masterPassiveSkillIds);
							friend.character.SetWeapon (weapon);
							friend.guild.SetId (elem.guild.id);
							friend.guild.SetName (elem.guild.name);
							friends.Add (friend);
						}
						friends.Sort ((a, b) => b.createdAt - a.createdAt);
					}

					errorCode = ErrorCode.Ok;
					break;
				case ServerAPI.Error.PLAYER_NOT_FOUND:
				case ServerAPI.Error.DATA_NOT_FOUND:
				case ServerAPI.Error.PLAYER_CHARACTER_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				}

				if (onFinish != null)
					onFinish (errorCode, friends);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}

        /**
		 * 来ている申請を承認する
		 */
        public void ApproveFriendRequest(int targetPlayerId, Action<ErrorCode> onFinish) {
			// Accepts an incoming request. Only duplicate and full-list errors are mapped besides
			// not-found, so request-specific errors such as FRIEND_REQUEST_IS_FULL would arrive
			// here as Unknown.
			ServerAPI.FriendApprove param = new ServerAPI.FriendApprove ();
			param.request.targetPlayerId = targetPlayerId;
			param.onReceiveResponse = delegate(ServerAPI.FriendApprove.Response response) {
				ErrorCode errorCode = ErrorCode.Unknown;

				switch (response.error) {
				case ServerAPI.Error.NONE:
					errorCode = ErrorCode.Ok;
					break;
				case ServerAPI.Error.PLAYER_NOT_FOUND:
				case ServerAPI.Error.DATA_NOT_FOUND:
				case ServerAPI.Error.PLAYER_CHARACTER_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				case ServerAPI.Error.FRIEND_DUPLICATED:
					errorCode = ErrorCode.FriendDuplicated;
					break;
				case ServerAPI.Error.FRIEND_IS_FULL:
					errorCode = ErrorCode.FriendIsFull;
					break;
				case ServerAPI.Error.TARGET_FRIEND_IS_FULL:
					errorCode = ErrorCode.TargetFriendIsFull;
					break;
				}

				if (onFinish != null)
					onFinish (errorCode);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}

        /**
		 * 来ている申請を拒否する
		 */
        public void RejectFriendRequest(int targetPlayerId, Action<ErrorCode> onFinish) {
			// Declines an incoming request. As with cancel, only the not-found errors are mapped.
			ServerAPI.FriendReject param = new ServerAPI.FriendReject ();
			param.request.targetPlayerId = targetPlayerId;
			param.onReceiveResponse = delegate(ServerAPI.FriendReject.Response response) {
				ErrorCode errorCode = ErrorCode.Unknown;

				switch (response.error) {
				case ServerAPI.Error.NONE:
					errorCode = ErrorCode.Ok;
					break;
				case ServerAPI.Error.PLAYER_NOT_FOUND:
				case ServerAPI.Error.DATA_NOT_FOUND:
				case ServerAPI.Error.PLAYER_CHARACTER_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				}

				if (onFinish != null)
					onFinish (errorCode);
			};
			CommunicationEngine.GetInstance ().AddCommand (param);
		}
    }
}
