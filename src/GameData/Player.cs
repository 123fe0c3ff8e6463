/*
 * Holds the signed-in player's client-side state and wraps the server calls that change it. Load
 * builds a Player from one JSON snapshot: it fills the profile fields, currency resources and item
 * collections, then attaches the player to the collections that need a back-reference. Other
 * methods queue commands on CommunicationEngine and apply results inside their onReceiveResponse
 * callbacks, so state changes only when a response arrives and results reach callers through
 * onFinish delegates. Mission calls turn server errors into ErrorCode values, and two of them
 * merge server missions into GameDataManager's shared mission list. Boost calls check master data
 * and local boost timers before they contact the server.
 */
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
#region Pack
namespace Jalsato.Service.Noraneco.GameData
{
	[Serializable]
	public partial class Player
	{
		/// <summary>
		/// Backing fields for the three properties below. Writes that go through the private
		/// setters raise the change events; writing a field directly would skip the event.
		/// </summary>
		private string name_;
		private int rank_;
		private int exp_;

		/// <summary>
		/// The setter raises onNameChange before it stores the value. A handler gets the new name
		/// as its argument while the getter still returns the previous name during that call.
		/// </summary>
		public string name
		{
			get { return name_; }
			private set
			{
				if (onNameChange != null)
				{
					onNameChange(value);
				}
				name_ = value;
			}
		}
		/// <summary>
		/// comment has no change event, unlike name, rank and exp.
		/// </summary>
		public string comment { get; private set; }
		/// <summary>
		/// Uses the same event-then-store order as name, so a handler can compare its argument with
		/// rank to see the old value.
		/// </summary>
		public int rank
		{
			get { return rank_; }
			private set
			{
				if (onRankChange != null)
				{
					onRankChange(value);
				}
				rank_ = value;
			}
		}
		/// <summary>
		/// UpdateExp sets exp once, after all of its rank increments, so rank handlers run before
		/// the exp handler.
		/// </summary>
		public int exp
		{
			get { return exp_; }
			private set
			{
				if (onExpChange != null)
				{
					onExpChange(value);
				}
				exp_ = value;
			}
		}

		/// <summary>
		/// [SerializeField] lets Unity serialize these private fields. The collection and tutorial
		/// fields below are not serialized and are set by LoadInternal.
		/// </summary>
		[SerializeField] private Sc sc_;
		[SerializeField] private Gc gc_;
		[SerializeField] private Hc hc_;
		private CharacterCollection characterCollection_;
		private CharacterDeckCollection characterDeckCollection_;
		private WeaponCollection weaponCollection_;
		private MaterialCollection materialCollection_;
		private ItemCollection itemCollection_;
		[SerializeField] private Story story_;
		private BasicTutorial basicTutorial_;
		private AdvancedTutorial advancedTutorial_;
		/// <summary>
		/// Boost timers, loaded by LoadBoost and overwritten by UseBoostItem. IsEffectedAlready
		/// reads this object, so it must be loaded before any boost call.
		/// </summary>
		private Boost boost;
		private Expedition expedition_;
		private PlayerGuild playerGuild;
		/// <summary>
		/// The only field given a value at construction. expedition_ is created on first access of
		/// expedition.
		/// </summary>
		private PlayerGuildShop playerGuildShop = new PlayerGuildShop();
		public IList<GuildJoinRequest> guildJoinRequestList;
		private Dictionary<string, Ticket> ticketDict;

		/// <summary>
		/// The id comes from the NoranecoMain singleton, not from the loaded JSON, so every Player
		/// instance reports the current session's user id.
		/// </summary>
		public int GetId()
		{
			return NoranecoMain.Instance.UserId;
		}
		public Sc sc { get { return sc_; } }
		public Gc gc { get { return gc_; } }
		public Hc hc { get { return hc_; } }
		public ICharacterCollection characterCollection { get { return characterCollection_; } }
		public ICharacterDeckCollection characterDeckCollection { get { return characterDeckCollection_; } }
		public IWeaponCollection weaponCollection { get { return weaponCollection_; } }
		public IMaterialCollection materialCollection { get { return materialCollection_; } }
		public IItemCollection itemCollection { get { return itemCollection_; } }
        public Story story { get { return story_; } }
        public BasicTutorial basicTutorial { get { return basicTutorial_; } }
        public AdvancedTutorial advancedTutorial { get { return advancedTutorial_; } }

