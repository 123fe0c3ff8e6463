/*
 * Collects everything needed to start one battle: its mode flags, the quest id and the stage
 * settings read from the quest master, the ground, stage and server JSON, the asset info, and the
 * story episode with its music and story collection. SetQuestId must come before SetBattleRule,
 * GetStageId and IsGuildBattle, because these look up the quest by the stored masterQuestId.
 * SetBattleServerData must come before CreateCharactersDataOfBattleServerData, which edits the
 * parsed server data and writes it back into serverJson. IsCollectData tells whether the JSON
 * strings and the asset info are all present.
 */
namespace Jalsato.Service.Noraneco
{
	public class BattleInfo
	{
		public const string BATTLE_ABBYS_GATE = "battle_abyss_gate";
		public const string BATTLE_PVP = "battle_pvp";
		public const string BATTLE_NPC = "battle_npc";

		/**
		 * バトル区分
		 */
		public enum BattleMode
		{
			Pvp = 1,
			Pve = 2,
			Expedition = 3,
			GuildBattle = 4
		}

		/**
		 * 再生区分
		 */
		public enum PlayMode
		{
			Normal = 0,
			Replay = 1
		}

		/**
		 * ゲーム区分
		 */
		public enum BattleType
		{
			Normal = 0,
			War = 1,
			Extermination = 2,
			Duel = 3,
			Defense = 4,
			HugeBoss = 5
		}

		/**
		 * アタック区分
		 */
		public enum AttackMode
		{
			Offense = 0,
			Defense = 1
		}

		/// <summary>
		/// Until SetModes runs, this holds 0, which matches no BattleMode member, so IsPvpBattle,
		/// IsPveBattle and IsExpedition all return false.
		/// </summary>
		public BattleInfo.BattleMode		battleMode;
		public BattleInfo.PlayMode			playMode;
		public BattleInfo.AttackMode		attackMode;
		public int							npcId;
		public int							playerId;
		public int							worldCityId;
		/// <summary>
		/// Only Retry sets this, to true, and nothing here clears it again.
		/// </summary>
		public bool							isRetryBattle	{get; private set;}
		public string						normalBGM		{get; private set;}
		public string						bossBGM			{get; private set;}
		public int							masterQuestId	{get; private set;}
		public int							stageWeather	{get; private set;}
		public int							stageTimeZone	{get; private set;}
		public int							stageHeatHaze	{get; private set;}
		public string						initData;
		/// <summary>
		/// This stores the raw int from the quest master and is compared against BattleType values
		/// cast to int. It stays 0 (Normal) until SetBattleRule runs.
		/// </summary>
		public int							battleType		{get; private set;}
		public int							timeLimit		{get; private set;}
		public bool							isConquestBoss;
		public bool							isDebugMode;
		/// <summary>
		/// GetDifficulty returns this only when battleMode is GuildBattle.
		/// </summary>
		public int 							guildBattleDifficulty = 1;

		/// <summary>
		/// This is filled by the episode load callback or by SetStoryCollection, and
		/// GetStoryCollection hides it while hasStoryCollection is false.
		/// </summary>
		StoryCollection						storyCollection;

		public string						groundsJson;
		public Jalsato.Service.Noraneco.GameData.Helper helper;
		public bool							skipStory;
		public bool							isFirstTime;
		public bool							hasStoryCollection;
		public bool							hasBattleStoryPiece;
		public bool							isStoryCollectionReady;

		Jalsato.Service.Noraneco.Master.StoryEpisode.Element _masterStoryEpisode;
		public string						stageJson;
		public string						serverJson;

		/**
		 * コンストラクタ
		 */
		public BattleInfo()
		{
		}

		/**
		 * 戦闘のリトライをセットする
		 */
		public void Retry()
		{
			this.isRetryBattle = true;
		}

