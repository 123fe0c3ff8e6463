/*
 * Fills a compact stage info panel for a story episode with enemy icons and win and lose condition
 * texts, both only when the episode's quest exists in master data. Enemies are gathered as spawned
 * objects from spawn points among the quest's first ten gimmick slots, then ranked by pointMax,
 * highest first. Each enemy is shown as a character icon if its asset is an officer, and as a
 * soldier icon otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.GameData.Battle;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.GameData.Player;

namespace Jalsato.Service.Noraneco
{
    public class GuildStageInfoWidget : Widget
    {
		public UIImage stageInfoBg;
		public UIImage stageInfoLine;
		public CommonIconWidget enemyItem6;
		public CommonIconWidget enemyItem5;
		public CommonIconWidget enemyItem4;
		public CommonIconWidget enemyItem3;
		public CommonIconWidget enemyItem2;
		public CommonIconWidget enemyItem1;
		public UIText enemyLabel;
		public RectTransform enemy;
		public UIText loseConditionValue;
		public UIText loseConditionLabel;
		public UIText victoryConditionValue;
		public UIText victoryConditionLabel;
		public RectTransform conditions;
		public UIImage stageInfoArrowLine;
		public UIText timeLeftValue;
		public UIText timeLeftLabel;
		public UIText stageName;

		/// <summary>
		/// Filled in ranked order; unused trailing slots are hidden.
		/// </summary>
		public CommonIconWidget[] enemyIcons;
		
		public GuildStageInfoWidget ()
		{}
		public void Initialize (int masterStoryEpisodeId)
		{
			var masterStoryEpisode = MasterStoryEpisode.Get (masterStoryEpisodeId);
			
			var episode = StoryUtility.Instance.GetEpisodeDataById (masterStoryEpisodeId);
			var masterQuest = MasterQuest.Get (episode.masterStoryEpisode.masterQuestId);
			if (masterQuest != null) {
				SetEnemyInfo (masterStoryEpisode);
			}
			
			//下段エリア
			if (masterQuest != null) {
				InitConditions (masterQuest);
			}
		}
		
		void SetEnemyInfo (Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode)
		{
			var enemyMasterObjectIdDict = new Dictionary<int, int> ();
			for (int i = 0; i < 10; ++i) {
				int masterSpawnPointId;
				if (MasterQuest.TryGetGimmickObjectId (masterStoryEpisode.masterQuestId, i, out masterSpawnPointId)) {
					var masterObject = Jalsato.Service.Noraneco.Master.Object.Get (masterSpawnPointId);
					if (masterObject == null) {
						continue;
					}
					
					var masterAsset = Jalsato.Service.Noraneco.Master.Asset.Get (masterObject.masterAssetId);
					if (masterAsset == null) {
						continue;
					}
					
					if (masterAsset.IsSpawnPoint ()) {
						GetEnemyMasterObjectIdList (masterSpawnPointId, enemyMasterObjectIdDict);
					}
				}
			}
			
			var enemyMasterOjbectList = new List<KeyValuePair<int, int>> (enemyMasterObjectIdDict);
			
			enemyMasterOjbectList.Sort (CompareKeyValuePair);
			
			int iconGetCounter = enemyMasterOjbectList.Count;
			for (var i = 0; i < enemyIcons.Length; ++i) {
				if (i < iconGetCounter) {
					var masterObject = MasterObject.Get (enemyMasterOjbectList [i].Key);
					// An entry whose object or asset record is missing is skipped without any
					// change to that icon's active state, so the icon keeps what it showed before.
					if (masterObject == null) {
						continue;
					}
					var masterAsset = MasterAsset.Get (masterObject.masterAssetId);
					if (masterAsset == null) {
						continue;
					}
					
					// Asset type picks the icon mode: officers get character mode, and every other
					// asset gets soldier mode.
					if (masterAsset.IsOfficer ()) {
						enemyIcons [i].InitializeCharacterMode (masterObject.id, true);
						enemyIcons [i].information.gameObject.SetActive (false);
					} else {
						enemyIcons [i].InitializeSoldierMode (masterObject.id, masterObject.element);
						enemyIcons [i].information.gameObject.SetActive (false);
					}
					
					enemyIcons [i].gameObject.SetActive (true);
				} else {
					enemyIcons [i].gameObject.SetActive (false);
				}
			}
		}
		
		/// <summary>
		/// Orders entries by value in descending order, so pointMax 40 comes before 25.
		/// </summary>
		int CompareKeyValuePair (KeyValuePair<int, int> x, KeyValuePair<int, int> y)
		{
			return y.Value - x.Value;
		}
		
		/// <summary>
		/// Ignores ids of zero or below and keeps the first pointMax seen for each object id, so an
		/// enemy shared by several spawn points appears once.
		/// </summary>
		void GetEnemyMasterObjectIdList (int masterSpawnPointId, Dictionary<int, int> enemyMasterObjectIdDict)
		{
			if (masterSpawnPointId <= 0) {
				return;
			}
			var objects = new List<Objects> ();
			if (MasterSpawnPoint.TryGetSpawnObjectInfos (masterSpawnPointId, out objects)) {
				foreach (var obj in objects) {
					if (enemyMasterObjectIdDict.ContainsKey (obj.id)) {
						continue;
					}
					
					var masterObject = MasterObject.Get (obj.id);
					enemyMasterObjectIdDict.Add (obj.id, masterObject.pointMax);
				}
			}
		}
		
		/// <summary>
		/// Passes straight through to the shared difficulty store in UIGuildUtility.
		/// </summary>
		int LoadDifficulty ()
		{
			return UIGuildUtility.LoadDifficulty();
		}
		
		void SaveDifficulty (int level)
		{
			UIGuildUtility.SaveDifficulty (level);
		}
		
		void InitConditions (Quest.Element masterQuest)
		{
			// Keys use battleType padded to four digits, so 12 gives battle_win_condition_0012.
			var key = string.Format ("battle_win_condition_{0:D4}", masterQuest.battleType);
			victoryConditionValue.text = MasterText.Localize (key);
			key = string.Format ("battle_lose_condition_{0:D4}", masterQuest.battleType);
			loseConditionValue.text = MasterText.Localize (key);
		}
    }
}