		/// <summary>
		/// Builds a new Player and fills it in one step, so no handler can be subscribed to the
		/// change events while loading runs.
		/// </summary>
		public static Player Load(JsonData data)
		{
			Player player = new Player();
			player.LoadInternal(data);
			return player;
		}
		private void LoadInternal(JsonData data)
		{
			// These fields come from the "player" node. The property setters raise their events
			// here, but nothing is subscribed yet.
			name = data["player"].TryGetString("name");
			comment = data["player"].TryGetString("comment");
			rank = data["player"].TryGetInt("rank");
			exp = data["player"].TryGetInt("exp");
			// deckId is read here but used only at the end, once the deck collection exists and is
			// attached.
			var deckId = data["player"].TryGetInt("deckId");
			sc_ = Resource<Sc>.Create(data["player"].TryGetInt("sc"));
            gc_ = Resource<Gc>.Create(data["player"].TryGetInt("gc"));
            hc_ = Resource<Hc>.Create(data["player"].TryGetInt("hc"));
			// Each collection is built from its own top-level node: characters, characterDeck,
			// weapon, material and item.
			characterCollection_ = CharacterCollection.Load(data["characters"]);
			characterDeckCollection_ = CharacterDeckCollection.Load(data["characterDeck"]);
			weaponCollection_ = WeaponCollection.Load(data["weapon"]);
			materialCollection_ = MaterialCollection.Load(data["material"]);
			itemCollection_ = ItemCollection.Load(data["item"]);
            // guild is assigned before PlayerGuild.Load receives this player, and that order is
            // kept.
            guild = LoadGuild(data["guild"]);
            playerGuild = PlayerGuild.Load(this);
			// Tutorial progress arrives as a number and is cast into each tutorial's Progress
			// enum. The advanced tutorial's value is read as a long.
			basicTutorial_ = BasicTutorial.Load((BasicTutorial.Progress)data["player"].TryGetInt("basicTutorial"));
            advancedTutorial_ = AdvancedTutorial.Load((AdvancedTutorial.Progress)data["player"].TryGetLong("advancedTutorial"));
			LoadBoost(data["boost"]);
			// Story starts as a new object on every load; nothing in data feeds it here.
			story_ = new Story();
			
            // Attaching runs last, after every collection is loaded, so each collection sees a
            // fully populated player. The deck collection also gets the deckId read above.
            characterCollection_.AttachPlayer(this);
            characterDeckCollection_.AttachPlayer(this, deckId);
            weaponCollection_.AttachPlayer(this);
     }

