/*
 * Builds the player's story progress as a tree in which Story holds Parts, each Part holds
 * Chapters and each Chapter holds Episodes. The tree is created from master data and matched to
 * server JSON by master ids. A node with no JSON derives its state from its parent's completion or
 * from the "from" prerequisite links, which it looks up through StoryUtility.Instance.
 * Part.CheckStatus recalculates every chapter, each chapter recalculates its episodes, and the
 * results are folded back up as counts. Story queues server commands, loads the response, builds
 * episode order tables and registers itself with StoryUtility.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
	public partial class Player
	{
		/// <summary>
		/// Chapterです。話のまとまり。
		/// </summary>
		public class Chapter : StoryDataNode
		{
			/// <summary>
			/// 各Episode一覧です。
			/// </summary>
			public List<Episode> episodes { get { return episodes_;  } }
			/// <summary>
			/// Starts as a non-null list so episodes is safe to read before Load replaces it.
			/// </summary>
			private List<Episode> episodes_ = new List<Episode>();

			/// <summary>
			/// このチャプターが所属するパートです。
			/// </summary>
			public Part part { get { return part_; } }
			private Part part_;

			/// <summary>
			/// チャプターのマスター情報です。
			/// </summary>
			public Jalsato.Service.Noraneco.Master.StoryChapter.Element masterStoryChapter { get {return masterStoryChapter_; } }
			private Jalsato.Service.Noraneco.Master.StoryChapter.Element masterStoryChapter_;

			/// <summary>
			/// 現在の状態を再計算します。
			/// </summary>
			public void CheckStatus()
			{
				// Clear counts as done and Complete as complete, while Playable and New both count
				// as play; Disable is not counted.
				int done = 0, complete = 0, play = 0;
				foreach (var episode in episodes_)
				{
					episode.CheckStatus();
					switch (episode.currentState)
					{
						case StoryNodeState.Clear:
							done++;
							break;
						case StoryNodeState.Complete:
							complete++;
							break;
						case StoryNodeState.Playable:
							play++;
							break;
						case StoryNodeState.New:
							play++;
							break;
					}
				}

				// Checks run in order. All Complete gives Complete, all Clear or Complete gives
				// Clear, no playable episode gives Disable, exactly one gives New, and more than
				// one gives Playable. For Clear, Complete and New: done 1, complete 1, play 1, so
				// the result is New. An empty chapter matches the first test and becomes Complete.
				if (complete == episodes_.Count)
					currentState = StoryNodeState.Complete;
				else if ((done + complete) == episodes_.Count)
					currentState = StoryNodeState.Clear;
				else if (play == 0)
					currentState = StoryNodeState.Disable;
				else if (play == 1)
					currentState = StoryNodeState.New;
				else
					currentState = StoryNodeState.Playable;
			}

			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// </summary>
			public static Chapter LoadData(
				JsonData data,
				Part parent,
				Jalsato.Service.Noraneco.Master.StoryChapter.Element master
			)
			{
				Chapter result = new Chapter();
				result.Load(data, parent, master);
				return result;
			}

			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// </summary>
			private void Load(JsonData data, Part parent, Jalsato.Service.Noraneco.Master.StoryChapter.Element master)
			{
				part_ = parent;
				episodes_ = new List<Episode>();
				masterStoryChapter_ = master;

				//マスター読み込んでからエピをつくる
				if (data != null)
				{
					// The JSON flag "completed" takes precedence over "cleared". Data with neither
					// flag gives Disable, which a later CheckStatus can raise. With no data and an
					// incomplete part, currentState is left as it was.
					if ((bool)data["completed"])
					{
						currentState = StoryNodeState.Complete;
					}
					else if ((bool)data["cleared"])
					{
						currentState = StoryNodeState.Clear;
					}
					else
					{
						currentState = StoryNodeState.Disable;
					}
				}
				else if (part_.IsComplete())
				{
					// パートが完了していればチャプターも完了
					currentState = StoryNodeState.Complete;
				}

				JsonData episodesData = null;
				if (data != null)
					episodesData = data["episodes"];

				// episodeを生成
				id = masterStoryChapter_.id;
				// Episodes follow the master order. For each master episode, the episode JSON is
				// scanned for the first entry whose masterStoryEpisodeId matches. With no match,
				// Episode.LoadData gets null and the episode derives its own state.
				var episodesMaster = MasterStoryEpisode.GetByMasterStoryChapterId(masterStoryChapter_.id);
				foreach (var episodeMaster in episodesMaster)
				{
					JsonData episodeData = null;
					if (episodesData != null)
					{
						for (int i=0; i<episodesData.Count; i++)
						{
							var episodeData_ = episodesData[i];
							if ((int)episodeData_["masterStoryEpisodeId"] == episodeMaster.id)
							{
								episodeData = episodesData[i];
								break;
							}
						}
					}
					Episode episode = Episode.LoadData(episodeData, this, episodeMaster);
					episodes_.Add(episode);
				}
			}

			/// <summary>
			/// 完了したチャプターであることをマークする
			/// （Chapterデータが取れていない)
			/// </summary>
			public void MarkChapterComplete()
			{
				// Part.Load calls this after the chapter is loaded, so it overrides a state read
				// from chapter JSON. Episodes that already exist keep the states they derived.
				currentState = StoryNodeState.Complete;
			}

			public void UpdateStatus() { }

			/// <summary>
			/// Returns true only when every episode's missions are complete, so an empty chapter
			/// returns true.
			/// </summary>
			public bool IsMissionCompleted()
			{
				foreach (var e in episodes_)
				{
					if(!e.IsMissionCompleted())
					{
						return false;
					}
				}
				return true;
			}
		}

		public class Episode : StoryDataNode
		{
			/// <summary>
			/// Every quest mission got.
			/// </summary>
			private static readonly int[] completeState = new int[] { 1, 1, 1 };
			/// <summary>
			/// Both static arrays may be shared through missionStates by many episodes. Code here
			/// therefore replaces missionStates with a new array and never writes into its
			/// elements.
			/// </summary>
			private static readonly int[] initState = new int[3];
			public int[] missionStates = initState;

			// マスター情報
			public Master.StoryEpisode.Element masterStoryEpisode { get { return masterStoryEpisode_; } }
			private Master.StoryEpisode.Element masterStoryEpisode_;

			public Chapter chapter { get { return chapter_; } }
			private Chapter chapter_;

			/// <summary>
			/// Both lists are created only when InitStatus receives data. Otherwise GetBossHp and
			/// GetBossMaxHp return null.
			/// </summary>
			private List<int> bossHp;
			private List<int> bossMaxHp;

			public IList<int> GetBossHp()
			{
				return bossHp;
			}

			public IList<int> GetBossMaxHp()
			{
				return bossMaxHp;
			}

			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// EpisodeUpdate後はこっちのステータスは見ない
			/// </summary>
			public static Episode LoadData(
				JsonData data,
				Chapter parent,
				Master.StoryEpisode.Element master
			)
			{
				Episode result = new Episode();
				result.Load(data, parent, master);
				return result;
			}

			/// <summary>
			/// 現在の状態を再計算します。
			/// </summary>
			public void CheckStatus()
			{
				// The Disable branch can only raise the state to New, and the else branch can only
				// lower it to Disable. An expedition episode becomes New when the expedition
				// episode named by from is done. Any other episode needs its episode, chapter and
				// part prerequisites all done. A from of 0 means no prerequisite, and a nonzero
				// from whose node cannot be found counts as not done.
				if(currentState == StoryNodeState.Disable)
				{
					// EpisodeDataでなければ、親のデータなども見ない
					bool isExpedition = masterStoryEpisode.type == (int)StoryEpisode.EpisodeType.Expedition;
					if(isExpedition)
					{
						var expedition = StoryUtility.Instance.GetExpeditionEpisodeById(masterStoryEpisode.from);

						if(expedition != null && expedition.IsDone())
						{
							currentState = StoryNodeState.New;
						}
					}
					else
					{
						// フレーバーテキストからのNEW表示は全部New
						bool chapterDone = true;
						bool partDone = true;
						bool episodeDone = true;

						if(masterStoryEpisode.from > 0)
						{
							var from = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisode.from);
							if(from != null)
								episodeDone = from.IsDone();
							else
								episodeDone = false;
						}

						if (chapter.masterStoryChapter.from > 0)
						{
							var fromChapter = StoryUtility.Instance.GetChapterDataById(chapter.masterStoryChapter.from);
							if (fromChapter != null)
								chapterDone = fromChapter.IsDone();
							else
								chapterDone = false;
						}

						if(chapter.part.masterStoryPart.from > 0)
						{
							// 前のpart
							var fromPart = StoryUtility.Instance.GetPartDataById(chapter.part.masterStoryPart.from);
							if(fromPart != null)
								partDone = fromPart.IsDone();
							else
								partDone = false;
						}

						if (partDone && chapterDone && episodeDone)
							currentState = StoryNodeState.New;
					}
				}
				else
				{
					// Each prerequisite that is found and not done demotes the episode to Disable.
					// A prerequisite that cannot be found leaves the state unchanged.
					if (masterStoryEpisode.from > 0)
					{
						var from = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisode.from);
						if (from != null && !from.IsDone())
							currentState = StoryNodeState.Disable;
					}

					if (chapter.masterStoryChapter.from > 0)
					{
						// 前のchapter
						var fromChapter = StoryUtility.Instance.GetChapterDataById(chapter.masterStoryChapter.from);
						if (fromChapter != null && !fromChapter.IsDone())
							currentState = StoryNodeState.Disable;
					}

					if (chapter.part.masterStoryPart.from > 0)
					{
						// 前のpart
						var fromPart = StoryUtility.Instance.GetPartDataById(chapter.part.masterStoryPart.from);
						if (fromPart != null && !fromPart.IsDone())
							currentState = StoryNodeState.Disable;
					}
				}
			}

			public void InitStatus(JsonData data)
			{
				// Resets the missions so a reload without a cleared flag does not keep stale
				// mission results.
				missionStates = initState;
				
				// With no JSON, an episode in a complete chapter becomes Complete with all three
				// missions set. An episode with from 0 becomes New. Otherwise it becomes New only
				// if it is an Expedition episode whose source is found, lies in a different part
				// and is done; every other case gives Disable.
				if(data == null)
				{
					// ついてない
					if(chapter.IsComplete())
					{
						currentState = StoryNodeState.Complete;

						// チャプター単位で完了フラグをもっていないので
						missionStates = completeState;
					}
					else if(masterStoryEpisode.from == 0)	// 主要なエピソードはNEWチェック
					{
						currentState = StoryNodeState.New;
					}
					else
					{
						// 番外編エピソードだった場合
						var expedition = StoryUtility.Instance.GetExpeditionEpisodeById(masterStoryEpisode.from);
						if (masterStoryEpisode.type == (int)StoryEpisode.EpisodeType.Expedition && expedition != null && expedition.chapter.part.id != chapter.part.id && expedition.IsDone())
						{
							currentState = StoryNodeState.New;
						}
						else
						{
							currentState = StoryNodeState.Disable;
						}
					}
				}
				else
				{
					// A cleared episode is Complete only when its mission array equals {1,1,1}
					// exactly. For example, {1,0,1} gives Clear. An episode that is not cleared is
					// Playable, whatever its missions are.
					if ((bool)data["cleared"])
					{
						missionStates = Utils.TryGetArray(data, "questMissionStatus", 0);
						if (missionStates.SequenceEqual(completeState))
						{
							currentState = StoryNodeState.Complete;
						}
						else
						{
							currentState = StoryNodeState.Clear;
						}
					}
					else
					{
						missionStates = initState;
						currentState = StoryNodeState.Playable;
					}

					// reset boss hp
					bossHp = new List<int>();
					bossMaxHp = new List<int>();
					if (data["bosses"] != null)
					{
						JsonData bosses = (JsonData)Utils.GetJsonData(data, "bosses");
						if (bosses != null && bosses.IsArray)
						{
							IList bossesList = bosses as IList;
							for (int i = 0; i < bossesList.Count; i++)
							{
								// add default val
								bossHp.Add(0);
								bossMaxHp.Add(0);
							}
							for (int i = 0; i < bossesList.Count; i++)
							{
								JsonData bossState = bossesList[i] as JsonData;
								JsonData index = bossState["index"] as JsonData;
								JsonData hp = bossState["hp"] as JsonData;
								JsonData maxHp = bossState["maxHp"] as JsonData;

								bossHp[(int)index] = (int)hp;
								bossMaxHp[(int)index] = (int)maxHp;
							}
						}
					}
				}
			}

			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// </summary>
			private void Load(JsonData data, Chapter parent, Master.StoryEpisode.Element master)
			{
				// The master and the chapter are set before InitStatus because it reads both.
				masterStoryEpisode_ = master;
				id = master.id;
				chapter_ = parent;

				InitStatus(data);
			}

			/// <summary>
			/// completed wins over cleared, and with neither flag the state is kept. The part's
			/// CheckStatus then recalculates its chapters and episodes. When this episode is an end
			/// episode, every part is rechecked, so episodes elsewhere whose prerequisites point
			/// here are re-evaluated. The values are copied into a list before the loop.
			/// </summary>
			public void UpdateStatus(bool cleared, bool completed=false)
			{
				if (completed)
				{
					currentState = StoryNodeState.Complete;
				}
				else if (cleared)
				{
					currentState = StoryNodeState.Clear;
				}
				chapter.part.CheckStatus();

				// 最終エピソードなら全パートのステータスを更新する
				if (masterStoryEpisode.end > 0)
				{
					List<Part> parts = new List<Part>(StoryUtility.Instance.GetAllParts().Values);
					foreach (var part in parts)
					{
						part.CheckStatus();
					}
				}
			}

			/// <summary>
			/// クエストミッションの状態を更新する.
			/// </summary>
			/// <param name="newMissionStates">new mission states</param>
			public void UpdateMissonStates(int[] newMissionStates)
			{
				// A null array leaves the states unchanged. Otherwise the three entries at the
				// QuestMissionNo positions are copied into a new array, so the input must reach
				// the largest of those indices.
				if (newMissionStates != null)
				{
					this.missionStates = new int[] { newMissionStates[(int)ConstValue.QuestMissionNo.No1], newMissionStates[(int)ConstValue.QuestMissionNo.No2], newMissionStates[(int)ConstValue.QuestMissionNo.No3] };
				}
			}

			/// <summary>
			/// A null array or any entry of 0 or below gives false. For example, {1,2,1} gives
			/// true, since any positive value counts.
			/// </summary>
			public bool IsMissionCompleted()
			{
				if(missionStates == null)
				{
					return false;
				}

				foreach(var missionState in missionStates)
				{
					if (missionState <= 0)
						return false;
				}
				return true;
			}
		}

		public class Part : StoryDataNode
		{
			public Master.StoryPart.Element masterStoryPart { get { return masterStoryPart_; } }
			private Master.StoryPart.Element masterStoryPart_;

			public List<Chapter> chapters { get { return chapters_;  } }
			private List<Chapter> chapters_ = new List<Chapter>();
			
			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// </summary>
			public static Part LoadData(JsonData data, Master.StoryPart.Element master)
			{
				Part result = new Part();
				result.Load(data, master);
				return result;
			}

			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// </summary>
			private void Load(JsonData data, Master.StoryPart.Element master)
			{
				// Uses the same flag precedence as Chapter. With no data the state is left as it
				// was. The state is set before chapters are built because Chapter.Load reads
				// part.IsComplete() when a chapter has no JSON. When data is present it must
				// contain "chapters".
				JsonData panelData = data;

				// データあり
				if(data != null)
				{
					// クリア済みか
					if ((bool)data["completed"])
						currentState = StoryNodeState.Complete;
					else if ((bool)data["cleared"])
						currentState = StoryNodeState.Clear;
					else
						currentState = StoryNodeState.Disable;
				}

				chapters_ = new List<Chapter>();
				masterStoryPart_ = master;
				id = master.id;

				var chaptersMaster = MasterStoryChapter.GetByMasterStoryPartId(master.id);
				foreach (var chapterMaster in chaptersMaster)
				{
					JsonData chapterData = null;
					if (panelData != null)
					{
						for (int i = 0; i < panelData["chapters"].Count; i++)
						{
							var chapterData_ = panelData["chapters"][i];
							if ((int)chapterData_["masterStoryChapterId"] == chapterMaster.id)
							{
								chapterData = chapterData_;
								break;
							}
						}
					}
					Chapter chapter = Chapter.LoadData(chapterData, this, chapterMaster);
					// A Complete part forces each chapter to Complete, even when the chapter's own
					// JSON says otherwise.
					if (currentState == StoryNodeState.Complete)
					{
						chapter.MarkChapterComplete();
					}
					chapters_.Add(chapter);
				}
			}

			public bool IsHard()
			{
				return masterStoryPart.difficultyLevel == (int)DifficultyType.Hard;
			}
			public bool IsNormal()
			{
				return masterStoryPart.difficultyLevel == (int)DifficultyType.Normal;
			}

			/// <summary>
			/// 現在の状態を再計算します。
			/// </summary>
			public void CheckStatus()
			{
				// Uses the same counting and order of checks as Chapter.CheckStatus. Because each
				// chapter first recalculates its episodes, one call refreshes the whole part.
				int done = 0, complete = 0, play = 0;
				foreach (var chapter in chapters_)
				{
					chapter.CheckStatus();
					switch (chapter.currentState)
					{
						case StoryNodeState.Clear:
							done++;
							break;
						case StoryNodeState.Complete:
							complete++;
							break;
						case StoryNodeState.Playable:
							play++;
							break;
						case StoryNodeState.New:
							play++;
							break;
					}
				}

				if (complete == chapters_.Count)
					currentState = StoryNodeState.Complete;
				else if ((done + complete) == chapters_.Count)
					currentState = StoryNodeState.Clear;
				else if (play == 0)
					currentState = StoryNodeState.Disable;
				else if (play == 1)
					currentState = StoryNodeState.New;
				else
					currentState = StoryNodeState.Playable;
			}

			/// <summary>
			/// Sets every node to Disable without recounting, so a later CheckStatus can change
			/// these states again.
			/// </summary>
			public void SetDisable()
			{
				currentState = StoryNodeState.Disable;
				foreach (var chapter in chapters_)
				{
					chapter.currentState = StoryNodeState.Disable;
					foreach (var episode in chapter.episodes)
					{
						episode.currentState = StoryNodeState.Disable;
					}
				}
			}

			/// <summary>
			/// 全てのエピソードを格納したDictionaryを生成
			/// </summary>
			public void GenerateAllEpisode(Dictionary<int, Episode> allEpisodes)
			{
				// The dictionary is keyed by master episode id, and an episode from a later call
				// or chapter replaces one with the same id.
				foreach (var chapter in chapters_)
				{
					foreach (var episode in chapter.episodes)
					{
						if (allEpisodes.ContainsKey(episode.masterStoryEpisode.id))
						{
							allEpisodes[episode.masterStoryEpisode.id] = episode;
						}
						else
						{
							allEpisodes.Add(episode.masterStoryEpisode.id, episode);
						}
					}
				}
			}

			/// <summary>
			/// The comparison is done in JST as a half-open window, so at nowDate == closeAt the
			/// part is closed.
			/// </summary>
			public static bool IsOpen(Master.StoryPart.Element masterStoryPart, int now)
			{
				var nowDate = ServerTime.ToJstDateTime(now);
				var openAt = ServerTime.UtcToJstDateTime(masterStoryPart.openAt);
				var closeAt = ServerTime.UtcToJstDateTime(masterStoryPart.closeAt);
				return openAt <= nowDate && nowDate < closeAt;
			}
		}
		/// <summary>
		/// ストーリーを格納するクラス
		/// </summary>
		public partial class Story
		{
			public List<Part> parts { get { return parts_; } }
			private List<Part> parts_;

			/// <summary>
			/// ストーリーが既に読み込み済みならtrueを返す
			/// サーバー通信をしたか否かをチェックする場合に使用すると便利
			/// </summary>
			public bool isLoaded { get { return isLoaded_; } }
			private bool isLoaded_;

			/// <summary>
			/// Maps an episode's from id to the Story episode that follows it.
			/// partEpisodeProgressTable maps a part id to its episode ids in play order.
			/// storyEpisodeIdOrder lists main story ids along the chain from the first episode.
			/// </summary>
			private Dictionary<int, Episode> nextStoryEpisodes;
			private Episode firstStoryEpisode;
			public Dictionary<int, List<int>> partEpisodeProgressTable;
			public List<int> storyEpisodeIdOrder;
			public List<int> reversedStoryEpisodeIdOrder;

			public Story()
			{
				parts_ = new List<Part>();
			}

			/// <summary>
			/// Throws only when both the master and the data are null. A null data with a master
			/// present builds the part from master data alone. Each part built here is appended to
			/// parts_.
			/// </summary>
			private Part LoadPartInternal(JsonData data, Master.StoryPart.Element masterStoryPart)
			{
				// 初回なのでどっちもないのはとったらだめ masterが取れなくなった
				if (masterStoryPart == null && data == null)
					throw new NoranecoException("Invalid process");

				var part = Part.LoadData(data, masterStoryPart);

				parts_.Add(part);

				return part;
			}

			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// </summary>
			private void LoadPart(JsonData data, int masterStoryPartId)
			{
				// The response must contain "part" before any loading starts.
				if(data["part"] == null)
				{
					// 続きをやるためのデータがないので起動できません
					throw new NoranecoException("Invalid Response");
				}
				var masterStoryPart = MasterStoryPart.Get(masterStoryPartId);

				LoadPartInternal(data["part"], masterStoryPart);

				isLoaded_ = true;
			}

			/// <summary>
			/// プレイヤーデータから読み込みます。
			/// </summary>
			private void LoadParts(JsonData data)
			{
				// The order of these AddRange calls fixes the order of parts_, which in turn fixes
				// the order in which the progress table and StoryUtility see the parts.
				List<Jalsato.Service.Noraneco.Master.StoryPart.Element> masterStoryParts = new List<Jalsato.Service.Noraneco.Master.StoryPart.Element>();
				//メインストーリー取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.MainStory));

				//曜日イベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.MondayEvent));

				//曜日イベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.TuesdayEvent));

				//曜日イベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.WednesdayEvent));

				//曜日イベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.ThursdayEvent));

				//曜日イベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.FridayEvent));

				//曜日イベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.SaturdayEvent));

				//曜日イベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.SundayEvent));

				//キャラクスト取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.CharacterQuest));

				//プチイベント取得
				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.Event));

				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
				Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.Expedition));

				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.GuildBattle));

				masterStoryParts.AddRange(MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.EnergyEvent));

				// For each master part, all entries are scanned with no break, so the last entry
				// with a matching masterStoryPartId wins. A part with no entry is built from
				// master data alone.
				var partsRoot = data["parts"];

				foreach (var masterStoryPart in masterStoryParts)
				{
					JsonData partRoot = null;

					if (partsRoot != null)
					{
						for(int i = 0; i< partsRoot.Count; ++i)
						{
							if((int)partsRoot[i]["masterStoryPartId"] == masterStoryPart.id)
							{
								partRoot = partsRoot[i];
							}
						}
					}

					LoadPartInternal(partRoot, masterStoryPart);
				}

				// The order matters. The progress table is built from the complete parts_,
				// StoryUtility is initialized with this story, and the part statuses are updated
				// after that. isLoaded_ becomes true only after all of these steps.
				CreateStoryEpisodeProgressTable();
				StoryUtility.Instance.Initialize(this);
				StoryUtility.Instance.UpdatePartStatus();
				isLoaded_ = true;
			}

			/// <summary>
			/// Reads the parts from data["expedition"]["parts"]; null data or a missing key gives
			/// master-only parts. Each part is appended to parts_ and passed to
			/// StoryUtility.Instance.UpdateExpeditionPart before its status is recalculated. The
			/// result is keyed by master part id.
			/// </summary>
			public Dictionary<int, Part> LoadExpeditionParts(JsonData data)
			{
				var resultTable = new Dictionary<int, Part>();
				var expeditionParts = MasterStoryPart.GetByStoryPartType(
					Jalsato.Service.Noraneco.Master.StoryPart.StoryPartType.Expedition);
				var partsRoot = (data == null || data["expedition"] == null) ? null : data["expedition"]["parts"];

				foreach (var masterStoryPart in expeditionParts)
				{
					JsonData partRoot = null;

					if (partsRoot != null)
					{
						for (int i = 0; i < partsRoot.Count; ++i)
						{
							if ((int)partsRoot[i]["masterStoryPartId"] == masterStoryPart.id)
							{
								partRoot = partsRoot[i];
							}
						}
					}

					var part = LoadPartInternal(partRoot, masterStoryPart);
					resultTable[masterStoryPart.id] = part;
					StoryUtility.Instance.UpdateExpeditionPart(part);
					resultTable[masterStoryPart.id].CheckStatus();

				}

				return resultTable;
			}


			/// <summary>
			/// For each part, the episode that has end != 0 is taken as the end point; when several
			/// have it, the last one seen is used. The walk follows from links backwards and the
			/// list is then reversed. For example, 101 (from 0), 102 (from 101) and 103 (from 102,
			/// end) give the walk 103, 102, 101 and the list [101,102,103]. Every nonzero from on
			/// the chain must name an episode of the same part.
			/// </summary>
			void CreateStoryEpisodeProgressTable()
			{
				partEpisodeProgressTable = new Dictionary<int, List<int>>();
				foreach (var part in parts_)
				{
					// partからEpisodeのリストを作る
					int partId = part.masterStoryPart.id;
					List<int> episodeIdList = new List<int>();
					Dictionary<int, Episode> episodesById = new Dictionary<int, Episode>();
					Episode episode = null;
					foreach (var chapter in part.chapters)
					{
						foreach (var e in chapter.episodes)
						{
							// Keyed by the episode's own id, so the walk below finds each episode's
							// predecessor by its from.
							if (!episodesById.ContainsKey(e.masterStoryEpisode.id))
							{
								episodesById.Add(e.masterStoryEpisode.id, e);
							}

							// 現在自分が所属しているエピソードを取得する
							if (e.masterStoryEpisode.end != 0)
							{
								episode = e;
							}
						}
					}
					// partに一つもできていないこともある
					if (episode == null)
					{
						continue;
					}
					episodeIdList.Add(episode.masterStoryEpisode.id);
					// The walk takes at most one step fewer than the number of episodes, so a
					// cycle of from links still ends.
					for (int i = 1; i < episodesById.Count; ++i)
					{
						// from==0 のはもう先がない
						if (episode.masterStoryEpisode.from == 0)
						{
							break;
						}

						// 1つ前のエピソードを取得する
						episode = episodesById[episode.masterStoryEpisode.from];
						episodeIdList.Add(episode.masterStoryEpisode.id);
					}
					episodeIdList.Reverse();

					// For a duplicate part id, the id is logged and the first list is kept.
					if (partEpisodeProgressTable.ContainsKey(partId))
					{
						UnityEngine.Debug.Log(partId);		// 重複してたら注意するためのログ
					}else
					{
						partEpisodeProgressTable.Add(partId, episodeIdList);
					}
				}
			}

			/// <summary>
			/// Scans every episode known to StoryUtility. A Story episode with from 0 becomes the
			/// first episode, and the last one seen wins. nextStoryEpisodes is keyed by from, so
			/// when two Story episodes share a from, the later one is kept.
			/// </summary>
			public void RelateNextEpisodes()
			{
				nextStoryEpisodes = new Dictionary<int, Episode>();

				foreach (var episode in StoryUtility.Instance.GetAllEpisode())
				{
					if (episode.Value.masterStoryEpisode.from == 0 && episode.Value.masterStoryEpisode.type == (int)StoryEpisode.EpisodeType.Story)
					{
						firstStoryEpisode = episode.Value;
					}

					if (episode.Value.masterStoryEpisode.type == (int)StoryEpisode.EpisodeType.Story)
					{
						nextStoryEpisodes[episode.Value.masterStoryEpisode.from] = episode.Value;
					}
				}

				// With no first episode found, a standalone Part, Chapter and Episode are built
				// from master data with null JSON. They are not added to parts_.
				if (firstStoryEpisode == null)
				{
					// エピソードデータがなくできいていない場合　新規ユーザーのマスターデータから生成する
					foreach (var episode in MasterStoryEpisode.GetByType(Jalsato.Service.Noraneco.Master.StoryEpisode.EpisodeType.Story))
					{
						if(episode.from == 0)
						{
							var chapter = MasterStoryChapter.Get(episode.masterStoryChapterId);
							var part = Part.LoadData(null, MasterStoryPart.Get(chapter.masterStoryPartId));
							var chapterData = Chapter.LoadData(null, part, chapter);
							firstStoryEpisode = Episode.LoadData(
								null,
								chapterData,
								episode
							);
							break;
						}
					}
				}

				// With first episode 101 and next map {0:101, 101:102, 102:103}, the order starts
				// as [101] and key 101 adds 102, because 102 is a key. Key 102 leads to 103, which
				// is not a key, so the walk stops at [101,102]. Each matched entry is removed, and
				// the loop breaks before the dictionary is iterated again, so the search
				// terminates.
				storyEpisodeIdOrder = new List<int>();
				Dictionary<int, Episode> episodes = new Dictionary<int, Episode>(nextStoryEpisodes);
				storyEpisodeIdOrder.Add(firstStoryEpisode.masterStoryEpisode.id);
				while (true)
				{
					bool succeeded = false;
					foreach (var episode in episodes)
					{
						// Takes the episode that follows the last id in the order, while another
						// episode follows it in turn, so the order is the chain from the first
						// episode and each id it adds is a key of nextStoryEpisodes.
						if (episode.Key == storyEpisodeIdOrder[storyEpisodeIdOrder.Count - 1] && nextStoryEpisodes.ContainsKey(episode.Value.masterStoryEpisode.id))
						{
							storyEpisodeIdOrder.Add(episode.Value.masterStoryEpisode.id);
							episodes.Remove(episode.Key);
							succeeded = true;
							break;
						}
					}
					if (!succeeded)
					{
						break;
					}
				}
				reversedStoryEpisodeIdOrder = new List<int>(storyEpisodeIdOrder);
				reversedStoryEpisodeIdOrder.Reverse();
			}

			public Episode GetLatestStoryEpisode()
			{
				// Relations are rebuilt on every call. Walking the reversed order, each id is used
				// to take the episode that follows it, and the first of those that is done is
				// returned. For the order [101,102], the episode after 102 is checked first, then
				// the episode after 101. When none is done, the first episode is returned.
				RelateNextEpisodes();
				Episode episode = firstStoryEpisode;

				for (int i = 0; i < reversedStoryEpisodeIdOrder.Count; ++i)
				{
					if (nextStoryEpisodes[reversedStoryEpisodeIdOrder[i]].IsDone())
					{
						episode = nextStoryEpisodes[reversedStoryEpisodeIdOrder[i]];
						break;
					}
				}

				return episode;
			}
			/// <summary>
			/// バトルに潜らないポイントのパートを取得する　
			/// タイトルとかプレゼントで利用される
			/// </summary>
			public void RequestBasicStory(Action onReceived = null)
			{
				// isLoaded_ stays false until LoadParts runs in the response callback. onReceived
				// runs only after that loading.
				isLoaded_ = false;

				StoryGets command = new StoryGets();
				command.onReceiveResponse = (StoryGets.Response response) =>
				{
					JsonData responseData = JsonMapper.ToObject(response.json);
					LoadParts(responseData);
					if (onReceived != null)
						onReceived();

				};

				CommunicationEngine.GetInstance().AddCommand(command);
			}
			/// <summary>
			/// オブジェクトに紐づくパートのストーリーを取得する
			/// </summary>
			public void RequestStory(int masterObjectId, Action onReceived = null)
			{
				isLoaded_ = false;

				// データの取得
				StoryGet command = new StoryGet();
				// A missing master object throws before any command is queued, but isLoaded_ has
				// already been cleared. The object's part id is sent in the request and is used
				// again on response to select the master part.
				var masterObject = MasterObject.Get(masterObjectId);
				if (masterObject == null)
					throw new NoranecoException("Master Object is missing. id = " + masterObjectId);

				command.request.masterStoryPartId = masterObject.masterStoryPartId;
				command.onReceiveResponse = (StoryGet.Response response) =>
				{
					JsonData responseData = JsonMapper.ToObject(response.json);
					LoadPart(responseData, masterObject.masterStoryPartId);
					if(onReceived != null)
						onReceived();

				};

				CommunicationEngine.GetInstance().AddCommand(command);
			}
		}
	}
}
