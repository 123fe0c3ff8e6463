/*
 * Indexes a loaded story tree of parts, chapters and episodes into id dictionaries held by one
 * lazily created shared instance, and updates their states as episodes are played. Initialize must
 * run first: until then every id lookup returns null, as do the next-chapter and next-part
 * searches. Episode and mission updates go to the indexed episode. An episode status change
 * re-checks every part, which can disable a part whose preceding difficulty is not yet cleared.
 * Expedition episodes sit in a separate dictionary that Initialize does not touch.
 */
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco {
	public class StoryDataNode {
		public int id;
		protected bool playable_ = false;

		public StoryNodeState currentState = StoryNodeState.New;

		/// <summary>
		/// Clear and Complete both count as done.
		/// </summary>
		public bool IsDone(){
			return currentState == StoryNodeState.Clear || currentState == StoryNodeState.Complete;
		}

		public bool IsNew(){
			return currentState == StoryNodeState.New;
		}

		/// <summary>
		/// Every state except Disable is playable, New included.
		/// </summary>
		public bool IsPlayable(){
			return currentState != StoryNodeState.Disable;
		}

		public bool IsComplete(){
			return currentState == StoryNodeState.Complete;
		}

	}

	public class StoryUtility {

		/// <summary>
		/// Story part types (Master.StoryPart.Element.type).
		/// </summary>
		public enum Type {
			Expedition = (int)Master.StoryPart.StoryPartType.Expedition,
			GuildBattle = (int)Master.StoryPart.StoryPartType.GuildBattle,
		}

		/// <summary>
		/// Created on the first read of Instance.
		/// </summary>
		private static StoryUtility instance;

		Player.Story storyData;
		Dictionary<int, Player.Part> allParts;
		Dictionary<int, Player.Chapter> allChapters;
		Dictionary<int, Player.Episode> allEpisodes;
		/// <summary>
		/// Maps an episode's from id to the episode that follows it; when several episodes share a
		/// from id, the first one indexed wins.
		/// </summary>
		Dictionary<int, int> nextEpisodeIds;

		/// <summary>
		/// Filled only by UpdateExpeditionPart and emptied only by ClearExpeditionParts.
		/// </summary>
		Dictionary<int, Player.Episode> expeditionEpisodes = new Dictionary<int, Player.Episode>();

		Player.Episode firstStoryEpisode;

		public StoryUtility(){}

		public static StoryUtility Instance{
			get{
				if (instance == null)
				{
					instance = new StoryUtility();
				}
				return instance;
			}
		}

		public void Initialize(Player.Story story){
			storyData = story;
			// All four dictionaries are rebuilt on each call, so earlier results are dropped.
			allParts = new Dictionary<int, Player.Part>();
			allChapters = new Dictionary<int, Player.Chapter>();
			allEpisodes = new Dictionary<int, Player.Episode>();
			nextEpisodeIds =  new Dictionary<int, int>();
			foreach (Player.Part part in storyData.parts) {
				// A repeated part id is logged and its whole subtree, chapters and episodes
				// included, is skipped; a repeated chapter id skips that chapter's episodes in the
				// same way.
				if (allParts.ContainsKey(part.id)) {
					Debug.LogWarning ("ID used more than once: PartID: " + part.id.ToString());
					continue;
				}
				allParts.Add(part.id, part);
				foreach (Player.Chapter chapter in part.chapters) {
					if (allChapters.ContainsKey(chapter.id)) {
						Debug.LogWarning ("ID used more than once: ChapterID " + chapter.id.ToString());
						continue;
					}
					allChapters.Add(chapter.id, chapter);
					foreach (Player.Episode episode in chapter.episodes){
						if (allEpisodes.ContainsKey(episode.id)) {
							Debug.LogWarning ("ID used more than once: EpisodeID " + episode.id.ToString());
							continue;
						}
						allEpisodes.Add(episode.id, episode);
						if (!nextEpisodeIds.ContainsKey(episode.masterStoryEpisode.from)){
							nextEpisodeIds.Add(episode.masterStoryEpisode.from, episode.id);
						}
						// Keeps the first episode with from 0, in a chapter with from 0, of a part
						// of type 0. The field is set only while it is null, so a later Initialize
						// keeps the earlier pick.
						if (firstStoryEpisode == null && part.masterStoryPart.type == 0 && chapter.masterStoryChapter.from == 0 && episode.masterStoryEpisode.from == 0){
							firstStoryEpisode = episode;
						}
					}
				}
			}
		}

		public void ClearExpeditionParts()
		{
			expeditionEpisodes.Clear();
		}

		public void UpdateExpeditionPart(Player.Part part)
		{
			foreach (Player.Chapter chapter in part.chapters) {
				foreach (Player.Episode episode in chapter.episodes) {
					// Episodes are keyed by id, so a repeated id replaces the stored episode.
					expeditionEpisodes[episode.id] = episode;
				}
			}
		}

		public Dictionary<int, Player.Part> GetAllParts() {
			// Returns the live dictionary, so changes made by the caller show up in every lookup.
			return this.allParts;
		}

		public Dictionary<int, Player.Chapter> GetAllChapters() {
			return this.allChapters;
		}

		public Dictionary<int, Player.Episode> GetAllEpisode() {
			return this.allEpisodes;
		}

		public Player.Part GetPartDataById(int masterStoryPartId){
			if (this.allParts == null) {
				return null;
			}
			Player.Part result;
			if (this.allParts.TryGetValue(masterStoryPartId, out result)) {
				return result;
			}
			return null;
		}

		public Player.Chapter GetChapterDataById(int masterStoryChapterId){
			if (this.allChapters == null) {
				return null;
			}
			Player.Chapter result;
			if (this.allChapters.TryGetValue(masterStoryChapterId, out result)) {
				return result;
			}
			return null;
		}

		public Player.Episode GetEpisodeDataById(int masterStoryEpisodeId){
			if (this.allEpisodes == null) {
				return null;
			}
			Player.Episode result;
			if (this.allEpisodes.TryGetValue(masterStoryEpisodeId, out result)) {
				return result;
			}
			return null;
		}

		public Player.Episode GetExpeditionEpisodeById(int masterStoryEpisodeId){
			if (this.expeditionEpisodes == null) {
				return null;
			}
			Player.Episode result;
			if (this.expeditionEpisodes.TryGetValue(masterStoryEpisodeId, out result)) {
				return result;
			}
			return null;
		}

		/// <summary>
		/// 完了したステージを受け取りステータスを更新する
		/// </summary>
		/// <param name="masterEpisodeId">対象エピソードのID</param>
		/// <param name="didEpisodeFinished">クリアに成功したか</param>
		public bool UpdateEpisodeStatus(int masterEpisodeId, bool didEpisodeFinished){

			if (this.allEpisodes == null) {
				return false;
			}
			Player.Episode result;
			if (this.allEpisodes.TryGetValue(masterEpisodeId, out result)) {
				// Part states are recomputed right after, since finishing an episode can change
				// which parts are open.
				result.UpdateStatus(didEpisodeFinished, false);

				// ステート更新
				UpdatePartStatus();

				return true;
			}
			return false;
		}

		public void UpdatePartStatus() {
			// 新しく開放されたステージの難易度を解放するためにすべてのパートをチェックする
			foreach (Player.Part part in this.allParts.Values) {
				// ステート更新
				part.CheckStatus();

				// 難易度未定義は次難易度のパートが存在しない
				if (part.masterStoryPart.difficultyLevel == 1 || part.masterStoryPart.difficultyLevel == 0){
					continue;
				}

				// パート難易度更新
				Player.Part nextDifficultyPart = null;
				// Finds the part whose nextDifficulty names this part; if several do, the last one
				// found is used.
				foreach (Player.Part target in this.allParts.Values){
					if (part.masterStoryPart.id == target.masterStoryPart.nextDifficulty){
						nextDifficultyPart = target;
					}
				}
				// 次難易度がクリアされてて開放されている場合は更新しない
				if (nextDifficultyPart != null && (nextDifficultyPart.currentState != StoryNodeState.Complete && nextDifficultyPart.currentState != StoryNodeState.Clear)){
					part.SetDisable();
				}

			}
		}

		/// <summary>
		/// ミッションの達成状況が変わったものを受け取りステータスを更新する
		/// </summary>
		/// <param name="masterEpisodeId">対象エピソードのID</param>
		/// <param name="missionStates">ミッションの条件</param>
		public bool UpdateEpisodeMissionStates(int masterEpisodeId, int[] missionStates){

			if (this.allEpisodes == null) {
				return false;
			}
			Player.Episode result;
			if (this.allEpisodes.TryGetValue(masterEpisodeId, out result)) {
				result.UpdateMissonStates(missionStates);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 指定したチャプターのひとつ後のチャプターを返す
		/// </summary>
		/// <returns>指定したチャプターのひとつ後のチャプター</returns>
		/// <param name="masterStoryChapterId">指定したチャプターのID</param>
		public Player.Chapter GetNextChapter(int masterStoryChapterId){

			if (this.allChapters == null) {
				return null;
			}
			foreach (KeyValuePair<int , Player.Chapter> pair in this.allChapters) {
				// A linear scan that returns the first chapter, in dictionary order, whose from
				// equals the given id.
				if (pair.Value.masterStoryChapter.from == masterStoryChapterId){
					return pair.Value;
				}
			}
			return null;
		}

		public Player.Part GetNextPart(int masterStoryPartId){

			if (this.allParts == null) {
				return null;
			}
			foreach (KeyValuePair<int , Player.Part> pair in allParts) {
				if (pair.Value.masterStoryPart.from == masterStoryPartId){
					return pair.Value;
				}
			}
			return null;
		}

		public Player.Part GetOriginPart(int masterStoryPartId){
			Player.Part searchPart = GetPartDataById (masterStoryPartId);
			if (searchPart == null) {
				return null;
			}
			// A normal part is its own origin; any other part resolves to the part named by its
			// from, which can be null.
			if (searchPart.IsNormal ()) {
				return searchPart;
			} else {
				return GetPartDataById (searchPart.masterStoryPart.from);
			}
		}

		public List<Player.Part> GetPartByType(Master.StoryPart.StoryPartType type){
			List<Player.Part> returnList = new List<Player.Part>();
			foreach (KeyValuePair<int, Player.Part> pair in allParts) {
				// Compares the part type as an int; returns an empty list when nothing matches.
				if (pair.Value.masterStoryPart.type == (int)type){
					returnList.Add(pair.Value);
				}
			}
			return returnList;
		}

	}
}