		/// <summary>
		/// Set only by a PlayerCharacterGet response; it stays false until that response has been
		/// handled.
		/// </summary>
		public bool isLoadedCharacters { get; private set; }
		/// <summary>
		/// Fetches characters lazily. If they are already loaded, onFinish runs at once and no
		/// request is sent. Otherwise the response's character node is loaded into the existing
		/// collection, and onFinish runs after the flag is set.
		/// </summary>
		public void LoadCharacters(Action onFinish = null)
		{
			if (isLoadedCharacters)
			{
				if (onFinish != null)
				{
					onFinish();
				}
				return;
			}
			PlayerCharacterGet command = new PlayerCharacterGet();
			command.onReceiveResponse = (response) =>
			{
				var json = JsonMapper.ToObject(response.json);
				characterCollection_.LoadData(json["character"]);
				// Attaching again after LoadData gives entries added by the fetch the player
				// reference too.
				characterCollection_.AttachPlayer(this);
				isLoadedCharacters = true;
				if (onFinish != null)
				{
					onFinish();
				}
			};
			// This only queues the request; the callback above runs when CommunicationEngine
			// delivers the response.
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		public bool isLoadedWeapons { get; private set; }
		/// <summary>
		/// Follows the same lazy pattern as LoadCharacters, driven by PlayerWeaponGet and the
		/// weapon node.
		/// </summary>
		public void LoadWeapons(Action onFinish = null)
		{
			if (isLoadedWeapons)
			{
				if (onFinish != null)
				{
					onFinish();
				}
				return;
			}
			PlayerWeaponGet command = new PlayerWeaponGet();
			command.onReceiveResponse = (response) =>
			{
				var json = JsonMapper.ToObject(response.json);
				weaponCollection_.LoadData(json["weapon"]);
				// Characters and weapons are both attached again after the weapon data changes.
				characterCollection_.AttachPlayer(this);
				weaponCollection_.AttachPlayer(this);

				isLoadedWeapons = true;
				if (onFinish != null)
				{
					onFinish();
				}
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		public void Update(int now)
		{

		}

		/// <summary>
		/// The name property changes only when the server reports success, which also raises
		/// onNameChange. A failure is logged with the server error. onFinish gets response.success
		/// in both cases.
		/// </summary>
		public void SetName(string name, Action<bool> onFinish)
		{
			var command = new PlayerNameSet();
			command.request.name = name;
			CommunicationEngine.GetInstance().AddCommand(command);
			command.onReceiveResponse = response =>
			{
				if (response.success)
				{
					this.name = name;
				}
				else
				{
					Debug.LogError("failed to set name. " + response.error);
				}
				if (onFinish != null)
				{
					onFinish(response.success);
				}
			};
		}

		/// <summary>
		/// Same flow as SetName, applied to the comment, which raises no event.
		/// </summary>
		public void SetComment(string comment, Action<bool> onFinish)
		{
			var command = new PlayerCommentSet();
			command.request.comment = comment;
			CommunicationEngine.GetInstance().AddCommand(command);
			command.onReceiveResponse = response =>
			{
				if(response.success)
				{
					this.comment = comment;
				}
				else
				{
					Debug.LogError("failed to set name. " + response.error);
				}
				if(onFinish != null)
				{
					onFinish(response.success);
				}
			};
		}

		public event Action<string> onNameChange;
		public event Action<int> onRankChange;
		public event Action<int> onExpChange;
		/// <summary>
		/// Raises rank one step at a time while the next rank's requirement is met and maxRank is
		/// not reached, so onRankChange fires once per step. Example: rank 3, max 10, expAfter 500,
		/// with 300 needed for rank 4 and 600 for rank 5: rank ends at 4. exp is then set to
		/// expAfter even at max rank.
		/// </summary>
		public void UpdateExp(int expAfter)
		{
			// calculate rank
			var maxRank = MasterParameter.GetValue<int>("player_rank_max", 0);
			// If maxRank is not above the current rank, the loop never runs and only exp changes.
			while (rank < maxRank && expAfter >= GetRequiredExpToRank(rank + 1)) // check level up
			{
				rank++;
			}

			exp = expAfter;
		}

		/// <summary>
		/// Passes the caller's after-value straight to the resource's Set; UpdateHc does the same
		/// for HC.
		/// </summary>
		public void UpdateSc(int scAfter)
		{
			sc_.Set(scAfter);
		}

		public void UpdateHc(int hcAfter)
		{
			hc_.Set(hcAfter);
		}

		/// <summary>
		/// Ranks 1 and below need 0 exp without a master lookup. Higher ranks read the exchange
		/// table that maps player rank to required exp.
		/// </summary>
		public int GetRequiredExpToRank(int rank)
		{
			if (rank <= 1)
			{
				return 0;
			}
			return MasterExchange.GetMaxToValueByTypeAndFromValue(Exchange.Type.PlayerRankToRequiredExp, rank);
		}

		/// <summary>
		/// Thin forwarders to the collections; the append methods return whatever the collection
		/// returns.
		/// </summary>
		public void AppendCharacter(int id, int masterObjectId, int weaponId)
		{
			characterCollection_.AppendByMasterObjectId(id, masterObjectId, weaponId);
		}

		public int AppendWeaponByMasterWeaponId(int id, int masterWeaponId)
		{
			return weaponCollection_.AppendByMasterWeaponId(id, masterWeaponId);
		}

		public int AppendMaterial(int masterItemId, int quantity)
		{
			return materialCollection_.Append(masterItemId, quantity);
		}

		public int AppendItem(int masterItemId, int quantity)
		{
			return itemCollection_.Append(masterItemId, quantity);
		}

        #region mission
        /// <summary>
        /// ミッション一覧取得を要求する
        /// </summary>
        /// <param name="onFinish">ミッション一覧取得が完了した時に呼ばれるコールバック</param>
        public void GetCurrentMissionList(Action<ErrorCode, IList<Mission>, MissionBadge> onFinish)
        {
            // Fetches the full current mission list. Unlike the update calls, this one does not
            // touch GameDataManager's mission list.
            var command = new PlayerMissionCurrentAllGet();
            command.onReceiveResponse = response =>
            {
                var missions = new List<Mission>();
                var badge = new MissionBadge();
                var error = ErrorCode.Unknown;

                // Only Error.NONE is handled. Any other server error gives ErrorCode.Unknown with
                // an empty list and a blank badge, and onFinish still runs.
                switch (response.error)
                {
                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        {
                            if (response.missions != null)
                            {
                                for (var i = 0; i < response.missions.Count; ++i)
                                {
                                    var mission = new Mission();
                                    // The numeric type and status are cast directly into the
                                    // Mission enums.
                                    mission.Init((Mission.Type)response.missions[i].type, response.missions[i].masterMissionId, (Mission.Status)response.missions[i].status, response.missions[i].progress, response.missions[i].expireAt, response.missions[i].completedAt, response.missions[i].isNew);
                                    missions.Add(mission);
                                }
                            }

                            // A null missionBadge leaves the badge blank, but the result is still
                            // Ok.
                            if (response.missionBadge != null)
                            {
                                badge.Init(response.missionBadge.normalSum, response.missionBadge.dailySum, response.missionBadge.weeklySum, response.missionBadge.eventSum);
                            }

                            error = ErrorCode.Ok;
                            break;
                        }
                }

                onFinish(error, missions, badge);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// ミッション一覧の更新をサーバーに要求する
        /// </summary>
        /// <param name="type">Mission.Type種別がnullでない項目を更新する</param>
        /// <param name="onFinish">更新が完了した時に呼ばれるコールバック</param>
        public void GetUpdatedMissionList(int type, Action<ErrorCode, IList<Mission>, MissionBadge> onFinish)
        {
            // type is sent as the request's type field.
            var command = new PlayerMissionCurrentUpdatesGet();
            command.request.type = type;
            command.onReceiveResponse = response =>
            {
                var missions = new List<Mission>();
                var badge = new MissionBadge();
                var error = ErrorCode.Unknown;

                switch (response.error)
                {
                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        {
                            if (response.missions != null)
                            {
                                // Server missions go first, then each local mission whose
                                // masterMissionId the server did not send. Example: local ids
                                // 1,2,3 and server ids 2,4 give the merged order 2,4,1,3, with the
                                // server's copy of 2 replacing the local one.
                                var mergedMissions = new List<Mission>();
                                for (var i = 0; i < response.missions.Count; ++i)
                                {
                                    var mission = new Mission();
                                    mission.Init((Mission.Type)response.missions[i].type, response.missions[i].masterMissionId, (Mission.Status)response.missions[i].status, response.missions[i].progress, response.missions[i].expireAt, response.missions[i].completedAt, response.missions[i].isNew);
                                    missions.Add(mission);
                                }

                                // try to merge missions
                                foreach (var mission in missions)
                                {
                                    mergedMissions.Add(mission);
                                }
                                // Matching scans the server list once per local mission, so the
                                // cost grows with local count times server count.
                                foreach (Mission mission in GameDataManager.Instance.missionList.GetMissions())
                                {
                                    var found = false;
                                    foreach(var serverFeedMission in missions)
                                    {
                                        if(serverFeedMission.masterMissionId == mission.masterMissionId)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }

                                    if(!found)
                                    {
                                        mergedMissions.Add(mission);
                                    }
                                }

                                // The shared list is replaced only when the response carried
                                // missions. A null missions field leaves it as it was.
                                GameDataManager.Instance.missionList.UpdateMissionList(mergedMissions);
                            }

                            if (response.missionBadge != null)
                            {
                                badge.Init(response.missionBadge.normalSum, response.missionBadge.dailySum, response.missionBadge.weeklySum, response.missionBadge.eventSum);
                            }

                            error = ErrorCode.Ok;
                            break;
                        }
                }

                // onFinish receives only the server's missions, not the merged list.
                onFinish(error, missions, badge);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// 達成済みミッション一覧取得を要求する
        /// </summary>
        /// <param name="onFinish">達成済みミッション一覧取得が完了した時に呼ばれるコールバック</param>
        public void GetCompletedMissionList(Action<ErrorCode, IList<Mission>> onFinish)
        {
            var command = new PlayerMissionCompletedGet();
            command.onReceiveResponse = response =>
            {
                var missions = new List<Mission>();
                var error = ErrorCode.Unknown;

                switch (response.error)
                {
                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        {
                            if (response.missions != null)
                            {
                                for (var i = 0; i < response.missions.Count; ++i)
                                {
                                    var mission = new Mission();
                                    mission.Init((Mission.Type)response.missions[i].type, response.missions[i].masterMissionId, (Mission.Status)response.missions[i].status, response.missions[i].progress, response.missions[i].expireAt, response.missions[i].completedAt, response.missions[i].isNew);
                                    missions.Add(mission);
                                }

                            }
                            // Sorts by completedAt, newest first, by subtraction. Example: a at
                            // 100 and b at 300 give 300-100 = 200, which is positive, so a goes
                            // after b.
                            missions.Sort((Mission a, Mission b) => { return b.completedAt - a.completedAt; });

                            error = ErrorCode.Ok;
                            break;
                        }
                }

                onFinish(error, missions);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// ミッションの達成獲得を要求する
        /// </summary>
        /// <param name="masterMissionId">ミッションマスターID</param>
        /// <param name="onFinish">獲得が完了した時に呼ばれるコールバック</param>
        public void CompleteMission(int masterMissionId, Action<ErrorCode> onFinish)
        {
            // Wraps the batch overload with a one-element list. The result is the first entry of
            // errors, or Unknown if the server returned no per-mission entries.
            var ids = new List<int>();
            ids.Add(masterMissionId);
            CompleteMission(ids, (List<int> successList, List<ErrorCode> errors) =>
            {
                onFinish(errors.Count > 0 ? errors[0] : ErrorCode.Unknown);
            });
        }

        /// <summary>
        /// 複数ミッションの達成獲得を要求する
        /// </summary>
        /// <param name="masterMissionIds">ミッションマスターIDリスト</param>
        /// <param name="onFinish">獲得が完了した時に呼ばれるコールバック</param>
        public void CompleteMission(List<int> masterMissionIds, Action<List<int>, List<ErrorCode>> onFinish)
        {
            // Maps each per-mission entry to an ErrorCode in response order. Only entries with
            // NONE add their masterMissionId to completedIds, and codes other than the three
            // listed stay Unknown. If the whole response carries an error, both lists are empty.
            var command = new PlayerMissionComplete();
            command.request.masterMissionIds = masterMissionIds;
            command.onReceiveResponse = response =>
            {
                var errors = new List<ErrorCode>();
                var completedIds = new List<int>();

                switch (response.error)
                {
                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        {
                            for (int i = 0; i < response.missions.Count; ++i)
                            {
                                var error = ErrorCode.Unknown;
                                switch ((Jalsato.Service.Noraneco.ServerAPI.Error)response.missions[i].error)
                                {
                                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                                        completedIds.Add(response.missions[i].masterMissionId);
                                        error = ErrorCode.Ok;
                                        break;
                                    case Jalsato.Service.Noraneco.ServerAPI.Error.PLAYER_MISSION_NOT_ACCOMPLISHED:
                                        error = ErrorCode.MissionNotAccomplished;
                                        break;
                                    case Jalsato.Service.Noraneco.ServerAPI.Error.PLAYER_MISSION_ALREADY_COMPLETED:
                                        error = ErrorCode.MissionAlreadyCompleted;
                                        break;
                                    case Jalsato.Service.Noraneco.ServerAPI.Error.PLAYER_MISSION_IS_OUT_OF_PERIOD:
                                        error = ErrorCode.MissionIsOutOfPeriod;
                                        break;
                                }
                                errors.Add(error);
                            }
                            break;
                        }
                }

                onFinish(completedIds, errors);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// ミッションバッチ情報取得を要求する
        /// </summary>
        /// <param name="onFinish">ミッションバッジ情報取得が完了した時に呼ばれるコールバック</param>
        public void GetMissionBadge(Action<ErrorCode, MissionBadge> onFinish)
        {
            // Fetches only the badge. On any error other than NONE, the callback gets Unknown and
            // a blank badge.
            var command = new PlayerMissionBadgeSum();
            command.onReceiveResponse = response =>
            {
                var badge = new MissionBadge();
                var error = ErrorCode.Unknown;

                switch (response.error)
                {
                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        {
                            if (response.missionBadge != null)
                            {
                                badge.Init(response.missionBadge.normalSum, response.missionBadge.dailySum, response.missionBadge.weeklySum, response.missionBadge.eventSum);
                            }

                            error = ErrorCode.Ok;
                            break;
                        }
                }

                onFinish(error, badge);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }

        /// <summary>
        /// ミッション進捗状況を計算を要求する
        /// </summary>
        /// <param name="onFinish">ミッション進捗状況の計算が完了した時に呼ばれるコールバック</param>
        public void UpdateMissionProgress(Action<ErrorCode, IList<Mission>> onFinish)
        {
            // Uses the same merge as GetUpdatedMissionList but returns no badge. Here onFinish may
            // be null.
            var command = new PlayerMissionProgressUpdate();

            command.onReceiveResponse = response =>
            {
                var missions = new List<Mission>();
                var error = ErrorCode.Unknown;

                switch (response.error)
                {
                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        {
                            if (response.missions != null)
                            {
                                var mergedMissions = new List<Mission>();
                                for (var i = 0; i < response.missions.Count; ++i)
                                {
                                    var mission = new Mission();
                                    mission.Init((Mission.Type)response.missions[i].type, response.missions[i].masterMissionId, (Mission.Status)response.missions[i].status, response.missions[i].progress, response.missions[i].expireAt, response.missions[i].completedAt, response.missions[i].isNew);
                                    missions.Add(mission);
                                }

                                // try to merge missions
                                foreach (var mission in missions)
                                {
                                    mergedMissions.Add(mission);
                                }
                                foreach (Mission mission in GameDataManager.Instance.missionList.GetMissions())
                                {
                                    var found = false;
                                    foreach (var serverFeedMission in missions)
                                    {
                                        if (serverFeedMission.masterMissionId == mission.masterMissionId)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }

                                    if (!found)
                                    {
                                        mergedMissions.Add(mission);
                                    }
                                }

                                GameDataManager.Instance.missionList.UpdateMissionList(mergedMissions);
                            }

                            error = ErrorCode.Ok;
                            break;
                        }
                }

                if(onFinish != null)onFinish(error, missions);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }
        #endregion

        #region boost
        /// <summary>
        /// Copies the ten boost fields from the boost node, each value paired with its expiry time.
        /// Any previous Boost object is replaced.
        /// </summary>
        private void LoadBoost(JsonData data)
        {
            boost = new Boost();
            boost.sc = data.TryGetInt("sc");
            boost.scExpireAt = data.TryGetInt("scExpireAt");
            boost.playerExp = data.TryGetInt("playerExp");
            boost.playerExpExpireAt = data.TryGetInt("playerExpExpireAt");
            boost.characterEnhanceMaterial = data.TryGetInt("characterEnhanceMaterial");
            boost.characterEnhanceMaterialExpireAt = data.TryGetInt("characterEnhanceMaterialExpireAt");
            boost.characterEvolveMaterial = data.TryGetInt("characterEvolveMaterial");
            boost.characterEvolveMaterialExpireAt = data.TryGetInt("characterEvolveMaterialExpireAt");
            boost.weaponEvolveMaterial = data.TryGetInt("weaponEvolveMaterial");
            boost.weaponEvolveMaterialExpireAt = data.TryGetInt("weaponEvolveMaterialExpireAt");
        }

        public Boost GetBoost()
        {
            return boost;
        }

        /// <summary>
        /// Validates locally in this order: the item exists and is a boost item, it has a positive
        /// HC price, quantity is positive, and the player has enough HC. The first failure calls
        /// onFinish synchronously with presentId 0.
        /// </summary>
        public void BuyBoostItem(int masterItemId, int quantity, Action<ErrorCode, int> onFinish)
        {
            var command = new PlayerBoostItemBuy();
            var presentId = 0;

            // 引数チェック
            var masterItem = Jalsato.Service.Noraneco.Master.Item.Get(masterItemId);
            if (masterItem == null || masterItem.category != Jalsato.Service.Noraneco.Master.Item.Category.BoostItem)
            {
                Debug.LogError("MasterItem not found: id={0}", masterItemId);
                onFinish(ErrorCode.NotFound, presentId);
                return;
            }

            var masterBoostItem = BoostItem.Get(masterItemId);
            // A buyHc of 0 or less counts as not buyable and is reported as NotFound.
            if (masterBoostItem == null || masterBoostItem.buyHc <= 0)
            {
                Debug.LogError("MasterBoostItem not found: id={0}", masterItemId);
                onFinish(ErrorCode.NotFound, presentId);
                return;
            }

            if (quantity <= 0)
            {
                onFinish(ErrorCode.InvalidQuantity, presentId);
                return;
            }
            // Example: buyHc 50 and quantity 3 give requiredHc 150. With hc.amount 120 the call
            // stops with ResourceInsufficient.
            var requiredHc = masterBoostItem.buyHc * quantity;
            if (requiredHc > hc.amount) // ブーストアイテム購入前にHC不足でないかをチェック
            {
                onFinish(ErrorCode.ResourceInsufficient, presentId);
                return;
            }

            // 楽観的消費のためクライアント側で先に消費
            this.hc.Subtract(requiredHc);
            command.UpdateAfter();

            // サーバへの要求設定
            command.request.masterItemId = masterItemId;
            command.request.quantity = quantity;
            // Every non-NONE response, including unlisted errors, adds requiredHc back to undo the
            // early subtraction. The default case keeps Unknown as the error.
            command.onReceiveResponse = response =>
            {
                var error = ErrorCode.Unknown;
                switch (response.error)
                {
                    case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        // On success the bought quantity is added to the item collection and the
                        // server's presentId is reported.
                        AppendItem(masterItemId, quantity);
                        error = ErrorCode.Ok;
                        presentId = response.presentId;
                        break;
                    case Jalsato.Service.Noraneco.ServerAPI.Error.RESOURCE_INCONSISTENT:
                        this.hc.Add(requiredHc);
                        error = ErrorCode.ResourceInconsistent;
                        break;
                    case Jalsato.Service.Noraneco.ServerAPI.Error.ITEM_NOT_FOUND:
                        this.hc.Add(requiredHc);
                        error = ErrorCode.NotFound;
                        break;
                    case Jalsato.Service.Noraneco.ServerAPI.Error.ITEM_QUANTITY_INVALID:
                        this.hc.Add(requiredHc);
                        error = ErrorCode.InvalidQuantity;
                        break;
                    default:
                        this.hc.Add(requiredHc);
                        break;
                }
                onFinish(error, presentId);
            };

            CommunicationEngine.GetInstance().AddCommand(command);
        }

		/// <summary>
		/// Before sending, checks master data, that the player owns at least one of the item, and
		/// that no boost of the same kind is still running. Any failure calls onFinish
		/// synchronously.
		/// </summary>
		public void UseBoostItem(int masterItemId, Action<ErrorCode, int> onFinish)
		{
			var command = new PlayerBoostItemUse();

			// 引数チェック
			var masterItem = Jalsato.Service.Noraneco.Master.Item.Get(masterItemId);
			if (masterItem == null || masterItem.category != Jalsato.Service.Noraneco.Master.Item.Category.BoostItem)
			{
				Debug.LogError("MasterItem not found: id={0}", masterItemId);
				onFinish(ErrorCode.NotFound, 0);
				return;
			}
			var masterBoostItem = BoostItem.Get(masterItemId);
			if (masterBoostItem == null)
			{
				Debug.LogError("MasterBoostItem not found: id={0}", masterItemId);
				onFinish(ErrorCode.NotFound, 0);
				return;
			}
			var ownItem = this.itemCollection_.TryGet(masterItemId);
			if(ownItem == null || ownItem.quantity < 1)
			{
				onFinish(ErrorCode.NotOwn, 0);
				return;
			}
			var expireAt = 0;
			// eventTime is read from the request as it is when the command is created. The same
			// value later sets the new expiry.
			if(IsEffectedAlready(masterBoostItem, command.request.eventTime, out expireAt))
			{
				onFinish(ErrorCode.ItemEffectDuplicated, expireAt);
				return;
			}

			// サーバへの要求設定
			command.request.masterItemId = masterItemId;
			command.onReceiveResponse = response =>
			{
				var expireAt_ = 0;
                var error = ErrorCode.Unknown;
				switch (response.error)
				{
					case Jalsato.Service.Noraneco.ServerAPI.Error.NONE:
                        // One item is consumed only after the server accepts the use.
                        ownItem.Consume(1);

                        // Example: eventTime 1000 and availableTime 3600 give expireAt_ 4600. Each
                        // boost kind the item provides (a nonzero value) is overwritten with the
                        // item's value and this expiry; kinds with zero keep their current values.
                        expireAt_ = command.request.eventTime + masterBoostItem.availableTime;
						if (masterBoostItem.scBoost != 0)
						{
							boost.sc = masterBoostItem.scBoost;
							boost.scExpireAt = expireAt_;
						}
						if (masterBoostItem.playerExpBoost != 0)
						{
							boost.playerExp = masterBoostItem.playerExpBoost;
							boost.playerExpExpireAt = expireAt_;
						}
						if (masterBoostItem.characterEnhanceMaterialBoost != 0)
						{
							boost.characterEnhanceMaterial = masterBoostItem.characterEnhanceMaterialBoost;
							boost.characterEnhanceMaterialExpireAt = expireAt_;
						}
						if (masterBoostItem.characterEvolveMaterialBoost != 0)
						{
							boost.characterEvolveMaterial = masterBoostItem.characterEvolveMaterialBoost;
							boost.characterEvolveMaterialExpireAt = expireAt_;
						}
						if (masterBoostItem.weaponEvolveMaterialBoost != 0)
						{
							boost.weaponEvolveMaterial = masterBoostItem.weaponEvolveMaterialBoost;
							boost.weaponEvolveMaterialExpireAt = expireAt_;
						}
                        error = ErrorCode.Ok;
						break;
					case Jalsato.Service.Noraneco.ServerAPI.Error.ITEM_NOT_FOUND:
                        error = ErrorCode.NotFound;
						break;
                    // Reports expireAt from the local check, which is 0 here because that check
                    // found no active boost.
                    case Jalsato.Service.Noraneco.ServerAPI.Error.ITEM_EFFECT_DUPLICATED:
                        error = ErrorCode.ItemEffectDuplicated;
						expireAt_ = expireAt;
						break;
				}
				onFinish(error, expireAt_);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Checks the five boost kinds in a fixed order and returns the first that the item
		/// provides and that is still active, meaning a nonzero current value and an expiry
		/// strictly after eventTime. Example: scExpireAt 1000 at eventTime 999 is active and
		/// returns 1000; at eventTime 1000 it is not. expireAt stays 0 whenever false is returned.
		/// </summary>
		private bool IsEffectedAlready(BoostItem.Element masterBoostItem, int eventTime, out int expireAt)
		{
			expireAt = 0;
			if (masterBoostItem.scBoost != 0 && boost.sc != 0 && boost.scExpireAt > eventTime)
			{
				expireAt = boost.scExpireAt;
				return true;
			}
			if (masterBoostItem.playerExpBoost != 0 && boost.playerExp != 0 && boost.playerExpExpireAt > eventTime)
			{
				expireAt = boost.playerExpExpireAt;
				return true;
			}
			if (masterBoostItem.characterEnhanceMaterialBoost != 0 && boost.characterEnhanceMaterial != 0 && boost.characterEnhanceMaterialExpireAt > eventTime)
			{
				expireAt = boost.characterEnhanceMaterialExpireAt;
				return true;
			}
			if (masterBoostItem.characterEvolveMaterialBoost != 0 && boost.characterEvolveMaterial != 0 && boost.characterEvolveMaterialExpireAt > eventTime)
			{
				expireAt = boost.characterEvolveMaterialExpireAt;
				return true;
			}
			if (masterBoostItem.weaponEvolveMaterialBoost != 0 && boost.weaponEvolveMaterial != 0 && boost.weaponEvolveMaterialExpireAt > eventTime)
			{
				expireAt = boost.weaponEvolveMaterialExpireAt;
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Created on first access and reused afterwards; LoadInternal never sets it.
		/// </summary>
		public Expedition expedition { 
			get{
				if(expedition_ == null){
					expedition_ = new Expedition();
				}
				return expedition_;
			}
		}
	
	}
}
#endregion