		/**
		 * クエストIDをセットする
		 */
		public void SetQuestId(int questId)
		{
			// The quest id has to be stored first, because all three setters below read it back
			// through GetQuestId.
			this.masterQuestId = questId;
			this.SetStageWeather();
			this.SetStageTimeZone();
			this.SetStageHeatHaze();
		}

		/**
		 * クエストの天気をセットする
		 */
		public void SetStageWeather()
		{
			this.stageWeather = Jalsato.Service.Noraneco.Master.MasterQuest.GetWeather( this.GetQuestId() );
		}

		/**
		 * クエストの時間帯をセットする
		 */
		public void SetStageTimeZone()
		{
			this.stageTimeZone = Jalsato.Service.Noraneco.Master.MasterQuest.GetTimeZone( this.GetQuestId() );
		}

		/**
		 * クエストの陽炎演出をセットする
		 */
		public void SetStageHeatHaze()
		{
			this.stageHeatHaze = Jalsato.Service.Noraneco.Master.MasterQuest.GetHeatHaze( this.GetQuestId() );
		}

		/**
		 * 地形情報をセットする
		 * 
		 * @param	地形情報(JSON)
		 */
		public void SetBattleGroundData( string json )
		{
			this.groundsJson = json;
		}

		/**
		 * バトル情報がそろっているかどうか
		 * @return すべてそろっていたらTrue
		 */
		public bool IsCollectData()
		{
			// Only serverJson is tested, not serverData. For example, an empty groundsJson, or
			// assetInfo still null because SetAssetInfo was never called, gives false.
			if( string.IsNullOrEmpty(groundsJson) == true || string.IsNullOrEmpty(stageJson) == true || string.IsNullOrEmpty(serverJson) == true || this.assetInfo == null )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// This BATTLE is TUTORIAL BATTLE?
		/// </summary>
		/// <returns>If TUTORIAL BATTLE, return true. otherwise return false.</returns>
		public bool IsTutorialStage()
		{
			if ( _masterStoryEpisode == null )
			{
				return false;
			}
			// The episode id decides it, through the TutorialManager singleton, so a battle
			// without an episode is never a tutorial.
			return Singleton<TutorialManager>.Instance.IsTutorialStage(_masterStoryEpisode.id);
		}

		/**
		 * エピソードマスターをセットする
		 */
		public Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode
		{
			get { return this._masterStoryEpisode; }
			set
			{
				// Assigning null stores null, but it leaves normalBGM, bossBGM and the story flags
				// as they were.
				this._masterStoryEpisode = value;

				if ( this._masterStoryEpisode != null )
				{
					// 通常BGM
					this.normalBGM = Jalsato.Service.Noraneco.Master.MasterSound.GetAssetName( this._masterStoryEpisode.masterSoundId1 );
					if ( string.IsNullOrEmpty( this.normalBGM ) == true )
					{
						// ない時はデフォルトの通常戦闘曲
						this.normalBGM = Jalsato.Service.Noraneco.Master.MasterSound.GetAssetName( 2 );
					}

					// ボスBGM
					this.bossBGM = Jalsato.Service.Noraneco.Master.MasterSound.GetAssetName( this._masterStoryEpisode.masterSoundId2 );
					if ( string.IsNullOrEmpty( this.bossBGM ) == true )
					{
						// ない時はデフォルトのボス戦闘曲
						this.bossBGM = Jalsato.Service.Noraneco.Master.MasterSound.GetAssetName( 5 );
					}

					if ( this._masterStoryEpisode.episodeSkitId != 0 )
					{
						// This is set before the load finishes. Until the callback runs,
						// GetStoryCollection returns whatever storyCollection already holds (null
						// on a fresh instance). isStoryCollectionReady is what marks that the load
						// has completed.
						hasStoryCollection = true;
						StoryboardUtility.LoadStoryboard(_masterStoryEpisode.episodeSkitId, StoryCollectionType.Episode, (StoryCollection board) => 
					    {
							// A null board counts as no story, so callers waiting for the load go on.
							if ( this != null && board != null )
							{
								this.storyCollection = board;
								// This reads the property when the callback runs, so if another
								// episode is assigned while the load is pending, the id comes from
								// the newer episode.
								this.storyCollection.masterStoryEpisodeId = masterStoryEpisode.id;	
								// This is true when the collection has any of the three in-battle
								// dialogue types: start, end or performance.
								this.hasBattleStoryPiece = this.storyCollection.ContainsDialogue(StoryCommands.DialogueType.InBattleStart) || this.storyCollection.ContainsDialogue(StoryCommands.DialogueType.InBattleEnd)|| this.storyCollection.ContainsDialogue(StoryCommands.DialogueType.InBattlePerformance);
								this.isStoryCollectionReady = true;
							}
							else
							{
								// isStoryCollectionReady is left untouched here, so code that
								// waits on it should also check hasStoryCollection.
								hasStoryCollection = false;
							}
						});
					}
					else
					{
						hasStoryCollection = false;
					}
				}
			}
		}

		public void SetStoryCollection(StoryCollection collection)
		{
			// hasStoryCollection is not changed, so GetStoryCollection still returns null unless
			// an episode with a skit id set that flag.
			this.storyCollection = collection;
			this.isStoryCollectionReady = true;		
		}

		public StoryCollection GetStoryCollection()
		{
			if (!hasStoryCollection)
			{
				return null;
			}
			return this.storyCollection;
		}

		/**
		 * バトルステージJSONをセットする
		 * 
		 * @param	stage.json
		 */
		public void SetBattleStageData( string json )
		{
			this.stageJson = json;
		}

		public Jalsato.Service.Noraneco.GameData.Battle.ServerData serverData	{get; private set;}
		/**
		 * サーバ戦闘JSONをセットする
		 * 
		 * @param	server.json
		 */
		public void SetBattleServerData( string json )
		{
			this.serverJson = json;
			// The parsed data is kept next to the raw JSON, and
			// CreateCharactersDataOfBattleServerData later changes it and serializes it back.
			this.serverData = Jalsato.Service.Noraneco.GameData.Battle.ServerData.Load( json );
		}

		/**
		 * バトルサーバー戦闘JSONのキャラクターデータを作成する
		 * 
		 * @param	女神のオブジェクト管理ID 1
		 * @param	女神のオブジェクト管理ID 2
		 * @param	女神のオブジェクト管理ID 3
		 * @param	助っ人のオブジェクト管理ID
		 */
		public void CreateCharactersDataOfBattleServerData( int masterObjectId1, int masterObjectId2, int masterObjectId3, int masterObjectId4 )
		{
			// Slots 1 to 3 are built as non-helpers and slot 4 as the helper. A slot whose id
			// fails is dropped, so for (10, 0, 12, 0), with 10 and 12 found in the masters, the
			// array has two characters with ids 1 and 3.
			System.Collections.Generic.List<Jalsato.Service.Noraneco.GameData.Battle.Character> list = new System.Collections.Generic.List<Jalsato.Service.Noraneco.GameData.Battle.Character>();
			Jalsato.Service.Noraneco.GameData.Battle.Character helper1 = this.CreateCharacterDataOfBattleServerData( masterObjectId1, 1, false );
			if ( helper1 != null )
			{
				list.Add( helper1 );
			}
			Jalsato.Service.Noraneco.GameData.Battle.Character helper2 = this.CreateCharacterDataOfBattleServerData( masterObjectId2, 2, false );
			if ( helper2 != null )
			{
				list.Add( helper2 );
			}
			Jalsato.Service.Noraneco.GameData.Battle.Character helper3 = this.CreateCharacterDataOfBattleServerData( masterObjectId3, 3, false );
			if ( helper3 != null )
			{
				list.Add( helper3 );
			}
			Jalsato.Service.Noraneco.GameData.Battle.Character helper4 = this.CreateCharacterDataOfBattleServerData( masterObjectId4, 4, true );
			if ( helper4 != null )
			{
				list.Add( helper4 );
			}
			// The whole character array is replaced, and serverJson is written again so that it
			// stays in step with serverData. This needs serverData to have been set by
			// SetBattleServerData.
			this.serverData.player.characters = list.ToArray();
			this.serverJson = LitJson.JsonMapper.ToJson( this.serverData );
		}

		Jalsato.Service.Noraneco.GameData.Battle.Character CreateCharacterDataOfBattleServerData( int masterObjectId, int index, bool isHelper = false )
		{
			// This returns null for an id of 0 or less, for an id missing from the object master,
			// or for an object whose weapon is missing from the weapon master.
			if ( masterObjectId <= 0 )
			{
				return null;
			}
			Jalsato.Service.Noraneco.Master.Object.Element object_element = Jalsato.Service.Noraneco.Master.Object.Get( masterObjectId );
			if ( object_element == null )
			{
				return null;
			}
			Jalsato.Service.Noraneco.Master.Weapon.Element weapon_element = Jalsato.Service.Noraneco.Master.Weapon.Get( object_element.masterWeaponId );
			if ( weapon_element == null )
			{
				return null;
			}
			Jalsato.Service.Noraneco.GameData.Battle.Character character = new Jalsato.Service.Noraneco.GameData.Battle.Character();
			// The slot index (1 to 4) is used as both the character id and the weapon id.
			character.id = index;
			character.masterObjectId = masterObjectId;
			character.level = 1;
			// Stats come from the master's maximum values at level 1. HP starts full and SP
			// percent starts at 0.
			character.hp = object_element.hpMax;
			character.hpMax = object_element.hpMax;
			character.spCharge = object_element.spChargeMax;
			character.spPercent = 0;
			character.attack = object_element.attackMax;
			character.defense = object_element.defenseMax;
			character.critical = object_element.criticalMax;
			character.activeSkillLevel = 1;
			System.Collections.Generic.List<int> passive_skill_id_list = new System.Collections.Generic.List<int>();
			// All three passive skill ids are copied as stored, with no filtering.
			passive_skill_id_list.Add( object_element.masterPassiveSkillId1 );
			passive_skill_id_list.Add( object_element.masterPassiveSkillId2 );
			passive_skill_id_list.Add( object_element.masterPassiveSkillId3 );
			character.masterPassiveSkillIds = passive_skill_id_list.ToArray();
			character.passiveSkillLevel = 1;
			Jalsato.Service.Noraneco.GameData.Battle.Weapon weapon = new Jalsato.Service.Noraneco.GameData.Battle.Weapon();
			weapon.id = index;
			weapon.masterWeaponId = object_element.masterWeaponId;
			weapon.attack = weapon_element.attackMax;
			weapon.level = 1;
			weapon.passiveSkillLevel = 1;
			character.weapon = weapon;
			character.helper = isHelper;
			return character;
		}

		/**
		 * バトル設定情報を作成する
		 */
		public void SetBattleRule()
		{
			// Both values are cached from the quest master, so SetQuestId must run first, or quest
			// 0 is looked up.
			this.battleType = Jalsato.Service.Noraneco.Master.MasterQuest.GetBattleType( this.GetQuestId() );
			this.timeLimit = Jalsato.Service.Noraneco.Master.MasterQuest.GetTimeLimit( this.GetQuestId() );
		}

		/**
		 * 共通定義のアセット情報
		 */
		public Jalsato.Service.Noraneco.GameData.Battle.Assets assetInfo {get; private set;}
		public void SetAssetInfo( string json )
		{
			// IsCollectData treats the battle as incomplete until this has produced a non-null
			// result.
			this.assetInfo = Jalsato.Service.Noraneco.GameData.Battle.Assets.Load( json );
		}

		/**
		 * バトル区分をセットする
		 */
		public void SetModes( BattleInfo.BattleMode battleMode, BattleInfo.PlayMode playMode, BattleInfo.AttackMode attackMode )
		{
			this.battleMode = battleMode;
			this.playMode = playMode;
			this.attackMode = attackMode;
		}

		/**
		 * 対人戦かどうか
		 */
		public bool IsPvpBattle()
		{
			return ( this.battleMode == BattleInfo.BattleMode.Pvp );
		}

		/**
		 * 対戦相手NPCかどうか
		 */
		public bool IsPveBattle()
		{
			return ( this.battleMode == BattleInfo.BattleMode.Pve );
		}

		/**
		 * 防衛バトルかどうか
		 */
		public bool IsDefenseBattle()
		{
			// This reads the battleType cached by SetBattleRule, while IsGuildBattle looks the
			// quest up again on each call.
			return ( this.battleType == (int)BattleInfo.BattleType.Defense );
		}

		/**
		 * 勢力クエストかどうか
		 */
		public bool IsExpedition()
		{
			return ( this.battleMode == BattleInfo.BattleMode.Expedition );
		}

		/**
		 * 聖戦かどうか
		 */
		public bool IsGuildBattle()
		{
			// The result depends only on the quest's battle type being Duel, not on battleMode.
			int battle_type = Jalsato.Service.Noraneco.Master.MasterQuest.GetBattleType( this.GetQuestId() );
			return battle_type == (int)BattleInfo.BattleType.Duel;
		}

		/**
		 * リプレイかどうか
		 */
		public bool IsReplay()
		{
			return ( this.playMode == BattleInfo.PlayMode.Replay );
		}

		/**
		 * 自分が攻撃側ならばtrue
		 */
		public bool IsOffense()
		{
			return ( this.attackMode == BattleInfo.AttackMode.Offense );
		}

		/**
		 * 巨大ボスの出現が決まっていたらtrue
		 */
		public bool ExistsHugeBoss()
		{
			// Like IsDefenseBattle, this is false until SetBattleRule has cached the battle type.
			return ( this.battleType == (int)BattleInfo.BattleType.HugeBoss );
		}

		/**
		 * クエストIDを取得する
		 */
		public int GetQuestId()
		{
			return this.masterQuestId;
		}

		/**
		 * ステージIDを取得する
		 */
		public int GetStageId()
		{
			return Jalsato.Service.Noraneco.Master.MasterQuest.GetStageId( this.GetQuestId() );
		}

		/**
		 * クエスト難易度を取得する
		 */
		public int GetDifficulty()
		{
			// Every mode other than GuildBattle gives 0.
			switch ( this.battleMode )
			{
				case BattleMode.GuildBattle:
					// 聖戦ならばトップページから渡された難易度を返す
					return this.guildBattleDifficulty;
			}
			return 0;
		}

		/**
		 * 助っ人のプレイヤーIDを取得する
		 */
		public int GetHelperPlayerId()
		{
			if ( this.helper != null )
			{
				// Without a helper, both helper getters return 0.
				return this.helper.playerId;
			}
			return 0;
		}

		/**
		 * 助っ人オブジェクトIDを取得する
		 */
		public int GetHelperPlayerObjectId()
		{
			if ( this.helper != null )
			{
				return this.helper.character.playerObjectId;
			}
			return 0;
		}

		/**
		 * 文字列へ変換
		 */
		public override string ToString()
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			// Building the string queries the quest master through GetStageId.
			text.Append( "stageId=" + GetStageId() );
			text.Append( ", worldCityId=" + this.worldCityId );
			text.Append( ", isConquestBoss=" + this.isConquestBoss );
			text.Append( "\n server.json=\n" + this.serverJson );
			text.Append( "\n stage.json=\n" + this.stageJson );
			return text.ToString();
		}
	}
}
