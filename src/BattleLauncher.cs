/*
 * Prepares a battle by sending the start request that fits the battle kind in battleInfo, then
 * waiting in a coroutine for the server's JSON and the stage's asset bundles before setting
 * BattleDataReady. Each response handler stores the JSON in battleInfo and records the quest id.
 * It also moves the private state to WaitingDownloadOtherCategory. Update must then be called
 * repeatedly: it waits for AssetLoader.allAssetsReady and then advances the state one stage per
 * call until Done, which isPreparedBattle reports. The static Request methods wrap the start and
 * finish API commands and pass each response's JSON to the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Jalsato.Service.Noraneco
{
	public class BattleLauncher
	{
		/// <summary>
		/// Update has no step for Idle or WaitResponse, so only a response handler moves the
		/// launcher past them; from WaitingDownloadOtherCategory on, each later stage lasts one
		/// Update call.
		/// </summary>
		enum PrepareBattleState
		{
			Idle,
			WaitResponse,
			WaitingDownloadOtherCategory,
			WaitingAssetPreload,
			WaitingBattleEngine,
			Done,
		}

		public BattleInfo battleInfo;
		PrepareBattleState state;
		int worldCityId;

		public bool isPreparedBattle{ get{ return state == PrepareBattleState.Done; } }

		public bool isNewJsonMapReady = false;
		public bool isNewJsonStageReady = false;
		/// <summary>
		/// Set only at the very end of PrepareBattleAsync; it stays false when the episode is
		/// missing or Stage.SetBattleInfo rejects battleInfo.
		/// </summary>
		public bool BattleDataReady = false;

		public void Update()
		{
			switch(state)
			{
			case PrepareBattleState.WaitResponse:
				break;
			case PrepareBattleState.WaitingDownloadOtherCategory:
				// Stays in this state across frames until AssetLoader reports that all assets are
				// ready.
				if(AssetLoader.allAssetsReady)
				{
					OnDownloadEnd();
				}
				break;
			case PrepareBattleState.WaitingAssetPreload:
				OnPreloadEnd();
				break;
			case PrepareBattleState.WaitingBattleEngine:
				OnPrepareEnd();
				break;
			}
		}

		/// <summary>
		/// Runs as a coroutine; the local battleDataReady is captured by the response lambdas,
		/// which is how the wait loop below learns that the server answered.
		/// </summary>
		public IEnumerator PrepareBattleAsync()
		{
			bool battleDataReady = false;

			// Without an episode there is nothing to request: an error popup is shown, one of
			// whose callbacks restarts through NoranecoMain, and the coroutine ends with
			// BattleDataReady still false.
			if(battleInfo.masterStoryEpisode == null)
			{
				ErrorPopup.Show(ErrorType.Data, 2001, string.Empty,
					() => { }, () => { NoranecoMain.Instance.Restart(false); }, () => { });
				yield break;
			}

			if(battleInfo.IsPveBattle())
			{
				int masterStoryEpisodeId = battleInfo.masterStoryEpisode.id;
				int helperPlayerId = battleInfo.GetHelperPlayerId();
				int helperPlayerObjectId = battleInfo.GetHelperPlayerObjectId();

				RequestPveStart(masterStoryEpisodeId, helperPlayerId, helperPlayerObjectId, (string json) =>
				{
					battleDataReady = true;

					OnJsonRecieved(masterStoryEpisodeId, json);
				});
			}
			else if(battleInfo.IsExpedition())
			{
				int masterStoryEpisodeId = battleInfo.masterStoryEpisode.id;

				RequestExpeditionStart(masterStoryEpisodeId, (string json) =>
				{
					battleDataReady = true;

					OnJsonRecieved(masterStoryEpisodeId, json);
				});
			}
			else if(battleInfo.IsGuildBattle())
			{
				int masterStoryEpisodeId = battleInfo.masterStoryEpisode.id;
				int difficulty = battleInfo.GetDifficulty();

				RequestGuildBattleStart(masterStoryEpisodeId, difficulty, (string json) =>
				{
					battleDataReady = true;

					OnJsonRecieved(masterStoryEpisodeId, json);
				});
			}
			else
			{
				int stageId = battleInfo.GetStageId();

				RequestPvpStart(battleInfo.npcId, battleInfo.playerId, battleInfo.worldCityId, stageId, (string json) =>
				{
					battleDataReady = true;

					battleInfo.SetBattleServerData(json);

					state = PrepareBattleState.WaitingDownloadOtherCategory;

					int questId = 0;
					if(battleInfo.masterStoryEpisode != null)
					{
						questId = MasterStoryEpisode.GetMasterQuestId(battleInfo.masterStoryEpisode.id);
					}

					battleInfo.SetQuestId(questId);
				});
			}

			// Only a response handler sets battleDataReady, so nothing below runs until the server
			// answers.
			while(!battleDataReady)
			{
				yield return null;
			}

			//安全対策
			Stage.LoadAssetBundlesOfStageInfo(battleInfo.GetStageId());

			// The stage's asset bundles are requested only after the server data has arrived, and
			// SetBattleInfo below runs only once all of them report loaded.
			while(!Stage.IsLoadedAssetBundlesOfStageInfo())
			{
				yield return null;
			}

			// A false return ends the coroutine here, so BattleDataReady stays false.
			if(!Stage.SetBattleInfo(battleInfo))
			{
				yield break;
			}

			while(!battleDataReady)
			{
				yield return null;
			}

			BattleDataReady = true;
		}

		/// <summary>
		/// Shared handler for PvE, expedition and guild responses. It stores the JSON first, then
		/// switches state so Update starts waiting for assets. It updates the episode status
		/// through StoryUtility with false, and sets the quest id from the episode's master quest.
		/// </summary>
		void OnJsonRecieved(int masterStoryEpisodeId, string json)
		{
			battleInfo.SetBattleServerData(json);

			state = PrepareBattleState.WaitingDownloadOtherCategory;

			StoryUtility.Instance.UpdateEpisodeStatus(masterStoryEpisodeId, false);

			battleInfo.SetQuestId(MasterStoryEpisode.GetMasterQuestId(masterStoryEpisodeId));
		}

		/// <summary>
		/// These three each advance state by one stage when Update calls them, so going from the
		/// download wait to Done takes at least three Update calls.
		/// </summary>
		void OnDownloadEnd()
		{
			state = PrepareBattleState.WaitingAssetPreload;
		}

		void OnPreloadEnd()
		{
			state = PrepareBattleState.WaitingBattleEngine;
		}

		void OnPrepareEnd()
		{
			state = PrepareBattleState.Done;
		}

		/// <summary>
		/// Queues a PvE start command with stageId left at 0; onReceive gets only the response's
		/// JSON, once CommunicationEngine delivers the response.
		/// </summary>
		public static void RequestPveStart(int masterStoryEpisodeId, int helperPlayerId, int helperPlayerObjectId, Action<string> onReceive)
		{
			BattlePveStart action = new BattlePveStart();
			action.request.masterStoryEpisodeId = masterStoryEpisodeId;
			action.request.stageId = 0;
			// The deck is whichever one is current in GameDataManager when the request is built,
			// not when the battle starts.
			action.request.deckId = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck().id;
			action.request.helperPlayerId= helperPlayerId;
			action.request.helperPlayerObjectId= helperPlayerObjectId;
			action.onReceiveResponse = (BattlePveStart.Response response) =>
			{
				onReceive(response.json);
			};

			CommunicationEngine.GetInstance().AddCommand(action);
		}

		/// <summary>
		/// Unlike PvE and guild starts, no deck or helper is sent for an expedition.
		/// </summary>
		public static void RequestExpeditionStart(int masterStoryEpisodeId, Action<string> onReceive)
		{
			ExpeditionBattleStart action = new ExpeditionBattleStart();
			action.request.masterStoryEpisodeId = masterStoryEpisodeId;
			action.request.stageId = 0;
			action.onReceiveResponse = (ExpeditionBattleStart.Response response) =>
			{
				onReceive(response.json);
			};

			CommunicationEngine.GetInstance().AddCommand(action);
		}

		/// <summary>
		/// The caller's difficulty is sent as questLevel, together with the current deck.
		/// </summary>
		public static void RequestGuildBattleStart(int masterStoryEpisodeId, int difficulty, Action<string> onReceive)
		{
			GuildBattleStart action = new GuildBattleStart();
			action.request.masterStoryEpisodeId = masterStoryEpisodeId;
			action.request.stageId = 0;
			action.request.deckId = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck().id;
			action.request.questLevel = difficulty;
			action.onReceiveResponse = (GuildBattleStart.Response response) =>
			{
				onReceive(response.json);
			};

			CommunicationEngine.GetInstance().AddCommand(action);
		}

		public static void RequestPvpStart(int targetNpcId, int targetPlayerId, int targetWorldCityId, int stageId, Action<string> onReceive)
		{
			// PVP機能を削除のため、非対応
			throw new NoranecoException("Not Support", false, 0f);
		}

		public static void RequestPvpFinish(string battleResult, Action<string> onReceive)
		{
			// PVP機能を削除のため、非対応
			throw new NoranecoException("Not Support", false, 0f);
		}

		/// <summary>
		/// Finish requests pass the battle result string through unchanged and hand back the
		/// response JSON; PvE, expedition and guild each use their own command type.
		/// </summary>
		public static void RequestPveFinish(string battleResult, Action<string> onReceive)
		{
			BattlePveFinish action = new BattlePveFinish();
			action.request.result = battleResult;
			action.onReceiveResponse = (BattlePveFinish.Response response) =>
			{
				onReceive(response.json);
			};

			CommunicationEngine.GetInstance().AddCommand(action);
		}

		public static void RequestExpeditionFinish(string battleResult, Action<string> onReceive)
		{
			ExpeditionBattleFinish action = new ExpeditionBattleFinish();
			action.request.result = battleResult;
			action.onReceiveResponse = (ExpeditionBattleFinish.Response response) =>
			{
				onReceive(response.json);
			};

			CommunicationEngine.GetInstance().AddCommand(action);
		}

		public static void RequestGuildBattleFinish(string battleResult, Action<string> onReceive)
		{
			GuildBattleFinish action = new GuildBattleFinish();
			action.request.result = battleResult;
			action.onReceiveResponse = (GuildBattleFinish.Response response) =>
			{
				onReceive(response.json);
			};

			CommunicationEngine.GetInstance().AddCommand(action);
		}
	}
}
